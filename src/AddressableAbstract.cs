/*
 * Drives a per-type Addressables pipeline for a MonoBehaviour singleton. When AppManager raises
 * onNeedDownloadAffichette, it looks up the resource locations under the subclass's label, asks
 * how many bytes are still to download, then either downloads the dependencies or goes straight to
 * the subclass's load coroutine. Each step starts the next one through coroutines and the static
 * events declared here, so the chain runs locations, size, ready check, download, then load.
 * Static fields and events belong to each closed generic type, so every T has its own instance and
 * its own listeners. A failure at any step raises the matching error event and ends the chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

/// <summary>
/// Boilerplate for any Addressable class (Godlike, Modes, IconsRemover, etc)
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class AddressableAbstract<T> : MonoBehaviour where T : MonoBehaviour
{

    private static T _instance;

    public static T Instance
    {

        get
        {

            // Unity's overloaded == also treats a destroyed component as null, so a destroyed
            // instance is looked up again here.
            if (_instance == null)
            {
                // A component of type T already in a loaded scene is reused before a new one is
                // created.
                _instance = FindObjectOfType<T>();


                if (_instance == null)
                {
                    // When the scene has none, a new GameObject named after the type's full name
                    // is created to host the component.
                    _instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
                }
            }

            return _instance;

        }

    }

    /// <summary>
    /// Set to an empty list at the start of each lookup and replaced by the result on success, so
    /// after a failed lookup it is empty.
    /// </summary>
    public IList<IResourceLocation> assetLocations;
    /// <summary>
    /// Bytes still missing on the device, as last reported by checkSize; isReady reads zero as
    /// everything being cached.
    /// </summary>
    protected long sizeToDownload;

    //Addressable label
    protected abstract string ADDRESSABLE_LABEL { get; }
    public abstract IEnumerator load();

    /// <summary>
    /// These events are shared by all instances of the same T, and the protected methods below
    /// raise them only when at least one handler is attached.
    /// </summary>
    public static event Action<long> onSizeChecked;
    public static event Action<int> onProgressDownload;
    public static event Action<int> onProgressLoad;
    public static event Action onDownloaded;
    public static event Action onLoaded;

    public static event Action onErrorLocation;
    public static event Action onErrorSize;
    public static event Action onErrorDownload;


    /// <summary>
    /// Callback Size Downloded
    /// </summary>
    /// <param name="size"></param>
    protected void sizeChecked(long size)
    {
        if (onSizeChecked != null)
        {
            onSizeChecked(size);
        }

    }

    /// <summary>
    /// Callback Progress Download
    /// </summary>
    /// <param name="percent"></param>
    protected void progressDownload(int percent)
    {
        if (onProgressDownload != null)
        {
            onProgressDownload(percent);
        }

    }

    /// <summary>
    /// Callback Progress Load
    /// </summary>
    /// <param name="percent"></param>
    protected void progressLoad(int percent)
    {
        if (onProgressLoad != null)
        {
            onProgressLoad(percent);
        }

    }
    /// <summary>
    /// Callback Location error
    /// </summary>
    protected void errorLocation()
    {
        if (onErrorLocation != null)
        {
            onErrorLocation();
        }
    }


    /// <summary>
    /// Callback Size error
    /// </summary>
    protected void errorSize()
    {
        if (onErrorSize != null)
        {
            onErrorSize();
        }

    }

    /// <summary>
    /// Callback Download error
    /// </summary>
    protected void errorDownload()
    {
        if (onErrorDownload != null)
        {
            onErrorDownload();
        }

    }

    /// <summary>
    /// Callback Download Done
    /// </summary>
    protected void downloaded()
    {
        if (onDownloaded != null)
        {
            onDownloaded();
        }
    }

    /// <summary>
    /// Callback Load Done
    /// </summary>
    protected void loaded()
    {
        if (onLoaded != null)
        {
            onLoaded();
        }
    }


    protected virtual void Awake()
    {
        // A second object is destroyed once another instance has already been resolved.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }

        // The whole chain starts each time AppManager raises this event; the handler is removed
        // again in OnDestroy.
        AppManager.onNeedDownloadAffichette += startLoadResourceLocation;
    }

    protected virtual void Start()
    {
        // The ready check and the load are reached only through these handlers, so they must be
        // attached before checkSize finishes; they are removed in OnDestroy.
        onSizeChecked += onSizeCheckedReceived;
        onDownloaded += onDownloadedReceived;
    }

    protected virtual void OnDestroy()
    {
        onSizeChecked -= onSizeCheckedReceived;
        onDownloaded -= onDownloadedReceived;

        AppManager.onNeedDownloadAffichette -= startLoadResourceLocation;
    }

    private void startLoadResourceLocation()
    {
        StartCoroutine(loadResourceLocation());
    }

    private void onSizeCheckedReceived(long size)
    {
        checkReady();
    }

    private void onDownloadedReceived()
    {
        // The download has finished, so load starts once the onDownloaded listeners are notified.
        StartCoroutine(load());
    }


    /// <summary>
    /// Is addressable ready?
    /// </summary>
    /// <returns></returns>
    protected virtual bool isReady()
    {
        // Virtual so subclasses can add their own conditions; here only a zero download size
        // counts as ready.
        return sizeToDownload == 0;
    }


    public virtual void checkReady()
    {
        if (!isReady())
        {
            // Example: a size of 2048 bytes goes through download, which raises onDownloaded and
            // so reaches load; a size of 0 goes straight to load.
            StartCoroutine(download());
        }
        else
        {
            StartCoroutine(load());
        }
    }

    /// <summary>
    /// Load the location of the addressable file
    /// </summary>
    /// <returns></returns>
    protected IEnumerator loadResourceLocation()
    {
        assetLocations = new List<IResourceLocation>();

        AsyncOperationHandle<IList<IResourceLocation>> assetLocationsOperation = Addressables.LoadResourceLocationsAsync(ADDRESSABLE_LABEL);

        yield return assetLocationsOperation;

        // On failure assetLocations stays the empty list, errorLocation is raised and checkSize is
        // not started.
        if (assetLocationsOperation.Status == AsyncOperationStatus.Succeeded)
        {

            assetLocations = assetLocationsOperation.Result;
            StartCoroutine(checkSize());

        }
        else
        {
            errorLocation();
        }
    }

    /// <summary>
    /// Check if there is amy file to download
    /// </summary>
    /// <returns></returns>
    protected IEnumerator checkSize()
    {
        AsyncOperationHandle<long> sizeOperation = Addressables.GetDownloadSizeAsync(assetLocations);

        yield return sizeOperation;

        if (sizeOperation.Status == AsyncOperationStatus.Succeeded)
        {
            sizeToDownload = sizeOperation.Result;
            // Raising this event runs checkReady through onSizeCheckedReceived.
            sizeChecked(sizeOperation.Result);
        }
        else
        {
            errorSize();
        }
    }

    /// <summary>
    /// Download the necessary file on devices
    /// </summary>
    /// <returns></returns>
    public IEnumerator download()
    {
        int i = 0;
        bool downloadFail = false;

        foreach (IResourceLocation location in assetLocations)
        {
            AsyncOperationHandle downloadDependencies = Addressables.DownloadDependenciesAsync(location.PrimaryKey);

            yield return downloadDependencies;
            if (downloadDependencies.Status == AsyncOperationStatus.Succeeded)
            {
                // Progress is reported before i is incremented, so four locations send 0, 25, 50
                // and 75, and the final 100 comes after the loop.
                progressDownload(i * 100 / assetLocations.Count);
                // Each handle is released once its status has been read, on success and on failure
                // alike.
                Addressables.Release(downloadDependencies);
            }
            else
            {
                downloadFail = true;
                errorDownload();
                Addressables.Release(downloadDependencies);
                // The first failing location stops the loop; downloadFail then keeps onDownloaded
                // from firing, so load is not reached.
                break;
            }
            i++;
        }

        if (!downloadFail)
        {
            progressDownload(100);
            downloaded(); // Callback Ready
        }
    }

}
