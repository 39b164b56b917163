using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Helper class for the file managment
/// </summary>
public static class FileHelper
{
    /// <summary>
    /// Get the extension of the given file
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public static string getExtensionFromNameFile(string fileName)
    {
        return Path.GetExtension(fileName);
    }

    /// <summary>
    /// Get the JSONObject of the given file
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static JSONObject GetJsonFromFilePath(string path)
    {
        // On a read or parse error the exception is logged and this empty object is returned,
        // never null.
        JSONObject json = new JSONObject();
        try
        {
            json = new JSONObject(File.ReadAllText(path));
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }

        return json;
    }

    /// <summary>
    /// Create a new Texture2D from the given path
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static Texture2D LoadTexture2D(string filePath)
    {
        // A missing file yields this blank 2x2 texture instead of null.
        Texture2D tex = new Texture2D(2, 2);

        if (File.Exists(filePath))
        {
            byte[] fileData = File.ReadAllBytes(filePath);
            // The blank texture is released before a new one takes its place.
            Object.Destroy(tex);
            tex = new Texture2D(2, 2);
            tex.LoadImage(fileData);
            // Every loaded image is passed on with a target of 512x512, whatever its source size.
            TextureScale.Bilinear(tex, 512, 512);
        }
        else
        {
            Debug.Log(filePath.Replace("\\", "/") + " n'existe pas");
        }

        return tex;
    }

    public static void SaveTexture(Texture2D texture)
    {
        byte[] bytes = texture.EncodeToPNG();

        string dirPath = Application.dataPath + "/RenderOutput";

        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }
        // Random.Range with ints excludes the upper bound; drawing a number already used
        // overwrites that earlier file.
        System.IO.File.WriteAllBytes(dirPath + "/R_" + Random.Range(0, 100000) + ".png", bytes);
        // Integer division: 1500 bytes is logged as 1Kb.
        Debug.Log(bytes.Length / 1024 + "Kb was saved as: " + dirPath);
    }

    /// <summary>
    /// Create a new sprites from the given path
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static Sprite LoadSprite(string filePath)
    {
        Texture2D tex = LoadTexture2D(filePath);

        // The sprite covers the whole texture, pivots at its centre and uses 100 pixels per unit.
        Sprite sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100.0f);
        return sprite;
    }

    /// <summary>
    /// Create a new Texture2D asynchronus from the given path, with a callback for success and error
    /// </summary>
    /// <param name="filePath"></param>
    public static IEnumerator LoadTexture2DAsync(string filePath, System.Action<Texture2D> onSuccess, System.Action<string> onError = null)
    {
        UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(filePath);

        yield return uwr.SendWebRequest();

        if (uwr.result != UnityWebRequest.Result.Success)
        {
            string message = uwr.error + " -> " + filePath;
            // Without an onError handler the message is logged as an error instead.
            if (onError != null)
            {
                onError?.Invoke(message);
            }
            else
            {
                basicErrorCallback(message);
            }
        }
        else
        {
            onSuccess?.Invoke(DownloadHandlerTexture.GetContent(uwr));
        }
        // Disposed in both branches, after the texture has been taken out.
        uwr.Dispose();
    }

    private static void basicErrorCallback(string error)
    {
        Debug.LogError(error);
    }



    /// <summary>
    /// Create a new file and write the content inside
    /// </summary>
    /// <param name="path"></param>
    /// <param name="txt"></param>
    public static void CreateFileOnPath(string path, string txt)
    {
        // append is false, so an existing file is overwritten.
        using (StreamWriter writer = new StreamWriter(path, false))
        {
            writer.Write(txt);
        }
    }

    public static void UpdateFileOnPath(string path, string txt)
    {
        // FileMode.Create truncates an existing file; WriteLine adds a trailing newline, unlike
        // CreateFileOnPath.
        System.IO.Stream ms = new FileStream(path, FileMode.Create, FileAccess.Write);
        StreamWriter sw = new StreamWriter(ms);
        sw.WriteLine(txt);
        sw.Flush();
        sw.Close();
        ms.Close();
    }


    public static void unzipFile(string fileName, bool delete = false)
    {
        // fileName is relative to streamingAssetsPath, and the archive is extracted into that same
        // folder.
        string zipPath = Path.Combine(Application.streamingAssetsPath, fileName);
        string extractPath = Application.streamingAssetsPath;
        ZipUtil.Unzip(zipPath, extractPath);

        // Deletion only happens after Unzip has returned.
        if (delete)
        {
            deleteFile(fileName);
        }
    }
    public static void deleteFile(string fileName)
    {
        string zipPath = Path.Combine(Application.streamingAssetsPath, fileName);
        File.Delete(zipPath);
    }
}
