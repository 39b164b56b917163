/*
 * Shows the translated "version" label followed by Application.version and rewrites it on every
 * language change; with an empty translation and version 1.2 it shows "version : 1.2". The
 * subscription to the static event is removed in OnDestroy.
 */
using TMPro;
using UnityEngine;

public class VersionNumber : MonoBehaviour
{
    TMP_Text text;
    void Start()
    {
        text = GetComponent<TMP_Text>();
        i18nManager.OnChangeLang += updateLang;
        updateLang(i18nManager.Instance.CurrentLang, null);
    }

    void OnDestroy()
    {
        i18nManager.OnChangeLang -= updateLang;
    }

    void updateLang(string lang, Sprite flag)
    {
        string versionText = i18nManager.Instance.getTranslation("version");
        text.text = (versionText.Length == 0 ? "version" : versionText) + " : " + Application.version;
    }
}
