/*
 * Turns each Error or Exception log into a JSON entry of type, message, stack trace and local
 * time, and appends it to an array on disk; getJsonError wraps that array with the device
 * identifier.
 */
using System;
using UnityEngine;

/// <summary>
/// Keeps the errors and exceptions logged by the game in a file until LogsManager uploads them.
/// </summary>
public class LogFileSingleton : AutoCleanupSingleton<LogFileSingleton>
{
    private JsonFile logsFile = new JsonFile("logs.json");

    /// <summary>
    /// With no file yet, a new empty array stands in, so the first log starts the list.
    /// </summary>
    public JSONObject LogsData => logsFile.fileExist ? logsFile.jsonContent : new JSONObject(JSONObject.Type.ARRAY);

    public void saveLogMessage(string condition, string stackTrace, LogType type)
    {
        if (type != LogType.Error && type != LogType.Exception)
            return;

        JSONObject log = new JSONObject(JSONObject.Type.OBJECT);
        log.AddField("type", type.ToString());
        log.AddField("message", condition);
        log.AddField("stackTrace", stackTrace);
        log.AddField("date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

        // Read, append and rewrite share one lock, so two logs at once cannot both read the old
        // array and drop an entry.
        lock (logsFile)
        {
            JSONObject logs = LogsData;
            logs.Add(log);
            logsFile.writeFile(logs.ToString());
        }
    }

    public JSONObject getJsonError()
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("IMEI", SystemInfo.deviceUniqueIdentifier);
        json.AddField("logs", LogsData);
        return json;
    }

    public void deleteFile()
    {
        logsFile.removeJsonFile();
    }
}
