/*
 * Asset holding the theme's logos, image and text colours, and flags for showing configuration
 * options. Themed UI reads it through AppManager.Instance.Theme.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Theme", menuName = "ScriptableObjects/Theme")]
public class SO_Theme : ScriptableObject
{
    /// <summary>
    /// Logo and LogoText may be left empty; ThemedImage then shows a fully transparent image.
    /// </summary>
    public Sprite Logo;
    
    public Sprite LogoText;
    [Header("Image")]
    public Color PrimaryColor;
    public Color SecondaryColor;
    public Color TertiaryColor;
    [UnityEngine.Tooltip("Ex : Pointers on param ui")]
    public Color AccentColor;
    public Color BackgroundColor;

    [Header("Text")]
    public Color PrimaryTextColor;
    public Color SecondaryTextColor;
    public Color TertiaryTextColor;
    [UnityEngine.Tooltip("Ex : Button text in pause menu")]
    public Color AccentTextColor;

    [Header("Display")]
    public bool DisplayConfigPublic = true;
    public bool DisplayConfigDifficulty= true;
    public bool DisplayConfigNbPlayers = true;
    public bool DisplayConfigConsigne= true;
}
