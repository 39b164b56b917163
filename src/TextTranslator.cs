/*
 * Sets a TextMeshPro label to the translation of its id. It registers with i18nManager in Awake so
 * it is translated when languages load or change, and setting ID translates it at once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextTranslator : MonoBehaviour
{
    [SerializeField] private string id;

    public string ID
    {
        get => id;

        set
        {
            id = value;

            translate(i18nManager.Instance.getTranslation(id));
        }
    }
    
    TMP_Text tmpro;
    
    private void Awake()
    {
        // Requires a TMP_Text component on the same GameObject.
        tmpro = GetComponent<TMP_Text>();

        i18nManager.Instance.registerTranslatableText(this);
    }

    public void translate(string translation)
    {
        tmpro.text = translation;
    }
}
