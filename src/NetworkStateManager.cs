/*
 * Polls a connectivity address every five seconds, starting immediately. It raises
 * onConnectOrReconnect or onDisconnect only when the result differs from the stored networkState.
 * The first check compares against the state set in the Inspector, so no event fires at startup if
 * that already matches.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkStateManager : AutoCleanupSingleton<NetworkStateManager>
{
    private static float FREQUENCE_REFRESH_CONNECTION = 5;

    [SerializeField] private NetworkState networkState;

    public NetworkState GetNetworkState()
    {
        return this.networkState;
    }

    [HideInInspector]
    public static event Action onConnectOrReconnect;
    [HideInInspector]
    public static event Action onDisconnect;

    private void connected()
    {
        if (onConnectOrReconnect != null)
            onConnectOrReconnect();
    }

    private void disconnected()
    {
        if (onDisconnect != null)
            onDisconnect();
    }

    void Start()
    {
        // checkConnection is invoked by its name as a string; renaming the method stops the
        // polling without a compile error.
        InvokeRepeating("checkConnection", 0, FREQUENCE_REFRESH_CONNECTION);
    }

    void checkConnection()
    {
        StartCoroutine(checkInternetConnexion((isConnected) =>
        {
            if (isConnected)
            {
                if (networkState != NetworkState.CONNECTED)
                {
                    networkState = NetworkState.CONNECTED;
                    connected();
                }
            }
            else
            {
                if (networkState != NetworkState.UNCONNECTED)
                {
                    networkState = NetworkState.UNCONNECTED;
                    disconnected();
                }
            }
        }));
    }

    IEnumerator checkInternetConnexion(Action<bool> action)
    {
        UnityWebRequest www = UnityWebRequest.Get(NetworkFileSingleton.Instance.CheckConnexionAddress);
        yield return www.SendWebRequest();

        // Any request error, including an HTTP error status, counts as offline; any other
        // completed response counts as online.
        if (www.error != null)
        {
            action(false);
        }
        else
        {
            action(true);
        }
        // The callback has already run by this point, so the request is disposed only after the
        // state update.
        www.Dispose();
    }
}
