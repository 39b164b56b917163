/*
 * Loads waste prefabs through Addressables and prepares them for play. checkReady first fills
 * wastesDataListInDB, either from the local file or from the server, which also saves its reply to
 * that file. It then starts either the asset download or the load. load waits until the data list
 * has entries, then loads one at a time each GameObject asset that the config includes. Each
 * prefab matched by name to waste data is prepared by checkAndUpdatePrefab and stored in
 * WastesPrefabs, with progress reported as it goes.
 */
using System.Collections;
using System.Collections.Generic;
using LucidSightTools;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;


/*
Les Waste appartienne au layer Waste : 8
*/
public class WasteManager : AddressableAbstract<WasteManager>
{
    protected override string ADDRESSABLE_LABEL => "Waste";
    public Dictionary<string, Waste> WastesPrefabs = new Dictionary<string, Waste>();

    [SerializeField] public Dictionary<string, WasteData> wastesDataListInDB = new Dictionary<string, WasteData>();
    public static event System.Action onWastesFileChecked;
    public void wastesFileChecked() { if (onWastesFileChecked != null) { onWastesFileChecked(); } }
    protected override bool isReady()
    {
        // The manager is ready only when the local list exists and no bytes remain to download.
        return WastesFileSingleton.Instance.fileExist() && sizeToDownload == 0;
    }
    public override void checkReady()
    {

        // With no local file the list is fetched from the server and loaded in the callback; load
        // waits for wastesDataListInDB to be filled.
        if (!WastesFileSingleton.Instance.fileExist())
        {
            getWasteDataList();
        }
        else
        {
            loadWastesDataList(WastesFileSingleton.Instance.WastesDataJson.ToString());
        }

        if (sizeToDownload > 0) { StartCoroutine(base.download()); }
        else { StartCoroutine(load()); }
    }
    public override IEnumerator load()
    {
        // The wait is for loadWastesDataList, which may only run in the HTTP callback after
        // checkReady has returned.
        yield return new WaitUntil(() => wastesDataListInDB.Count > 0);
        for (int i = 0; i < assetLocations.Count; i++)
        {

            if (assetLocations[i].ResourceType == typeof(GameObject))
            {

                string assetName = assetLocations[i].PrimaryKey;

                if (GameConfigFileSingleton.Instance.doesWasteBelongsInConfig(assetName))
                {
                    // Each asset finishes loading before the next one starts.
                    yield return loadOne(assetName);
                }
            }

        }
        // Progress is forced to 100 at the end, even when some assets were skipped.
        progressLoad(100);
        Debug.Log("Loading Waste Complete");
        loaded();
        yield return null;
    }

    IEnumerator loadOne(string assetName)
    {
        AsyncOperationHandle<GameObject> wasteOperation = Addressables.LoadAssetAsync<GameObject>(assetName);
        yield return wasteOperation;
        if (wasteOperation.Status == AsyncOperationStatus.Succeeded)
        {
            WasteData wasteData;
            // The prefab's GameObject name must equal a waste id, and prefabs without data are
            // skipped without a log.
            if (wastesDataListInDB.TryGetValue(wasteOperation.Result.name, out wasteData))
            {
                if (checkAndUpdatePrefab(wasteOperation.Result, wasteData))
                {
                    // TryAdd keeps the first prefab registered under a name.
                    WastesPrefabs.TryAdd(wasteOperation.Result.name, wasteOperation.Result.GetComponent<Waste>());
                    // This is integer percent of configured wastes. For example, 3 loaded out of
                    // 12 gives 300 / 12 = 25.
                    progressLoad((WastesPrefabs.Count * 100) / GameConfigFileSingleton.Instance.WastesData.Count);
                }
            }
        }
        else
        {
            Debug.LogError("Bug lors du chargement du déchet : " + assetName);
        }

    }

