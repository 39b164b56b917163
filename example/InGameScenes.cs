// The in-game scenes as their scene files would hold them: "InGame" (managers, bin spots, spawners, belt, ground) and "InGameUI" (canvases and menus).
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host;
using USM = UnityEngine.SceneManagement.SceneManager;

/// <summary>
/// Builds the two in-game scenes on demand; the player scene keeps the camera, so everything here
/// is laid out for that camera's pose.
/// </summary>
public static class InGameScenes
{
    /// <summary>
    /// Index 0 is the world and index 1 the UI; Register and the player scene's list both use this
    /// order.
    /// </summary>
    public static readonly string[] Names = { "InGame", "InGameUI" };

    // The player scene's camera: 6 m above the floor (y = 0), looking straight down, screen up = +z, screen right = +x;
    // that high, a waste falling along its ray toward a bin's spot drifts at most 0.25 m off the spot above the bins.
    public static readonly Vector3 CameraPosition = new Vector3(0, 6f, 0);
    public static readonly Vector3 CameraEulerAngles = new Vector3(90, 0, 0);
    /// <summary>
    /// 30° is the vertical angle: at the floor (6 m) the view is 2·6·tan 15° ≈ 3.2 m tall, so spots
    /// at z 0.6 and spawners at z −0.6 fit easily. At the spawners' height (5 m away) the
    /// half-width is 1.34·aspect m, so the outer spawners at x ±1.6 stay in view only for an aspect
    /// of at least about 1.19.
    /// </summary>
    public const float CameraFieldOfView = 30f;

    // Bins stand on the floor at these spots (0.8 m high); wastes fall from the spawners onto the belt (top y = 0.5).
    public static readonly Vector3[] Spots =
        { new Vector3(-1.2f, 0, 0.6f), new Vector3(-0.4f, 0, 0.6f), new Vector3(0.4f, 0, 0.6f), new Vector3(1.2f, 0, 0.6f) };
    /// <summary>
    /// Five spawners 0.8 m apart, 1 m up, over the belt's centre line (z −0.6); the belt spans x −2
    /// to 2, so all of them drop onto it.
    /// </summary>
    public static readonly Vector3[] Spawners =
        { new Vector3(-1.6f, 1f, -0.6f), new Vector3(-0.8f, 1f, -0.6f), new Vector3(0, 1f, -0.6f), new Vector3(0.8f, 1f, -0.6f), new Vector3(1.6f, 1f, -0.6f) };

    public static void Register()
    {
        // The builder ignores its argument; each scene is built only by name.
        USM.Register(Names[0], _ => BuildGame());
        USM.Register(Names[1], _ => BuildUI());
    }

