// The "DownloadManager" scene (pairing, config, loading checkboxes, consignes), as its scene file would hold it.
using UnityEngine;
using UnityEngine.UI;
using static Host;
using USM = UnityEngine.SceneManagement.SceneManager;

/// <summary>
/// Lays out the download scene under one root canvas; the UI manager's panels are children of its
/// own node.
/// </summary>
public static class DownloadSceneBuilder
{
    public static void Build()
    {
        var root = Node("DownloadCanvas").transform;
        var ui = Add<DownloadUIManager>("DownloadUI", root);
        var t = ui.transform;

        // Panels: DownloadUIManager.Awake shows one of them.
        ui.needCodeBackground = Node("NeedCodePanel", t);
        Set(ui, "codeAppareil", Label("CodeAppareilText", ui.needCodeBackground.transform));
        ui.needGameConfigBackground = Node("NeedGameConfigPanel", t);
        ui.checkBackground = Node("CheckPanel", t);
        ui.needInternet = Node("NeedInternetPanel", t);
        ui.verifConsigne = Node("VerifConsignePanel", t);
        ui.ProgressCommun = Add<Image>("ProgressCommun", t).gameObject; // fills over the 5 s between two polls
        ui.ProgressCommun.AddComponent<RepeatProgressBar>();
        ui.fenetreAvertissement = Node("AvertissementWindow", t);
        // The only panel that starts inactive; the rest start active until Awake picks one.
        ui.bugInternet = Node("BugInternetPanel", t, false);
        ui.uiScore = Node("ScoreUI", t);
        ui.uiConsigne = Node("ConsigneUI", t);
        Set(ui, "hardwareName", Label("HardwareNameText", t));
        Btn("CleanAppButton", t, ui.cleanApp);

        // Loading checkboxes and slider: the managers sit outside the panels so they subscribe from the first frame.
        var check = ui.checkBackground.transform;
        var boxes = Add<CheckboxManagerUI>("Checkboxes", root);
        boxes.valideSprite = Blank("checkbox_valid");
        boxes.waitingSprite = Blank("checkbox_waiting");
        // Each loading checkbox gets its own Animator driven by the shared checkbox controller.
        Image Box(string name) { var i = Add<Image>(name, check); i.gameObject.AddComponent<Animator>().controller = Animators.Checkbox; return i; }
        boxes.wasteCheckbox = Box("WasteCheckbox");
        boxes.garbageCheckbox = Box("GarbageCheckbox");
        boxes.sceneCheckbox = Box("SceneCheckbox");
        boxes.configurationCheckbox = Box("ConfigurationCheckbox");
        boxes.affichettesCheckbox = Box("AffichettesCheckbox");
        boxes.loadingText = Label("LoadingText", check, "Chargement...").gameObject;
        boxes.ReadyText = Label("ReadyText", check, "Prêt !").gameObject;
        boxes.CatchBubleText = Label("CatchBubbleText", check, "Attrape une bulle pour jouer").gameObject;

        var slider = Add<LoadingSliderManager>("LoadingSlider", root);
        slider.slider = Add<Image>("LoadingSliderFill", check);
        // Starts empty to match the "0%" label below.
        slider.slider.fillAmount = 0;
        slider.sliderText = Label("LoadingSliderText", check, "0%");

        // Consignes: the rules' name, waste count and one coloured bin per garbage.
        var consignes = Add<ConsigneUiManager>("Consignes", root);
        var c = ui.uiConsigne.transform;
        consignes.nomConsigne = Label("NomConsigneText", c);
        consignes.nombreDechetConsigne = Label("NombreDechetConsigneText", c);
        consignes.parentGroupPoubelle = Node("ConsigneGarbageGroup", c);
        // One instance of this prefab is made per garbage under parentGroupPoubelle.
        consignes.garbageToInstantiate = USM.BuildPrefab(() => { var g = new GameObject("ConsigneGarbage"); g.AddComponent<Image>(); return g; });

        var wifi = Add<StateNetworkUiManager>("NetworkIcon", root);
        wifi.wifiOn = Node("WifiOn", wifi.transform);
        wifi.wifiOff = Node("WifiOff", wifi.transform);
        Label("LastConnexionText", Add<ShowDateLastConnexion>("LastConnexion", root).transform);
        Label("VersionNumber", root).gameObject.AddComponent<VersionNumber>();

        // Language dropdown: the selected flag opens it, a flag button picks a language, the closer folds it.
        var langs = Add<LangSelector>("LangSelector", root);
        var l = langs.transform;
        var flag = Add<Image>("SelectedLangImage", l);
        Btn("LangDropdownButton", l, langs.toggleDropDown);
        Set(langs, "selectedLang", flag);
        Set(langs, "arrow", Node("LangArrow", l).transform);
        // The closer only folds the list; it never changes the language.
        Set(langs, "dropdownCloser", Btn("LangDropdownCloser", l, () => langs.openLangs(false)).gameObject);
        // French then English, the same order as the flags given to i18nManager.
        Set(langs, "langButtons", new[] {
            Btn("LangButton_french", l, () => langs.selectLang("french")).gameObject,
            Btn("LangButton_english", l, () => langs.selectLang("english")).gameObject });
    }
}
