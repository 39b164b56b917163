/*
 * Displays the last connection time, stored in PlayerPrefs as Unix seconds, as a local date. The
 * text refreshes whenever the stored value changes.
 */
using System;
using TMPro;
using UnityEngine;

public class ShowDateLastConnexion : MonoBehaviour
{
    private int lastTime;
    private TextMeshProUGUI textComponent;

    private void Start() {
        lastTime = PlayerPrefs.GetInt("lastConnexion");
        textComponent = GetComponentInChildren<TextMeshProUGUI>();
        updateTextLastConnexion();
    }

    private void LateUpdate() {
        // Polled every frame; the text is rebuilt only when the stored value differs.
        if (lastTime != PlayerPrefs.GetInt("lastConnexion")) {
            lastTime = PlayerPrefs.GetInt("lastConnexion");
            updateTextLastConnexion();
        }
    }

    private void updateTextLastConnexion() {
        // A missing key reads as 0, which shows the Unix epoch converted to local time.
        DateTime dtlC = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        dtlC = dtlC.AddSeconds(lastTime).ToLocalTime();
        textComponent.text = dtlC.ToString("dd/MM/yyyy HH:mm:ss");
    }
}
