/*
 * Text that takes the colour named by themeType from the current theme once, in play-mode Awake.
 * It keeps its inspector colour when no AppManager exists.
 */
using TMPro;
using UnityEngine;

public class ThemedText : TextMeshProUGUI
{
    [SerializeField] private ThemeTextElement themeType;

    protected override void Awake()
    {
        base.Awake();

        // Skipped in the editor so the serialized colour is not replaced.
        if(!Application.isPlaying) return;
        applyTheme();
    }

    public enum ThemeTextElement
    {
        PrimaryTextColor,
        SecondaryTextColor,
        TertiaryTextColor,
        AccentTextColor
    }

    /// <summary>
    /// Unlike ThemedImage, the theme colour is assigned whole, so the theme's alpha replaces the
    /// one set on the text.
    /// </summary>
    private void applyTheme()
    {
        if(AppManager.Instance == null) return;
        switch(this.themeType)
        {
            case ThemeTextElement.PrimaryTextColor:
                color = AppManager.Instance.Theme.PrimaryTextColor;
                break;
            case ThemeTextElement.SecondaryTextColor:
                color = AppManager.Instance.Theme.SecondaryTextColor;
                break;
            case ThemeTextElement.TertiaryTextColor:
                color = AppManager.Instance.Theme.TertiaryTextColor;
                break;
            case ThemeTextElement.AccentTextColor:
                color = AppManager.Instance.Theme.AccentTextColor;
                break;
            default:
                break;
        }
    }
}
