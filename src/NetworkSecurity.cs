/*
 * Builds a JSON object that identifies this device by Unity's unique device identifier and its
 * platform name in lower case.
 */
using UnityEngine;

public static class NetworkSecurity
{
    public static JSONObject getSecurityIMEI()
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("IMEI", SystemInfo.deviceUniqueIdentifier);
        json.AddField("type", AppManager.Instance.APPLICATION_PLATFORM.ToString().ToLower());
        return json;
    }
}
