/*
 * On Start, connects to the lobby or creates a game room, as chosen in the Inspector; the result
 * is not kept here because the connect call passes it to the matching manager.
 */
using Colyseus;
using UnityEngine;

public class RoomConnecter : MonoBehaviour {

    [SerializeField] private    ColyseusRoomType    roomName;

    private enum ColyseusRoomType { Lobby, GameRoom }
    
    /// <summary>
    /// Both connect methods catch their own exceptions and return null on failure.
    /// </summary>
    private async void Start() {

        switch (roomName) {
            case ColyseusRoomType.Lobby:
                await CustomColyseusManager.Instance.connectToLobby();
                break;
            case ColyseusRoomType.GameRoom:
                await CustomColyseusManager.Instance.connectToGameRoom();
                break;
        }

    }
}
