/*
 * Mirrors WasteManager's loading progress, given as a percentage, in a fill image and a text
 * label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class LoadingSliderManager : MonoBehaviour
{
    public Image slider;
    public TMP_Text sliderText;

    // Start is called before the first frame update
    void Start() {
        WasteManager.onProgressLoad += handleProgressSlider;
    }

    void OnDestroy() {
        WasteManager.onProgressLoad -= handleProgressSlider;
    }

    void handleProgressSlider(int progress) {
        slider.fillAmount = progress / 100.0f;
        sliderText.text = progress.ToString("d") + "%";
        // The text -100% is displayed as 0%.
        sliderText.text = sliderText.text.Replace("-100%", "0%");
    }
}
