using System.IO;
using UnityEngine;

/// <summary>
/// Helper class for the path management
/// </summary>
public static class PathHelper
{
    /// <summary>
    /// Get full path from the given file or folder name
    /// </summary>
    /// <param name="nomFileOrFolder"></param>
    /// <returns></returns>
    public static string GetPath(string nomFileOrFolder)
    {
        return Path.Combine(Application.persistentDataPath, nomFileOrFolder);
    }

    /// <summary>
    /// Get full path to a bundle
    /// </summary>
    /// <param name="relativePath"></param>
    /// <returns></returns>
    public static string GetBundlePathForLoadFromFile(string relativePath)
    {
        // jar URL into the package's assets folder, where dataPath points at the APK on Android.
        string str = "jar:file://" + Application.dataPath + "!/assets";
        Debug.Log(str);
        return Path.Combine(str, relativePath);
    }

    /// <summary>
    /// Create a directory at the specified path if not already exist
    /// </summary>
    /// <param name="path_download"></param>
    public static void createDirectory        (string path_download)
    {
        // The name is taken relative to persistentDataPath.
        if (!Directory.Exists(GetPath(path_download)))
            Directory.CreateDirectory(GetPath(path_download));
    }

    public static void deleteAllFiles(string folder)
    {
        DirectoryInfo dir = new DirectoryInfo(GetPath(folder));
        // Deletes only top-level files; subfolders stay, and a missing folder throws
        // DirectoryNotFoundException.
        foreach (FileInfo fi in dir.GetFiles())
        {
            fi.Delete();
        }
    }

    public static string getFileNameFromUrl(string url)
    {
        // Split always returns at least one element, so the else branch is never reached.
        // "a/b/file.zip" gives "file.zip"; a trailing slash gives "".
        string[] lst = url.Split('/');
        string last = "";
        if (lst.Length > 0)
        {
            last = lst[lst.Length - 1];
        }
        else
        {
            last = url;
        }
        return last;
    }
}
