/*
 * Shows loading progress as a row of checkboxes. Each checkbox starts with the waiting sprite and
 * switches to the valid sprite, with its Animator playing loading_idle, when the matching static
 * load event fires. When the app reports it is ready, the loading text gives way to the ready and
 * catch-bubble texts. Subscriptions made in Start are removed in OnDestroy, so the static events
 * keep no handler of a destroyed component.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckboxManagerUI : MonoBehaviour
{
    public Sprite valideSprite;
    public Sprite waitingSprite;

    public Image wasteCheckbox;
    public Image garbageCheckbox;
    public Image sceneCheckbox;
    public Image configurationCheckbox;
    public Image affichettesCheckbox;

    public GameObject loadingText;
    public GameObject ReadyText;
    public GameObject CatchBubleText;
    // Start is called before the first frame update
    void Start() {
        wasteCheckbox.sprite = waitingSprite;
        garbageCheckbox.sprite = waitingSprite;
        sceneCheckbox.sprite = waitingSprite;
        configurationCheckbox.sprite = waitingSprite;
        affichettesCheckbox.sprite = waitingSprite;

        loadingText.SetActive(true);
        ReadyText.SetActive(false);
        CatchBubleText.SetActive(false);

        // The configuration checkbox is ticked by AppManager's onNeedDownloadAffichette rather
        // than by a configuration event. The posters checkbox is ticked by GarbageManager's
        // download event.
        WasteManager.onLoaded += handleWasteLoad;
        GarbageManager.onLoaded += handleGarbageLoad;
        SceneManager.onLoaded += handleSceneLoad;
        AppManager.onNeedDownloadAffichette += handleConfigurationLoad;
        GarbageManager.onDownloadedAffichette += handleAffichetteLoad;

        AppManager.onAppIsReady += handleAppReady;

    }

    void OnDestroy() {
        WasteManager.onLoaded -= handleWasteLoad;
        GarbageManager.onLoaded -= handleGarbageLoad;
        SceneManager.onLoaded -= handleSceneLoad;
        AppManager.onNeedDownloadAffichette -= handleConfigurationLoad;
        GarbageManager.onDownloadedAffichette -= handleAffichetteLoad;

        AppManager.onAppIsReady -= handleAppReady;
    }

    void handleWasteLoad() {
        wasteCheckbox.sprite = valideSprite;
        // Each handler expects an Animator with a loading_idle state on the checkbox's own
        // GameObject.
        wasteCheckbox.gameObject.GetComponent<Animator>().Play("loading_idle");
    }

    void handleGarbageLoad() {
        garbageCheckbox.sprite = valideSprite;
        garbageCheckbox.gameObject.GetComponent<Animator>().Play("loading_idle");
    }
    void handleSceneLoad() {
        sceneCheckbox.sprite = valideSprite;
        sceneCheckbox.gameObject.GetComponent<Animator>().Play("loading_idle");
    }
    void handleConfigurationLoad() {
        configurationCheckbox.sprite = valideSprite;
        configurationCheckbox.gameObject.GetComponent<Animator>().Play("loading_idle");
            }
    void handleAffichetteLoad() {
        affichettesCheckbox.sprite = valideSprite;
        affichettesCheckbox.gameObject.GetComponent<Animator>().Play("loading_idle");
    }


    void handleAppReady() {
        loadingText.SetActive(false);
        ReadyText.SetActive(true);
        CatchBubleText.SetActive(true);
    }
}
