/*
 * Image that replaces its sprite or colour with the current theme's at startup, chosen by
 * themeType. Logo entries swap in the theme sprite, or make the image fully transparent when the
 * theme has none. Colour entries take the theme colour but pass the image's own starting alpha to
 * setAlpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemedImage : Image
{
    [SerializeField] private ThemeImageElement themeType;

    protected override void Awake()
    {
        base.Awake();

        // Graphics also run Awake in the editor; skipping it there keeps the theme from
        // overwriting serialized values in the scene.
        if (!Application.isPlaying) return;

        applyTheme();
    }

    private void applyTheme()
    {
        // Without an AppManager, the sprite and colour set in the inspector are kept.
        if (AppManager.Instance == null) return;

        float initAlpha = color.a;
        switch (this.themeType)
        {
            case ThemeImageElement.Logo:
                if (AppManager.Instance.Theme.Logo == null) color = new Color(1f, 1f, 1f, 0f);
                else
                {
                    sprite = AppManager.Instance.Theme.Logo;
                    preserveAspect = true;
                    color = Color.white;
                }
                // Returning here skips the alpha step, so a logo is either opaque white or fully
                // transparent.
                return;
            case ThemeImageElement.LogoText:
                if (AppManager.Instance.Theme.LogoText == null) color = new Color(1f, 1f, 1f, 0f);
                else
                {
                    sprite = AppManager.Instance.Theme.LogoText;
                    preserveAspect = true;
                    color = Color.white;
                }
                return;
            case ThemeImageElement.PrimaryColor:
                color = AppManager.Instance.Theme.PrimaryColor;
                break;
            case ThemeImageElement.SecondaryColor:
                color = AppManager.Instance.Theme.SecondaryColor;
                break;
            case ThemeImageElement.AccentColor:
                color = AppManager.Instance.Theme.AccentColor;
                break;
            case ThemeImageElement.TertiaryColor:
                color = AppManager.Instance.Theme.TertiaryColor;
                break;
            case ThemeImageElement.BackgroundColor:
                color = AppManager.Instance.Theme.BackgroundColor;
                break;
        }
        color = color.setAlpha(initAlpha);
    }


    public enum ThemeImageElement
    {
        PrimaryColor,
        SecondaryColor,
        AccentColor,
        TertiaryColor,
        BackgroundColor,
        Logo,
        LogoText
    }
}
