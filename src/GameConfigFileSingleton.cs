using System;

/// <summary>
/// The web service's last answer to the device post, kept on disk: the device's IMEI, name and
/// pairing code (unique_id), its associate and its game_config (difficulties, wastes, garbages,
/// affichettes). associate and game_config are null until the device is paired and configured.
/// </summary>
public class GameConfigFileSingleton : AutoCleanupSingleton<GameConfigFileSingleton>
{
    public static event Action onGameConfigChanged;

    private JsonFile gameConfigFile = new JsonFile("gameConfig.json");

    public JSONObject AssociateData => getData(gameConfigFile.jsonContent, "associate");
    public JSONObject GameConfigData => getData(gameConfigFile.jsonContent, "game_config");
    public JSONObject DifficultiesData => GameConfigData?.GetField("difficulties");
    public JSONObject WastesData => GameConfigData?.GetField("wastes");
    public JSONObject GarbagesData => GameConfigData?.GetField("garbages");
    public JSONObject AffichetteDownloadData => GameConfigData?.GetField("affichettes");
    public string IMEIData => getData(gameConfigFile.jsonContent, "IMEI")?.str;
    public string UniqueIdData => getData(gameConfigFile.jsonContent, "unique_id")?.str;
    public string HardwareName => getData(gameConfigFile.jsonContent, "name")?.str;

    // A missing field and a JSON null both give null.
    private static JSONObject getData(JSONObject json, string field)
    {
        JSONObject data = json?.GetField(field);
        return data == null || data.IsNull ? null : data;
    }

    public bool fileExist()
    {
        return gameConfigFile.fileExist;
    }

    public bool fileIsReady()
    {
        return fileExist() && AssociateData != null && GameConfigData != null;
    }

    public void crupFile(string gameConfigJson)
    {
        gameConfigFile.writeFile(gameConfigJson);
        onGameConfigChanged?.Invoke();
    }

    public void deleteFile()
    {
        gameConfigFile.removeJsonFile();
    }

    public bool doesWasteBelongsInConfig(string wasteId)
    {
        JSONObject wastes = WastesData;
        for (int i = 0; i < wastes.Count; i++)
        {
            if (wastes[i].GetField("waste_id").str == wasteId)
                return true;
        }
        return false;
    }
}
