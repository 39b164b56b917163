// The persistent player scene "PlayerSceneTablet", as its scene file would hold it.
using System.Collections.Generic;
using Colyseus;
using SocketIO;
using UnityEngine;
using UnityEngine.EventSystems;
using static Host;

/// <summary>
/// The MainCamera tag lets Camera.main find this camera, which Terminal.ToScreen projects through;
/// without it every point would print as off screen.
/// </summary>
public static class PlayerSceneBuilder
{
    /// <summary>
    /// Each call creates a new SO_Theme instance, so two calls give two independent themes; colour
    /// components are RGBA from 0 to 1.
    /// </summary>
    public static SO_Theme Theme()
    {
        var t = ScriptableObject.CreateInstance<SO_Theme>();
        t.name = "Theme";
        t.Logo = Blank("logo");
        t.LogoText = Blank("logo_text");
        t.PrimaryColor = new Color(0.16f, 0.55f, 0.35f, 1);
        t.SecondaryColor = new Color(0.95f, 0.76f, 0.2f, 1);
        t.TertiaryColor = new Color(0.2f, 0.45f, 0.9f, 1);
        t.AccentColor = new Color(0.9f, 0.3f, 0.25f, 1);
        t.BackgroundColor = new Color(0.96f, 0.96f, 0.94f, 1);
        t.PrimaryTextColor = Color.black;
        t.SecondaryTextColor = Color.white;
        t.TertiaryTextColor = new Color(0.3f, 0.3f, 0.3f, 1);
        t.AccentTextColor = Color.white;
        return t;
    }

    // Ordered so that each self-destroying singleton wakes before anything asks for its Instance.
    public static void Build()
    {
        var scenes = Add<SceneManager>("SceneManager");
        // The field gets its own List copied from InGameScenes.Names, so adding to it later leaves
        // the source untouched.
        Set(scenes, "inGameScenes", new List<string>(InGameScenes.Names));
        Add<WasteManager>("WasteManager");
        Add<GarbageManager>("GarbageManager");
        Add<NetworkStateManager>("NetworkStateManager");
        Add<LogsManager>("LogsManager");
        Add<GameStatsManager>("GameStatsManager");

        var i18n = Add<i18nManager>("i18nManager");
        Set(i18n, "langFlags", new[] { Blank("flag_french"), Blank("flag_english") });

        // Both server addresses use the same setting names that NetworkFileSingleton exposes as
        // properties.
        Add<SocketIOComponent>("WebSocketIO").url = Setting("SocketIOAddress");
        var net = Add<NetworkManager>("NetworkManager");
        // NetworkManagerConfiguration shares the NetworkManager's GameObject, so GetComponent on
        // either one finds the other.
        net.gameObject.AddComponent<NetworkManagerConfiguration>();

        var colyseus = Add<CustomColyseusManager>("ColyseusManager");
        colyseus.colyseusServerAddress = Setting("RoomServerAddress");
        // LobbyRoomManager likewise sits on the ColyseusManager's own GameObject.
        colyseus.gameObject.AddComponent<LobbyRoomManager>();
        Add<RoomConnecter>("LobbyRoomConnecter", colyseus.transform); // its room type defaults to Lobby

        // AppManager receives a theme built just for it by Theme().
        Add<AppManager>("AppManager").Theme = Theme();

        var cam = Add<Camera>("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = InGameScenes.CameraPosition; // the pose the in-game world is laid out for
        cam.transform.eulerAngles = InGameScenes.CameraEulerAngles;
        cam.fieldOfView = InGameScenes.CameraFieldOfView;
        // The press and release commands in Terminal build their pointer events from
        // EventSystem.current.
        Add<EventSystem>("EventSystem");
    }
}