    // GameManager first: its Start subscribes to PanelConfiguration.onPlay before the bins' manager and the UI.
    static void BuildGame()
    {
        Add<GameManager>("GameManager");
        Add<ModeManager>("ModeManager");

        var bins = Add<GarbageGameManager>("GarbageGameManager");
        bins.garbagePrefab = Catalog.Garbage;
        var spots = new Transform[Spots.Length];
        for (int i = 0; i < spots.Length; i++) spots[i] = At(Node("Spot" + (i + 1), bins.transform), Spots[i]);
        // All four player counts share this one array, so every count uses the same four bins.
        bins.spots1P = bins.spots2P = bins.spots3P = bins.spots4P = spots;

        Add<WasteGameManager>("WasteGameManager").TooltipPrefab = Catalog.Tooltip;

        var spawn = Add<SpawnerManager>("SpawnerManager");
        spawn.objPool = Node("WastePool", spawn.transform);
        spawn.contourRemediation = Catalog.ContourRemediation;
        var spawners = new List<Spawner>();
        for (int i = 0; i < Spawners.Length; i++) spawners.Add(At(Add<Spawner>("Spawner" + (i + 1), spawn.transform), Spawners[i]));
        // spawnersRepeat is Spawner2 to Spawner4 (indices 1 to 3, x −0.8, 0 and 0.8); the two
        // outer spawners only drop in the one-time list.
        var lists = new SpawnersLists { spawnersOneTime = spawners, spawnersRepeat = spawners.GetRange(1, 3) };
        // Both entries hold the same lists object.
        spawn.spawnersByPlayer = new[] { lists, lists };

        // Its camera is the player scene's main camera, found at Start; a held waste hangs 4.7 m from it, above the bins' vacuums (y 1.3 or more);
        // a click catches a waste within 0.2 m of its ray, as a touch does (the wastes are 0.8 m apart).
        var rays = Add<RaycastManager>("RaycastManager");
        Set(rays, "handDistFromCam", 4.7f);
        Set(rays, "radius", 0.2f);
        rays.layerMap = LayerMask.GetMask("Waste");
        // layerGround only matches the ground below if GroundLayer is the "Ground" layer.
        rays.layerGround = LayerMask.GetMask("Ground");
        Set(rays, "trailBehavior", Add<TrailObj>("Trail", rays.transform).gameObject);

        Set(Add<ArrowManager>("ArrowManager"), "arrowPrefab", Catalog.Arrow);
        Add<ParticleDestroyWaste>("ParticleDestroyWaste").particlesDestruction = Catalog.ParticlesDestruction;
        // Two combo rings of the scene, drawn by their materials: the ring with its base class and the standalone one.
        Add<MeshRenderer>("ComboRing3D").gameObject.AddComponent<TorusCharging3D>().particles = Add<ParticleSystem>("ComboRing3DParticles");
        Add<MeshRenderer>("ComboTorus").gameObject.AddComponent<TorusChargingScript>().particles = Add<ParticleSystem>("ComboTorusParticles").gameObject;

        var sound = Add<SoundManager>("SoundManager");
        sound.perdu = Clip("perdu"); sound.victoire = Clip("victoire");
        sound.spawnDechet = Clip("spawnDechet"); sound.removeDechet = Clip("removeDechet");
        sound.selectDechet = Clip("selectDechet"); sound.releasedDechet = Clip("releasedDechet");
        // This first source carries no clip; the background and ambiance loop on their own
        // sources.
        sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
        sound.backgroundSource = Source(sound.gameObject, "background", true);
        sound.ambianceSource = Source(sound.gameObject, "ambiance", true);

        var room = Add<GameRoomManager>("GameRoomManager");
        // Set explicitly, unlike the player scene's connecter, which keeps the Lobby default.
        Set(room.gameObject.AddComponent<RoomConnecter>(), "roomName", 1); // GameRoom

        // A waste that falls off the belt beside the bins lands on the ground trigger.
        var ground = At(Add<BoxCollider>("Ground"), new Vector3(0, -0.1f, 0));
        ground.isTrigger = true;
        ground.size = new Vector3(20, 0.2f, 20);
        ground.gameObject.layer = GroundLayer;
        ground.gameObject.AddComponent<Ground>();
        // 0.1 m thick around y 0.45, so it spans 0.4 to 0.5; 0.6 m deep covers z −0.9 to −0.3
        // under the spawners. It is solid, not a trigger, so wastes rest on it.
        var belt = At(Add<BoxCollider>("ConveyorBelt"), new Vector3(0, 0.45f, -0.6f));
        belt.size = new Vector3(4f, 0.1f, 0.6f);
        belt.gameObject.AddComponent<MeshRenderer>();
    }

    /// <summary>
    /// Sets the local position, so a child's position is relative to its parent.
    /// </summary>
    static T At<T>(T c, Vector3 pos) where T : Component { c.transform.localPosition = pos; return c; }
    static Transform At(GameObject g, Vector3 pos) => At(g.transform, pos);
    /// <summary>
    /// Each call makes a new 0.5 s clip; nothing is shared between sources.
    /// </summary>
    static AudioClip Clip(string name) => new AudioClip { name = name, length = 0.5f };
    static AudioSource Source(GameObject g, string clip, bool loop = false)
    {
        var s = g.AddComponent<AudioSource>();
        s.clip = Clip(clip); s.loop = loop;
        return s;
    }

