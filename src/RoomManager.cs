/*
 * Shared base for the lobby and game room managers. It holds the current room in a static field
 * per state type, keeps that room's id and session id, and tracks a connected flag whose event
 * fires only on a real change. setRoom installs a room, hooks the leave handler and calls the
 * subclass registerForEvents; a leave marks the manager disconnected and schedules a reconnect
 * through CustomColyseusManager. NetSend is static, so callers can send to a state type's current
 * room without an instance.
 */
using Colyseus;
using Colyseus.Schema;
using System;
using System.Threading.Tasks;
using UnityEngine;

public abstract class RoomManager<T> : MonoBehaviour where T : Schema {

    /// <summary>
    /// Static per closed generic type, so the lobby and game managers each keep a separate room.
    /// </summary>
    protected static ColyseusRoom<T>    room = null;

    protected string    _currentRoomId;
    protected string    _currentRoomSessionId;

    /// <summary>
    /// Also per closed generic type, so lobby and game room subscribers are kept apart.
    /// </summary>
    public static Action<bool> OnConnectionStateChange;

    public string SessionID => _currentRoomSessionId;

    private         bool _isConnected;
    /// <summary>
    /// The setter compares first, so assigning the same value twice raises the event only once.
    /// </summary>
    private         bool isConnected {
        get => _isConnected;
        set {
            if (value != _isConnected) {
                _isConnected = value;
                OnConnectionStateChange?.Invoke(_isConnected);
            }
        }
    }

    /// <summary>
    /// A null room keeps the last ids for a reconnect and sets the disconnected state.
    /// </summary>
    public void setRoom(ColyseusRoom<T> newRoom) {
        // Removed from a room that gets replaced here, and in OnDestroy.
        if (room != null) room.OnLeave -= OnLeaveRoom;
        room                    = newRoom;

        if (room != null) {
            _currentRoomId          = room.Id;
            _currentRoomSessionId   = room.SessionId;
            room.OnLeave += OnLeaveRoom;
            registerForEvents();
            isConnected = true;
        }
        else isConnected = false;
    }

    protected abstract void registerForEvents();

    /// <summary>
    /// Needs both a room and the connected flag; after a leave the room stays set but this returns
    /// false.
    /// </summary>
    public bool isInRoom() {
        return room != null && isConnected;
    }

    protected virtual void OnLeaveRoom(int code) {
        var closeCode = NativeWebSocket.WebSocketHelpers.ParseCloseCodeEnum(code);
        Debug.Log(string.Format("ROOM: ON LEAVE =- Reason: {0} ({1})", closeCode, code));
        isConnected = false;
        tryReconnecting(5000);
    }

    /// <summary>
    /// Waits, then assigns the result to room; the connect call has already run setRoom on success,
    /// and a null result leaves room null. Exceptions are swallowed.
    /// </summary>
    public async void tryReconnecting(int delayMiliSeconds) {
        await Task.Delay(delayMiliSeconds);
        try {
            room = await CustomColyseusManager.Instance.reconnect<T>(_currentRoomId, _currentRoomSessionId);
        }
        catch {
        }
    }

    public virtual void leaveRoom() {
        room.Leave(true);
    }

    private void OnDestroy() {
        isConnected = false;
        if (room != null) room.OnLeave -= OnLeaveRoom;
        room?.Leave(true);
    }

    /// <summary>
    /// Does nothing without a room; a null message sends the action with no payload.
    /// </summary>
    public static void NetSend(string action, object message = null) {
        if (room == null) return;

        if (message != null) room.Send(action, message);
        else room.Send(action);
    }
}
