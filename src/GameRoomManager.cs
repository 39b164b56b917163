/*
 * Relays the game room's messages and synced state to static events that other code subscribes to.
 * The base setRoom calls registerForEvents, which wires room-level commands (pause, stop, garbage
 * and waste actions, height and language changes) and, for each player added to the state, change
 * handlers on the player and on its strike. Leaving the room also clears the game room id in the
 * lobby, and isHardwareInGame finds a player by device imei.
 */
using Colyseus;
using Colyseus.Schema;
using System;
using UnityEngine;

public class GameRoomManager : RoomManager<GameRoomState> {

    /// <summary>
    /// Set by the first Awake; any later instance is destroyed, so Instance keeps pointing at the
    /// first.
    /// </summary>
    public static GameRoomManager Instance;

    /// <summary>
    /// Static, so subscribers need no reference to the manager; they fire from the handlers
    /// registered below.
    /// </summary>
    public static Action<Player>            OnPlayerAdd;
    public static Action<Player>            OnPlayerRemove;
    public static Action<Player, bool>      OnPlayerConnectionChange;
    public static Action<Player, string>    OnPlayerModeChange;
    public static Action<Player, int>       OnPlayerDifficultyChange;
    public static Action<Player, string>    OnPlayerTimerChange;
    public static Action<Player, int>       OnPlayerLivesChange;
    public static Action<Player, int>       OnPlayerScoreChange;
    public static Action<Player, Strike>    OnPlayerStrikeChange;
    public static Action<Player, Strike>    OnPlayerCheckpointChange;
    public static Action<bool>              OnPauseGame;
    public static Action                    OnStopGame;
    public static Action                    OnRandomizeGarbages;
    public static Action                    OnDiscardAllWastes;
    public static Action<bool>              OnChangePlayerHeigth;
    public static Action<string>            OnChangeLang;



    private void    Awake() {
        if (Instance == null)         Instance = this;
        else { Debug.LogError($"Many instances of {nameof(GameRoomManager)} : destroying on {name}", gameObject); DestroyImmediate(this); }
    }

    /// <summary>
    /// Runs each time setRoom receives a non-null room, attaching every handler here to that room
    /// object.
    /// </summary>
    protected override void     registerForEvents() {
        room.OnError += (int code, string msg) => {
            Debug.Log($"GameRoom error : {code} | {msg}");
        };

        room.OnJoin += () => {
            Debug.Log($"joined GameRoom");
        };

        room.OnMessage <bool>("pauseGame", (bool pause) => {
            OnPauseGame?.Invoke(pause);
        });

        // The payload is read as a string and ignored; only the message name matters for this and
        // the next two commands.
        room.OnMessage <string>("stopGame", (string _) => {
            OnStopGame?.Invoke();
        });

        room.OnMessage <string>("randomizeGarbages", (string _) => {
            OnRandomizeGarbages?.Invoke();
        });

        room.OnMessage <string>("discardAllWastes", (string _) => {
            OnDiscardAllWastes?.Invoke();
        });

        room.OnMessage <bool>("changePlayerHeigth", (bool upward) => {
            OnChangePlayerHeigth?.Invoke(upward);
        });

        room.OnMessage <string>("changeLang", (string lang) => {
            OnChangeLang?.Invoke(lang);
        });

        // Change handlers are attached to the new player before OnPlayerAdd is raised.
        room.State.players.OnAdd += (key, player) => {
            player.OnChange += (changes) => {
                changes.ForEach(change => {
                    switch (change.Field) {
                        case "isConnected":
                            OnPlayerConnectionChange?.Invoke(player, (bool) change.Value);
                            break;
                        case "mode":
                            OnPlayerModeChange?.Invoke(player, (string) change.Value);
                            break;
                        case "difficulty":
                            // Schema numbers arrive as boxed floats, so unboxing straight to int
                            // would throw; the float cast comes first and then truncates, e.g.
                            // 2.7f gives 2.
                            OnPlayerDifficultyChange?.Invoke(player, (int) (float) change.Value);
                            break;
                        case "timer":
                            OnPlayerTimerChange?.Invoke(player, (string) change.Value);
                            break;
                        case "lives":
                            OnPlayerLivesChange?.Invoke(player, (int) (float) change.Value);
                            break;
                        case "score":
                            OnPlayerScoreChange?.Invoke(player, (int) (float) change.Value);
                            break;
                    }
                });
            };

            // Both segment fields raise the same event with the whole strike object; a color
            // change raises nothing, and OnPlayerStrikeChange is not invoked here.
            player.strike.OnChange += (changes) => {
                changes.ForEach(change => {
                    switch (change.Field) {
                        case "segmentsCount":
                            OnPlayerCheckpointChange?.Invoke(player, player.strike);
                            break;
                        case "segmentProgess":
                            OnPlayerCheckpointChange?.Invoke(player, player.strike);
                            break;
                    }
                });
            };

            OnPlayerAdd?.Invoke(player);
        };

        room.State.players.OnRemove += (key, player) => {
            OnPlayerRemove?.Invoke(player);
        };
    }

    public override void leaveRoom() {

        // The empty id goes through the lobby's room, since each RoomManager<T> has its own static
        // room.
        LobbyRoomManager.NetSend("gameRoomCreated", "");

        base.leaveRoom();
    }

    /// <summary>
    /// Returns false with player null when there is no room or no player's hardware imei matches;
    /// the first match wins.
    /// </summary>
    public bool isHardwareInGame(Hardware hardware, out Player player) {
        player = null;
        if (room == null) return false;

        foreach (Player p in room.State.players.Values) {
            if (p.hardware.imei.Equals(hardware.imei)) {
                player = p;
                return true;
            }
        }

        return false;
    }
}
