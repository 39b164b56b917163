/*
 * Opens this client's server rooms. connectToLobby joins the shared "lobby_room" and
 * connectToGameRoom creates a new "game_room", each sending device and game metadata and handing
 * the room to the matching room manager, which then owns its events. On any exception the
 * manager's tryReconnecting is scheduled for 5000 ms later and null is returned. reconnect<T> is
 * what those managers call back into, so a retry repeats a fresh join or create for that room
 * type.
 */
using Colyseus;
using Colyseus.Schema;
using System.Collections.Generic;
using UnityEngine;

public class CustomColyseusManager : ColyseusManager<CustomColyseusManager> {

    [Header("Development Only")]
    [SerializeField] private bool                   useDistinction = true;

    [SerializeField] private ClientType     clientType;

    [SerializeField] private int            imeiDistinction;

    /// <summary>
    /// The client is initialized here, so connect calls have to come after this Awake, for example
    /// from Start as RoomConnecter does.
    /// </summary>
    protected override void     Awake() {

        base.Awake();
        InitializeClient();
    }

    public async System.Threading.Tasks.Task<ColyseusRoom<LobbyRoomState>> connectToLobby () {
        try {

            Dictionary<string, object> metaData = new Dictionary<string, object> {
                {"clientType", clientType.ToString() },
                {"harwareType", AppManager.Instance.APPLICATION_PLATFORM },
                {"imei", SystemInfo.deviceUniqueIdentifier },
            };

            // Join enters an existing room of this name, unlike the Create call used for game
            // rooms.
            ColyseusRoom<LobbyRoomState> room = await _instance.client.Join<LobbyRoomState>("lobby_room", metaData);

            LobbyRoomManager.Instance.setRoom(room);

            Debug.Log($"Joined LobbyRoom successfully");
            return room;
        }
        catch {
            // Any exception lands here, including one thrown by setRoom; the lobby manager retries
            // after 5 s, and that retry ends up back in this method through reconnect.
            LobbyRoomManager.Instance.tryReconnecting(5000);
            return null;
        }
    }

    public async System.Threading.Tasks.Task<ColyseusRoom<GameRoomState>> connectToGameRoom() {
        try {

            PlayerData playerData = GameManager.Instance.CurrentGame.PlayerData;
            Checkpoint currentCheckpoint = playerData.StrikeData.getCheckpoint();

            // Besides the device fields, the game room gets the mode, difficulty as an int, the
            // timer text, lives, score and the current checkpoint's strike, whose progress starts
            // at 0.
            Dictionary<string, object> metaData = new Dictionary<string, object> {
                {"clientType", clientType.ToString() },
                {"harwareType", AppManager.Instance.APPLICATION_PLATFORM },
                {"imei", SystemInfo.deviceUniqueIdentifier },
                {"mode", ModeManager.Instance.CurrentMode.ToString() },
                {"difficulty", (int)GameManager.Instance.CurrentGame.CurrentSettings.difficulty },
                {"timer", GameManager.Instance.CurrentGame.GameTimer.getDigital() },
                {"lives", playerData.Life },
                {"score", playerData.Score },
                {
                    "strike", new Dictionary<string, object>{
                        { "color", currentCheckpoint.difficultyColor.parseForNet() },
                        { "segmentsCount", currentCheckpoint.nbOfSegmentation },
                        { "segmentProgess", 0 },
                    }
                }
            };

            // Create always opens a new room; its id is then sent to the lobby as
            // "gameRoomCreated", and GameRoomManager.leaveRoom later sends an empty id under the
            // same action.
            ColyseusRoom<GameRoomState> room = await _instance.client.Create<GameRoomState>("game_room", metaData);

            GameRoomManager.Instance.setRoom(room);

            Debug.Log($"Created GameRoom successfully : {room.Id}");
            LobbyRoomManager.NetSend("gameRoomCreated", room.Id);
            return room;
        }
        catch {
            GameRoomManager.Instance.tryReconnecting(5000);
            return null;
        }
    }

    /// <summary>
    /// The ids are not read: a lobby or game state type maps to a fresh connect call and any other
    /// schema type gives null. The cast goes through object because
    /// ColyseusRoom&lt;LobbyRoomState&gt; cannot be converted straight to ColyseusRoom&lt;T&gt;.
    /// </summary>
    public async System.Threading.Tasks.Task<ColyseusRoom<T>> reconnect<T>(string roomId, string sessionId) where T : Schema {

        if (typeof(T) == typeof(LobbyRoomState)) {
            return (ColyseusRoom<T>) (object) await connectToLobby();
        }
        else if (typeof(T) == typeof(GameRoomState)) {
            return (ColyseusRoom<T>) (object) await connectToGameRoom();
        }

        return null;
    }
}
