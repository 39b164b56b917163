using System.IO;
using UnityEngine;

/// <summary>
/// The addresses the game talks to, read from StreamingAssets/network.json. The Link* values are
/// paths on Host; the others are whole addresses.
/// </summary>
public class NetworkFileSingleton : AutoCleanupSingleton<NetworkFileSingleton>
{
    private JSONObject network = FileHelper.GetJsonFromFilePath(Path.Combine(Application.streamingAssetsPath, "network.json"));

    public string Host => network.GetField("Host").str;
    public string LinkPostHardware => Host + network.GetField("LinkPostHardware").str;
    public string LinkPostHardwareError => Host + network.GetField("LinkPostHardwareError").str;
    public string LinkPostGameStatistic => Host + network.GetField("LinkPostGameStatistic").str;
    public string LinkGetLangs => Host + network.GetField("LinkGetLangs").str;
    public string LinkGetWasteList => Host + network.GetField("LinkGetWasteList").str;
    public string CheckConnexionAddress => network.GetField("CheckConnexionAddress").str;
    public string SocketIOAddress => network.GetField("SocketIOAddress").str;
    public string RoomServerAddress => network.GetField("RoomServerAddress").str;
}
