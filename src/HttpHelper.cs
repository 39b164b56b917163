/*
 * Runs HTTP requests as Unity coroutines and reports the outcome through callbacks: response text,
 * a downloaded texture, or the path of a saved file. Each method yields until the request
 * completes, then sends connection and protocol errors to callbackError or, if none is given, to
 * basicErrorCallback, which logs them. The download methods first create the target folder through
 * PathHelper and save into it. Callers run them with StartCoroutine and get results only inside
 * the callbacks.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public static class HttpHelper
{
    public static IEnumerator PostData(string url, JSONObject bodyJsonString, Action<string> callbackData, Action<string> callbackError = null, int timeout=0)
    {
        var www = UnityWebRequest.Post(url, bodyJsonString);
        // A timeout of 0, the default here, lets UnityWebRequest wait with no time limit; other
        // values are in seconds.
        www.timeout = timeout;
        yield return www.SendWebRequest();
        // HTTP status errors count as failures just like network failures, so the body of a 404
        // answer never reaches callbackData.
        if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
        {
            if (callbackError != null)
                callbackError(www.error);
            else
                basicErrorCallback(www.error);
        }
        else
        {
            callbackData(www.downloadHandler.text);
        }

        www.Dispose();
    }

    public static IEnumerator GetData(string url, Action<string> callbackData, Action<string> callbackError = null)
    {
        var www = UnityWebRequest.Get(url);
        
        yield return www.SendWebRequest();

        if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
        {
            if (callbackError != null)
                callbackError(www.error);
            else
                basicErrorCallback(www.error);
        }
        else
        {
            callbackData(www.downloadHandler.text);
        }

        www.Dispose();
    }

    public static IEnumerator getTexture2DFromWeb(string url, string fileName, string pathDownload, Action<Texture2D> callbackData, Action<string> callbackError = null)
    {
        PathHelper.createDirectory(pathDownload);

        _ = GameConfigFileSingleton.Instance.AffichetteDownloadData;

        // The requested address is url, a slash, then fileName, and the same fileName names the
        // saved copy.
        url = url+"/"+fileName;

        UnityWebRequest www = UnityWebRequestTexture.GetTexture(url);

        yield return www.SendWebRequest();

        if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
        {
            if (callbackError != null)
                callbackError(www.error);
            else
                basicErrorCallback(www.error);
        }
        else
        {
            Texture2D myTexture = ((DownloadHandlerTexture)www.downloadHandler).texture;
            // The decoded texture is re-encoded as PNG before saving, so the stored bytes are PNG
            // whatever extension fileName has.
            byte[] bytes = myTexture.EncodeToPNG();
            File.WriteAllBytes(PathHelper.GetPath(pathDownload)+"/"+fileName, bytes);
            callbackData(myTexture);
        }

        www.Dispose();
    }
    
    public static IEnumerator getFileFromWeb(string url, string fileName, string pathDownload, Action<string> callbackData=null, Action<string> callbackError = null)
    {
        PathHelper.createDirectory(pathDownload);

        _ = GameConfigFileSingleton.Instance.AffichetteDownloadData;

        url = $"{url}/{fileName}";
        var www = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET);
        
        var path = $"{PathHelper.GetPath(pathDownload)}/{fileName}";

        // The body is streamed to a side file that replaces path only on success, so an error
        // answer leaves a file saved before as it was. callbackData receives that path rather
        // than the content.
        www.downloadHandler = new DownloadHandlerFile(path + ".part");

        yield return www.SendWebRequest();

        if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
        {
            // File.Delete does nothing if the side file was never written.
            File.Delete(path + ".part");
            if (callbackError != null)
                callbackError(www.error);
            else
                basicErrorCallback(www.error);
        }
        else
        {
            // The overwrite flag replaces a file already at path instead of throwing.
            File.Move(path + ".part", path, true);
            callbackData?.Invoke(path);
        }

        www.Dispose();
    }

    static void basicErrorCallback(string error)
    {
        Debug.LogError(error);
    }
    
}
