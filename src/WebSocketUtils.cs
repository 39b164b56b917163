/*
 * Gives subclasses, which must define Start, a shared socket field through which sendAction emits
 * named events with or without JSON data.
 */
using UnityEngine;

using SocketIO;
using UnityEngine.Assertions;
using UnityEngine.Networking;
using WebSocketSharp;

public abstract class WebSocketUtils : AutoCleanupSingleton<WebSocketUtils>
{
    public SocketIOComponent socket;

    public abstract void Start();

    public void sendAction(string action, JSONObject data)
    {
        socket.Emit(action, data);
    }

    public void sendAction(string action)
    {
        socket.Emit(action);
    }
}
