/*
 * Relays the lobby's hardware map to static events: devices added, devices removed, and changes to
 * a device's gameRoomID field. Changes to any other field, such as batteryLevel, raise nothing.
 * The handlers are attached in registerForEvents, which the base setRoom calls for each new room.
 */
using Colyseus;
using Colyseus.Schema;
using System;
using UnityEngine;

public class LobbyRoomManager : RoomManager<LobbyRoomState> {

    public static LobbyRoomManager Instance;

    public static Action<Hardware> OnHardwareAdd;
    public static Action<Hardware> OnHardwareRemove;
    public static Action<Hardware> OnHardwareChangesGameRoom;

    private void    Awake() {
        if (Instance == null)         Instance = this;
        else { Debug.LogError($"Many instances of {nameof(LobbyRoomManager)} : destroying on {name}", gameObject); DestroyImmediate(this); }
    }

    protected override void     registerForEvents() {
        room.OnError += (int code, string msg) => {
            Debug.Log($"LobbyRoom error : {code} | {msg}");
        };

        room.OnJoin += () => {
            Debug.Log($"joined LobbyRoom");
        };

        // The change handler is attached to the device before OnHardwareAdd is raised.
        room.State.hardwares.OnAdd += (key, hardware) => {
            
            hardware.OnChange += (changes) => {
                changes.ForEach(change => {
                    if (change.Field == "gameRoomID")
                        OnHardwareChangesGameRoom?.Invoke(hardware);
                });
            };

            OnHardwareAdd?.Invoke(hardware);
        };

        room.State.hardwares.OnRemove += (key, hardware) => {
            OnHardwareRemove?.Invoke(hardware);
        };
    }
}
