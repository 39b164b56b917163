/*
 * Bridges Socket.IO messages to static C# events. bindListeners maps each incoming message name
 * ("up", "start", "pause" and so on) to a method that raises the matching event for its
 * subscribers. Start hooks socket connect and disconnect, finds the SocketIOComponent on the
 * "WebSocketIO" object and then binds listeners, so that object must exist by Start. Outgoing
 * traffic arrives through NetworkManagerConfiguration.onSendSocketIO in sendActualisation, and a
 * server "connect" is answered with an identification message. The pause flag is toggled by the
 * server and reset whenever a game stops.
 */
using System;
using UnityEngine;
using SocketIO;

public class NetworkManager : WebSocketUtils
{
    /// <summary>
    /// Static, so the pause state is shared by every instance and carries over until resetPause or
    /// stopGame clears it.
    /// </summary>
    [SerializeField] private static bool actualPause;

    public override void Start()
    {
        SocketIOComponent.connectedSocket += connectWebSocket;
        SocketIOComponent.disconnected += disconnectWebSocket;
        NetworkManagerConfiguration.onSendSocketIO += sendActualisation;
        GameManager.onStopGame += resetPause;

        socket = GameObject.Find("WebSocketIO").GetComponent<SocketIOComponent>();

        bindListeners();
    }

    private void OnDestroy()
    {
        SocketIOComponent.connectedSocket -= connectWebSocket;
        SocketIOComponent.disconnected -= disconnectWebSocket;
        NetworkManagerConfiguration.onSendSocketIO -= sendActualisation;
        GameManager.onStopGame -= resetPause;
    }

    private void resetPause(GameData e)
    {
        actualPause = false;
    }

    #region Actions
    /// <summary>
    /// Each action method below invokes its event only when it has subscribers; with none, the call
    /// does nothing.
    /// </summary>
    public static event Action onUpPlayer;
    public void upPlayer()
    {
        if (onUpPlayer != null)
            onUpPlayer();
    }

    public static event Action onDownPlayer;
    public void downPlayer()
    {
        if (onDownPlayer != null)
            onDownPlayer();
    }

    public static event Action onCenterPlayer;
    public void centerPlayer()
    {
        if (onCenterPlayer != null)
            onCenterPlayer();
    }

    public static event Action<int> onStartGame;
    public void startGame(int value)
    {
        if (onStartGame != null)
            onStartGame(value);
    }

    public static event Action<bool> onPauseGame;
    public void pauseGame(bool value)
    {
        if (onPauseGame != null)
            onPauseGame(value);
    }

    public static event Action onStopGame;
    public void stopGame()
    {
        // actualPause is reset here only when onStopGame has subscribers; the
        // GameManager.onStopGame hook from Start resets it separately.
        if (onStopGame != null)
        {
            actualPause = false;
            onStopGame();
        }
    }

    public static event Action onRandomGarbages;
    public void randomGarbages()
    {
        if (onRandomGarbages != null)
            onRandomGarbages();
    }

    public static event Action onCleanWastes;
    public void cleanWastes()
    {
        if (onCleanWastes != null)
            onCleanWastes();
    }

    public static event Action onWebSocketConnect;
    public void connectWebSocket()
    {
        if (onWebSocketConnect != null)
            onWebSocketConnect();
    }

    public static event Action onWebSocketDisconnect;
    public void disconnectWebSocket()
    {
        if (onWebSocketDisconnect != null)
            onWebSocketDisconnect();
    }

    public static event Action onNextMode;
    public void nextMode()
    {
        if (onNextMode != null)
            onNextMode();
    }

    public static event Action onLoadSceneDownload;
    public void loadSceneDownload()
    {
        if (onLoadSceneDownload != null)
            onLoadSceneDownload();
    }

    public static event Action<string> onChangeScene;
    public void changeScene(string nomScene)
    {
        if (onChangeScene != null)
            onChangeScene(nomScene);
    }

    #endregion

    public void bindListeners()
    {
        socket.On("connect", delegate (SocketIOEvent e)
        {
            sendIdentification("hardware_connect");
        });

        socket.On("up", delegate (SocketIOEvent e)
        {
            upPlayer();
        });

        socket.On("center", delegate (SocketIOEvent e)
        {
            centerPlayer();
        });

        socket.On("down", delegate (SocketIOEvent e)
        {
            downPlayer();
        });

        socket.On("start", delegate (SocketIOEvent e)
        {
            // The difficulty arrives as a JSON number and the int cast truncates it, e.g. 2.9
            // becomes 2.
            startGame((int)e.data.GetField("difficulty").n);
        });

        socket.On("pause", delegate (SocketIOEvent e)
        {
            // The message carries no value; each "pause" flips the flag, so the first one pauses
            // (true) and the next resumes (false).
            actualPause = !actualPause;

            pauseGame(actualPause);
        });

        socket.On("stop", delegate (SocketIOEvent e)
        {
            stopGame();
        });

        socket.On("random", delegate (SocketIOEvent e)
        {
            randomGarbages();
        });

        socket.On("clean", delegate (SocketIOEvent e)
        {
            cleanWastes();
        });

        socket.On("nextMode", delegate (SocketIOEvent e)
        {
            nextMode();
        });

        socket.On("loadDownloadManager", delegate (SocketIOEvent e)
        {
            loadSceneDownload();
        });

        socket.On("change_scene", delegate (SocketIOEvent e)
        {
            // Reads the "scene" field as a string; SceneManager subscribes to onChangeScene and
            // loads that scene by name.
            changeScene(e.data.GetField("scene").str);
        });
    }

    public void sendActualisation(string entete, string message)
    {
        // Wraps the message under its header by string concatenation, so message must already be
        // valid JSON text. For example, header "waste_sort" with message {"score":3} gives
        // {"waste_sort":{"score":3}}, which goes to sendAction along with the header.
        JSONObject data = new JSONObject("{\"" + entete + "\":" + message + "}");
        sendAction(entete, data);
    }

    public void sendIdentification(string nom)
    {
        // Identification carries the configured IMEI and associate values under the given name,
        // "hardware_connect" when the socket connects.
        JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
        data.AddField("IMEI", GameConfigFileSingleton.Instance.IMEIData);
        data.AddField("associate", GameConfigFileSingleton.Instance.AssociateData);
        sendAction(nom, data);
    }
}
