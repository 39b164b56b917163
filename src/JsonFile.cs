using System.IO;
using UnityEngine;


public class JsonFile
{
    public JSONObject jsonContent;
    public string jsonPathFile = "";
    public bool fileExist;

    /// <summary>
    /// Constructor generating an instance of json file from the given path relative to the persistent data path
    /// </summary>
    /// <param name="filePath"></param>
    public JsonFile(string filePath)
    {


        // The path is relative to persistentDataPath.
        jsonPathFile = PathHelper.GetPath(filePath);

        fileExist = File.Exists(jsonPathFile);
        // jsonContent stays null when the file is missing, so writeFile must run before
        // updateOnDisk.
        if (fileExist)
        {
            jsonContent = FileHelper.GetJsonFromFilePath(jsonPathFile);
        }
    }

    /// <summary>
    /// Update the file on disk
    /// </summary>
    public void updateOnDisk()
    {
        writeFile(jsonContent.ToString());
    }
    /// <summary>
    /// Override the file on disk
    /// </summary>
    public void writeFile(string newJsonContent)
    {
        FileHelper.CreateFileOnPath(jsonPathFile, newJsonContent);

        fileExist = File.Exists(jsonPathFile);
        // Reparsed from the written string so the in-memory content matches the file.
        jsonContent = new JSONObject(newJsonContent);
    }

    /// <summary>
    /// Remove the file from disk
    /// </summary>
    public void removeJsonFile()
    {
        // Does nothing unless the file existed at construction or at the last write.
        if (fileExist)
        {

            File.Delete(jsonPathFile);
            fileExist = false;
            jsonContent = null;
        }

    }
}