    // ---- the UI scene ----

    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        var g = Node(name, parent, active);
        g.AddComponent<RectTransform>();
        return g;
    }
    static T Ui<T>(string name, Transform parent) where T : Component => Ui(name, parent).AddComponent<T>();
    static CanvasGroup Panel(string name, Transform parent) => Ui<CanvasGroup>(name, parent);

    // A text; with an id, i18nManager translates it.
    static T Text<T>(string name, Transform parent, string text = "", string id = null) where T : TextMeshProUGUI
    {
        var t = Ui<T>(name, parent);
        t.text = text;
        // Without an id the text stays as written; with one, TextTranslator replaces it.
        if (id != null) Set(t.gameObject.AddComponent<TextTranslator>(), "id", id);
        return t;
    }
    static TextMeshProUGUI Text(string name, Transform parent, string text = "", string id = null) => Text<TextMeshProUGUI>(name, parent, text, id);
    /// <summary>
    /// A theme of 0 is the first ThemeTextElement value.
    /// </summary>
    static ThemedText Title(string name, Transform parent, string text, string id = null, ThemedText.ThemeTextElement theme = 0)
    {
        var t = Text<ThemedText>(name, parent, text, id);
        Set(t, "themeType", theme);
        return t;
    }
    static Image Themed(string name, Transform parent, ThemedImage.ThemeImageElement theme)
    {
        var i = Ui<ThemedImage>(name, parent);
        Set(i, "themeType", theme);
        return i;
    }
    static Button Button(string name, Transform parent, UnityAction onClick, string label = null, string id = null)
    {
        var b = Ui<Button>(name, parent);
        b.gameObject.AddComponent<Image>();
        // A null action adds no listener; the quit menu's buttons are built this way and handed to
        // TableQuitMenu.
        if (onClick != null) b.onClick.AddListener(onClick);
        if (label != null) Text(name + "Label", b.transform, label, id);
        return b;
    }
    static Image Img(string name, Transform parent) => Ui<Image>(name, parent);

    // A settings row (shown or hidden by its Display* flag) with a toggle group; toggles are its only children, ordered as the options.
    static NotifyingToggleGroup Group<TDisplay>(string row, Transform parent, string titleId, params (string name, string label, string id)[] toggles) where TDisplay : Component
    {
        var r = Ui(row, parent);
        r.AddComponent<TDisplay>();
        // The title id doubles as its starting text, shown until the translation replaces it.
        Title(row + "Title", r.transform, titleId, titleId);
        // The group is named after the row, e.g. "PublicRow" becomes "PublicToggleGroup".
        var g = Ui<NotifyingToggleGroup>(row.Replace("Row", "ToggleGroup"), r.transform);
        for (int i = 0; i < toggles.Length; i++)
        {
            var t = Toggle(toggles[i].name, g.transform, toggles[i].label, toggles[i].id);
            t.group = g;
            // Only the first option starts on, so each group begins with one choice made.
            t.isOn = i == 0;
        }
        return g;
    }
    static Toggle Toggle(string name, Transform parent, string label, string id = null)
    {
        var t = Ui<Toggle>(name, parent);
        t.gameObject.AddComponent<Image>();
        // The label shows the accent colour while its toggle is on and the primary colour while it
        // is off.
        var l = Text(name + "Label", t.transform, label, id).gameObject.AddComponent<ToggleTextColor>();
        Set(l, "selectedColor", ThemedText.ThemeTextElement.AccentTextColor);
        Set(l, "unselectedColor", ThemedText.ThemeTextElement.PrimaryTextColor);
        return t;
    }

    // ModeUIManager holds the panels and the UI animator (whose clip events call its methods); the quit menu is under it.
    static void BuildUI()
    {
        var root = Ui("InGameUI", null);
        var ui = root.AddComponent<ModeUIManager>();
        var rt = root.transform;
        ui.UIAnim = root.AddComponent<Animator>();
        ui.UIAnim.controller = Animators.UI;
        Set(ui, "MenuAdminSound_open", Source(root, "menu_open"));
        Set(ui, "MenuAdminSound_close", Source(root, "menu_close"));

        // Configuration: audience, difficulty, players, lives, Play.
        ui.configuration = Panel("Configuration", rt);
        var conf = ui.configuration.transform;
        Themed("ConfigurationBackground", conf, ThemedImage.ThemeImageElement.BackgroundColor);
        Themed("Logo", conf, ThemedImage.ThemeImageElement.Logo);
        var pc = Ui<PanelConfiguration>("PanelConfiguration", conf);
        var p = pc.transform;
        Set(pc, "publicToggleGroup", Group<DisplayPublic>("PublicRow", p, "audience", ("ToggleKids", "Enfants", null), ("ToggleAdults", "Adultes", null)));
        Set(pc, "difficultyToggleGroup", Group<DisplayDifficulty>("DifficultyRow", p, "difficulty",
            ("ToggleEasy", "Facile", "easy"), ("ToggleMedium", "Moyen", "medium"), ("ToggleHard", "Difficile", "hard")));
        Set(pc, "nbPlayerToggleGroup", Group<DisplayNbPlayers>("PlayersRow", p, "players",
            ("Toggle2Players", "2", null), ("Toggle3Players", "3", null), ("Toggle4Players", "4", null)));
        // The lives choice is a single switch rather than a group; SwitchAnim animates it under
        // the key "InfiniteLives".
        var lives = Toggle("LivesToggle", p, "Vies illimitées", null);
        var sw = lives.gameObject.AddComponent<SwitchAnim>();
        Set(sw, "keyName", "InfiniteLives");
        lives.gameObject.AddComponent<Animator>().controller = Animators.Switch;
        lives.onValueChanged.AddListener(sw.Anim);
        Set(pc, "nbLivesToggleGroup", lives);
        Set(pc, "buttonSource", Source(pc.gameObject, "button"));
        Set(pc, "sidesSource", Source(pc.gameObject, "sides"));
        // The configuration panel drives the same animator as ModeUIManager.
        Set(pc, "UIAnim", ui.UIAnim);
        var play = Button("PlayButton", p, pc.playPressed, "Jouer", "play").gameObject;
        play.AddComponent<PlayButtonAnim>();
        play.AddComponent<ShineEffect>();

        // Scores on the home screen: the table's top copy, or the tablet's solo copy with its floating wastes.
        var top = Ui("UITop", conf);
        ui.topScore = Text("TopScore", top.transform);
        ui.scorePredecent = Text("ScorePrecedent", top.transform);
        // Hidden at start along with the floating wastes; the table's top copy is the one shown by
        // default.
        var solo = Ui("UISoloAccueil", conf, false);
        ui.topScoreSolo = Text("TopScoreSolo", solo.transform);
        ui.scorePrecedentSolo = Text("ScorePrecedentSolo", solo.transform);
        var floating = Ui("WastesSoloAccueil", conf, false);
        for (int i = 1; i <= 2; i++)
        {
            var w = Img("HomeWaste" + i, floating.transform);
            w.gameObject.AddComponent<Animator>().controller = Animators.FloatingWaste;
            // The two home wastes take animation parameters 1 and 2.
            Set(w.gameObject.AddComponent<Home_Waste2D_Interaction>(), "animationParameter", i);
        }
        // An array holding the single top copy.
        Set(ui, "UITop", new[] { top });
        Set(ui, "UISoloAccueil", solo);
        Set(ui, "WastesSoloAccueil", floating);
        var consigne = Ui<DisplayConsigne>("ConsigneRow", conf);
        Set(consigne, "consigne", Text("Consigne", consigne.transform, "Triez les déchets dans la bonne poubelle").gameObject);
        Set(consigne, "logoInsteadOfConsigne", Themed("LogoConsigne", consigne.transform, ThemedImage.ThemeImageElement.LogoText).gameObject);

        // One panel per round, the end screens and their score.
        ui.tutoriel = Panel("Tutoriel", rt);
        Title("TutorielTitle", ui.tutoriel.transform, "Tutoriel");
        ui.initiation = Panel("Initiation", rt);
        Title("InitiationTitle", ui.initiation.transform, "Initiation");
        ui.arcade = Panel("Arcade", rt);
        // The arcade round is titled "Challenge".
        Title("ArcadeTitle", ui.arcade.transform, "Challenge");
        ui.remediation = Panel("Remediation", rt);
        Title("RemediationTitle", ui.remediation.transform, "Remédiation");
        ui.felicitation = Panel("Felicitation", rt);
        Text("EndText", ui.felicitation.transform, "Fin de partie").gameObject.AddComponent<DisplayEndText>();
        ui.highScore = Panel("HighScore", rt);
        Title("HighScoreTitle", ui.highScore.transform, "Félicitations !", "congratulations");
        // Both rank texts sit directly under the root, outside every panel.
        ui.ranking = Text("RankScore", rt);
        ui.rankingTop = Text("RankScoreTop", rt);

        // The in-game overlay: score, lives, timer, difficulty, combo, pause.
        ui.gameOverlay = Panel("GameOverlay", rt);
        var o = ui.gameOverlay.transform;
        var hud = ui.gameOverlay.gameObject.AddComponent<GameOverlayManager>();
        Themed("OverlayBar", o, ThemedImage.ThemeImageElement.PrimaryColor);
        Title("ScoreTitle", o, "Score", "score", ThemedText.ThemeTextElement.SecondaryTextColor);
        hud.score = Text("ScoreText", o, "0");
        hud.lives = Text("LivesText", o);
        hud.wasteError = Text("WasteErrorText", o);
        hud.chrono = Text("ChronoText", o, "00:00");
        hud.highScore = Text("HighScoreText", o);
        hud.phaseJeu = Text("PhaseText", o);
        hud.multiplicator = Text("MultiplicatorText", o);
        var dial = Ui<TableNeedleTime>("ChronoDial", o);
        Set(hud, "timerVisualProgress", Img("TimerRing", dial.transform));
        Set(dial, "_needle", Ui("Needle", dial.transform).transform);
        Set(hud, "comboBorder", Img("ComboBorder", o));
        Set(hud, "comboPrecedentBorder", Img("ComboPrecedentBorder", o));
        Ui<Image>("ComboRing", o).gameObject.AddComponent<TorusChargingUI>();
        var lifeIcons = Ui("LifeIcons", o);
        // Three life icons, Life1 to Life3.
        var lifeBars = new Image[3];
        for (int i = 0; i < 3; i++) lifeBars[i] = Img("Life" + (i + 1), lifeIcons.transform);
        Set(hud, "livesPrefab", lifeIcons);
        Set(hud, "LifeBars", lifeBars);
        var bars = Ui("DifficultyBars", o);
        for (int i = 0; i < 3; i++) Img("DifficultyBar" + (i + 1), bars.transform).color = new Color(0.5f, 0.5f, 0.5f); // unlit until the chosen difficulty lights it
        Set(hud, "difficultyContainer", bars.transform);
        var heart = Ui<TableHeartAnim>("LivesHeart", o);
        var heartShape = Ui("Heart", heart.transform);
        Set(heart, "_heart", heartShape.transform);
        Set(heart, "_heartFilling", Img("HeartFilling", heartShape.transform));
        Set(heart, "_text", Text("HeartText", heartShape.transform, "", "lives"));
        // Only the overlay's manager is listed as an in-game panel.
        Set(ui, "inGamePanels", new[] { hud });

        // Pause: the overlay's pause button, the pause panel's resume and stop buttons.
        ui.pause = Panel("Pause", rt);
        var pause = ui.pause.gameObject.AddComponent<PauseMenu>();
        // The pause button sits on the overlay, so it can be reached while the pause panel is
        // closed.
        Button("PauseButton", o, () => pause.pauseGame(true), "Pause", "pause");
        Title("PauseTitle", ui.pause.transform, "Pause", "pause");
        Button("ResumeButton", ui.pause.transform, () => pause.pauseGame(false), "Reprendre", "resume");
        Button("StopButton", ui.pause.transform, pause.quitGame, "Quitter", "quit");

        // The quit menu, opened by holding QuitHold 2 s: quit (confirm/cancel), shutdown (hidden), ranking and its reset.
        ui.quitMenu = Panel("QuitMenu", rt);
        var q = ui.quitMenu.transform;
        var menu = ui.quitMenu.gameObject.AddComponent<TableQuitMenu>();
        Set(menu, "_quitButton", Button("QuitButton", q, null, "Quitter", "quit"));
        Set(menu, "_quitShutdown", Button("QuitShutdownButton", q, null, "Éteindre"));
        var verif = Panel("VerifPanel", q);
        Set(menu, "_verifPanel", verif);
        Set(menu, "_confirmQuit", Button("ConfirmQuitButton", verif.transform, null, "Oui"));
        Set(menu, "_cancelQuit", Button("CancelQuitButton", verif.transform, null, "Non"));
        var verifOff = Panel("VerifShutdownPanel", q);
        Set(menu, "_verifShutdownPanel", verifOff);
        Set(menu, "_confirmQuitShutdown", Button("ConfirmQuitShutdownButton", verifOff.transform, null, "Oui"));
        Set(menu, "_cancelQuitShutdown", Button("CancelQuitShutdownButton", verifOff.transform, null, "Non"));
        Button("CloseQuitMenuButton", q, ui.hideQuitMenu, "X");
        var rank = Ui<ScoreUIManager>("Ranking", q);
        Title("RankingTitle", rank.transform, "Classement", "ranking");
        rank.scoreMax = Text("ScoreMax", rank.transform);
        rank.rankingScore = Text("RankingScore", rank.transform);
        Button("ResetRankingButton", rank.transform, rank.resetRanking, "Réinitialiser");

        ui.blackFade = Panel("BlackFade", rt);
        // The fade starts fully transparent.
        ui.blackFade.alpha = 0;
        var transition = Ui("Transition", rt);
        ui.TransitionT = Text("TransitionT", transition.transform);
        ui.TransitionB = Text("TransitionB", transition.transform);
        var hold = Ui<QuitPopup>("QuitHold", rt);
        // QuitHold is its own parent.
        Set(hold, "_parent", hold.transform);
    }
}
