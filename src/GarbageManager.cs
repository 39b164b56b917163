/*
 * Loads the garbage prefabs under the "Garbage" addressable label into a name-keyed dictionary. On
 * request it also downloads the affichette images listed in the game configuration into a local
 * folder. onDownloadedAffichette fires once no started download is still pending, or at once when
 * every file is already on disk.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using System.Collections;
using System.Collections.Generic;

//Manager for Addressable
public class GarbageManager: AddressableAbstract<GarbageManager>
{
    protected override string ADDRESSABLE_LABEL { get { return "Garbage"; } }

    private Dictionary<string, GameObject> garbageGo = new Dictionary<string, GameObject>();
    public Dictionary<string, GameObject> GarbageGo { get { return garbageGo; } }
    public static string FOLDER_AFFICHETTE = "AffichettesPNG";

    public static event Action onDownloadedAffichette;

    void affichetteDownloaded()
    {
        onDownloadedAffichette?.Invoke();
    }

    protected override void Start()
    {
        base.Start();
        AppManager.onNeedDownloadAffichette += downloadAffichettes;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AppManager.onNeedDownloadAffichette -= downloadAffichettes;
    }

    /// <summary>
    /// Only GameObject locations are loaded; each is tagged Garbage, and when two prefabs share a
    /// name the first one loaded is kept. progressLoad(100) is called for each GameObject location
    /// whether or not its load succeeded, and loaded() runs after the loop.
    /// </summary>
    public override IEnumerator load()
    {
        for (int i = 0; i < assetLocations.Count; i++)
        {
            if (assetLocations[i].ResourceType == typeof(GameObject))
            {
                AsyncOperationHandle<GameObject> garbageOperation = Addressables.LoadAssetAsync<GameObject>(assetLocations[i].PrimaryKey);
                yield return garbageOperation;
                if (garbageOperation.Status == AsyncOperationStatus.Succeeded)
                {
                    GameObject garbage = garbageOperation.Result;

                    garbage.tag = "Garbage";
                    
                    if (!garbageGo.ContainsKey(garbage.name))
                    {
                        garbageGo.Add(garbage.name, garbage);
                    }
                }
                progressLoad(100);
            }
        }
        loaded();

        yield return null;
    }

    public void downloadAffichettes()
    {
        string path = PathHelper.GetPath(FOLDER_AFFICHETTE);
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }

        JSONObject affichetteDownloadList = GameConfigFileSingleton.Instance.AffichetteDownloadData;
        // The event fires once every started download has ended, saved or failed.
        int downloading = 0;
        // Each download reports through this callback, with null on success or an error message on
        // failure, and the last one to finish fires the event. Example: three entries with one
        // file already present start two downloads, and the event fires on the second callback.
        Action<string> downloadEnded = (error) =>
        {
            if (error != null) Debug.LogError(error);
            if (--downloading == 0) affichetteDownloaded();
        };
        for (int i = 0; i < affichetteDownloadList.Count; i++)
        {
            string folder = FOLDER_AFFICHETTE  + "/";
            string urlPath = affichetteDownloadList[i].GetField("url").str;
         
            string fullPath = PathHelper.GetPath(folder) + "/" + urlPath;
            // Files already on disk are skipped and not counted.
            if (!System.IO.File.Exists(fullPath))
            {
                downloading++;
                StartCoroutine(HttpHelper.getTexture2DFromWeb(NetworkFileSingleton.Instance.Host + "/upload/", urlPath, folder, (texture)=> {
                    downloadEnded(null);
                }, downloadEnded));
            }
        }
        // Nothing was started, so no callback will come and the event is raised here instead.
        if (downloading == 0)
        {
            affichetteDownloaded();
        }
    }

    public string getUrlFromNameAffichette(string name_affichette)
    {
        // Returns the url of the last entry whose name matches, or an empty string when none does.
        string url = "";
        JSONObject resultList = GameConfigFileSingleton.Instance.AffichetteDownloadData;
        for (int i = 0; i < resultList.Count; i++)
        {
            if (resultList[i].GetField("name").str == name_affichette)
            {
                url = resultList[i].GetField("url").str;
            }
        }
        return url;
    }

    public void deleteAffichettes()
    {
        string path = PathHelper.GetPath(FOLDER_AFFICHETTE);
        if (System.IO.Directory.Exists(path))
        {
            PathHelper.deleteAllFiles(FOLDER_AFFICHETTE + "/");
        }
    }
}
