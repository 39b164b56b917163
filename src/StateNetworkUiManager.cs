/*
 * Each frame shows the wifi-on icon when NetworkStateManager reports CONNECTED, and the wifi-off
 * icon in every other state.
 */
using UnityEngine;

public class StateNetworkUiManager : MonoBehaviour
{
    public GameObject wifiOn;
    public GameObject wifiOff;
    
    void LateUpdate()
    {
        if (NetworkStateManager.Instance.GetNetworkState() == NetworkState.CONNECTED) {
            wifiOn.SetActive(true);
            wifiOff.SetActive(false);
        } else {
            wifiOn.SetActive(false);
            wifiOff.SetActive(true);
        }
    }
}
