/// <summary>
/// The waste list fetched from the web service, kept on disk for offline starts.
/// </summary>
public class WastesFileSingleton : AutoCleanupSingleton<WastesFileSingleton>
{
    private JsonFile wastesFile = new JsonFile("wastes.json");

    public JSONObject WastesDataJson => wastesFile.jsonContent;

    public bool fileExist()
    {
        return wastesFile.fileExist;
    }

    public void crupFile(string wastesJson)
    {
        wastesFile.writeFile(wastesJson);
    }

    public void deleteFile()
    {
        wastesFile.removeJsonFile();
    }
}