    //Ajoute les composant MeshCollider & convexe a tous les waste 
    private bool checkAndUpdatePrefab(GameObject prefab, WasteData wasteData)
    {
        prefab.layer = 8;
        //check the waste script is on the main gameObject

        Waste wasteScript = prefab.GetComponent<Waste>();
        // Adding Waste also adds a MeshCollider and a Rigidbody through its RequireComponent
        // attributes.
        if (wasteScript == null) { wasteScript = prefab.AddComponent<Waste>(); }

        wasteScript.WasteData = wasteData;

        wasteScript.maxVelocityOnThrow = 0.0f;

        if (prefab.GetComponent<AimAssist>() == null) { prefab.AddComponent<AimAssist>(); }

        //Check the waste meshRenderer is on a child object
        //Layer and Convex property will be applied to this object
        MeshRenderer meshRendChild = prefab.GetComponentInChildren<MeshRenderer>();
        if (meshRendChild != null)
        {
            MeshCollider meshColl;
            // When the renderer's object has no MeshCollider, the renderer is disabled, a collider
            // is added and its layer is set. An existing collider is only made convex.
            if (!meshRendChild.gameObject.TryGetComponent<MeshCollider>(out meshColl))
            {
                meshRendChild.enabled = false;
                meshColl = meshRendChild.gameObject.AddComponent<MeshCollider>();
                meshRendChild.gameObject.layer = 8;
            }
            meshColl.convex = true;
        }
        else
        {
            Debug.LogError("Ce n'est pas un waste conforme");
            // Prefabs with no MeshRenderer return false and are never registered.
            return false;
        }

        return true;
    }
    private void getWasteDataList()
    {
        Debug.Log("Start get data wastes");
        StartCoroutine(HttpHelper.GetData(NetworkFileSingleton.Instance.LinkGetWasteList,
            (listTxt) =>
            {
                // The server text is saved locally before it is parsed, so the next run can read
                // it from the file.
                WastesFileSingleton.Instance.crupFile(listTxt);
                Debug.Log("end data wastes");
                loadWastesDataList(listTxt);
            },
            (error) =>
            {
                // If the request fails and no file exists, nothing is loaded and the download
                // error is raised, as for the assets.
                Debug.LogError(error);
                if (WastesFileSingleton.Instance.fileExist())
                {
                    loadWastesDataList(WastesFileSingleton.Instance.WastesDataJson.ToString());
                }
                else
                {
                    errorDownload();
                }
            }));
    }
    private void loadWastesDataList(string wasteDataJson)
    {
        JSONObject jsOB = new JSONObject(wasteDataJson);
        // Both a bare array and an object that wraps it under "data" are accepted.
        if (jsOB.GetField("data") != null)
        {
            jsOB = jsOB.GetField("data");
        }
        for (int i = 0; i < jsOB.Count; i++)
        {

            // A null waste_id becomes the empty string key.
            string waste_id = jsOB[i].GetField("waste_id").IsNull ? "" : jsOB[i].GetField("waste_id").str;

            // The first entry for an id wins, and later duplicates or reloads are ignored.
            if (!wastesDataListInDB.ContainsKey(waste_id))
            {
                string _id = jsOB[i].GetField("_id").IsNull ? "" : jsOB[i].GetField("_id").str;
                string description = jsOB[i].GetField("description").IsNull ? "" : jsOB[i].GetField("description").str;

                JSONObject nameObject = jsOB[i].GetField("name");
                JSONObject name_i18n = jsOB[i].GetField("name_i18n");

                // The localized constructor is used only when name_i18n is present, and it
                // translates right away.
                if (name_i18n == null || name_i18n.IsNull)
                {
                    wastesDataListInDB.Add(waste_id, new WasteData(_id, waste_id, nameObject.str, description));
                }
                else
                {
                    wastesDataListInDB.Add(waste_id, new WasteData(_id, waste_id, name_i18n, description));
                }
            }
        }
        // The event fires after every parse, even when nothing new was added.
        wastesFileChecked();
    }

}
