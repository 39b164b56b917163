/*
 * Drives a language dropdown. A button calls toggleDropDown or openLangs to show the language
 * buttons, and each of those calls selectLang. The displayed flag is never set on selection; it
 * follows i18nManager's OnChangeLang event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LangSelector : MonoBehaviour
{
    [SerializeField] private Image selectedLang;
    [SerializeField] private GameObject[] langButtons;
    [SerializeField] private Transform arrow;
    [SerializeField] private GameObject dropdownCloser;

    bool isOpen;

    private void Awake()
    {
        // Needs i18nManager.Instance to exist before this Awake runs.
        selectedLang.sprite = i18nManager.Instance.getCurrentFlag();
        i18nManager.OnChangeLang += updateSelectedFlag;
        openLangs(false);
    }

    private void OnDestroy()
    {
        i18nManager.OnChangeLang -= updateSelectedFlag;
    }

    public void toggleDropDown()
    {
        isOpen = !isOpen;

        openLangs(isOpen);
    }

    public void openLangs(bool open)
    {
        isOpen = open;

        foreach (GameObject button in langButtons)
        {
            button.SetActive(open);
        }

        // The arrow sits at 0 degrees while open and is flipped 180 degrees when closed.
        arrow.localRotation = Quaternion.Euler(0, 0, open ? 0 : 180);

        // Dims the current flag to 10% opacity while the list is open and restores it when closed.
        selectedLang.color = new Color(1, 1, 1, open ? .1f : 1);

        dropdownCloser.SetActive(open);

        EventSystem.current.SetSelectedGameObject(null);
    }

    public void selectLang(string lang)
    {
        i18nManager.Instance.setLang(lang);

        // The flag changes only if setLang finds the language and raises OnChangeLang, which
        // reaches updateSelectedFlag.
        openLangs(false);
    }

    public void updateSelectedFlag(string lang, Sprite flag)
    {
        selectedLang.sprite = flag;
    }
}
