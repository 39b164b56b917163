/*
 * Colours a label with one theme text colour while the nearest Toggle on this object or a parent
 * is on, and with another while it is off. Start sets the colour for the current state and
 * registers a listener that recolours the label on every change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ToggleTextColor : MonoBehaviour
{
    [SerializeField] ThemedText.ThemeTextElement selectedColor;
    [SerializeField] ThemedText.ThemeTextElement unselectedColor;
    Toggle toggle;
    TextMeshProUGUI label;


    // Start is called before the first frame update
    void Start()
    {
        toggle = GetComponentInParent<Toggle>();
        label = GetComponent<TextMeshProUGUI>();
        toggle.onValueChanged.AddListener((bool isOn) => label.color= isOn ? getThemeColor( selectedColor) : getThemeColor(unselectedColor));
        label.color = toggle.isOn ? getThemeColor(selectedColor) : getThemeColor(unselectedColor);
    }

    /// <summary>
    /// Requires AppManager.Instance to exist. Black is returned only for values outside the four
    /// named ones.
    /// </summary>
    Color getThemeColor( ThemedText.ThemeTextElement textColor)
    {
        
        switch(textColor)
        {
            case ThemedText.ThemeTextElement.PrimaryTextColor:
                return AppManager.Instance.Theme.PrimaryTextColor;
            case ThemedText.ThemeTextElement.SecondaryTextColor:
                return AppManager.Instance.Theme.SecondaryTextColor;
            case ThemedText.ThemeTextElement.TertiaryTextColor:
                return AppManager.Instance.Theme.TertiaryTextColor;
            case ThemedText.ThemeTextElement.AccentTextColor:
                return AppManager.Instance.Theme.AccentTextColor;
            default:
                return Color.black;
        }
    }
    void OnDestroy()
    {
        if (toggle)
        {
            // This clears every listener added from code on the toggle, including those of other
            // components, not only this label's. Listeners set in the inspector remain.
            toggle.onValueChanged.RemoveAllListeners();
        }
    }
}
