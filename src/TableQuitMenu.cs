/*
 * Runs a two-step quit menu: the quit buttons only reveal a confirmation panel, and the confirm
 * buttons do the quitting, one of them after calling ShutdownSystem.Shutdown. Panels are shown and
 * hidden through their CanvasGroup rather than by deactivating objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableQuitMenu : MonoBehaviour
{
    [SerializeField] Button _quitButton;
    [SerializeField] Button _quitShutdown;
    [SerializeField] Button _confirmQuit;
    [SerializeField] Button _cancelQuit;
    [SerializeField] Button _confirmQuitShutdown;
    [SerializeField] Button _cancelQuitShutdown;
    [SerializeField] CanvasGroup _verifPanel;
    [SerializeField] CanvasGroup _verifShutdownPanel;

    // Start is called before the first frame update
    void Start()
    {
        _quitShutdown.gameObject.SetActive(false);

        Hide();
        _quitButton.onClick.AddListener(ShowVerif);
        _quitShutdown.onClick.AddListener(ShowShutdownVerif);
        _confirmQuit.onClick.AddListener(Application.Quit);
        // Listeners run in the order they were added, so the shutdown call is made before the
        // application quits.
        _confirmQuitShutdown.onClick.AddListener(ShutdownSystem.Shutdown);
        _confirmQuitShutdown.onClick.AddListener(Application.Quit);
        _cancelQuit.onClick.AddListener(Hide);
        _cancelQuitShutdown.onClick.AddListener(Hide);


        CanvasGroup[] canvasGroupsChilds = GetComponentsInChildren<CanvasGroup>();
        // The loop starts at 1 because GetComponentsInChildren lists a CanvasGroup on this object
        // first. The root therefore stays visible while the nested groups are hidden.
        for (int i = 1; i < canvasGroupsChilds.Length; i++)
        {
            activateCanvas(canvasGroupsChilds[i], false);
        }

    }

    public void ShowVerif()
    {

        activateCanvas(_verifPanel, true);
    }

    public void ShowShutdownVerif()
    {
        activateCanvas(_verifShutdownPanel, true);
    }

    public void Hide()
    {
        activateCanvas(_verifPanel, false);
        activateCanvas(_verifShutdownPanel, false);
    }

    void activateCanvas(CanvasGroup group, bool state)
    {
        // Input follows alpha, so a hidden panel neither takes clicks nor blocks clicks meant for
        // elements behind it.
        group.alpha = state ? 1 : 0;
        group.interactable = state;
        group.blocksRaycasts = state;

    }
}
