/*
 * Async wrappers over Addressables for code that awaits Tasks rather than running coroutines: one
 * collects the locations under a label, the other loads every asset whose key contains a given
 * path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.ResourceProviders;

public static class AddressableHelper
{
    public static async Task GetAllByLabel(string label, IList<IResourceLocation> loadedLocations)
    {
        AsyncOperationHandle<IList<IResourceLocation>> handle = Addressables.LoadResourceLocationsAsync(label);

        // Locations are appended to the caller's list, which is not cleared first; the handle is
        // released after they are copied.
        foreach (var location in await handle.Task)
            loadedLocations.Add(location);
        Addressables.Release(handle);
    }


    
    public static async Task<List<T>> GetAllAssetsInFolderAsync<T>(string folderPath, Action<List<T>> onComplete)
    {
        IList<IResourceLocation> locations = new List<IResourceLocation>();
        foreach (IResourceLocator locator in Addressables.ResourceLocators)
        {
            // Every registered locator is cast to ResourceLocationMap, so a locator of another
            // type throws InvalidCastException here.
            foreach (KeyValuePair<object, IList<IResourceLocation>> keyValuePair in ((ResourceLocationMap)locator).Locations)
            {
                // The match is a substring test on the key's text, so a folderPath of "UI/Icons"
                // also matches "UI/IconsOld/a.png"; only the first location of each matching key
                // is taken.
                if (keyValuePair.Key.ToString().Contains(folderPath))
                {
                    Debug.Log($"{keyValuePair.Key} contains filepath {folderPath}");
                    locations.Add(keyValuePair.Value[0]);

                }
            }
        }

        var handle = Addressables.LoadAssetsAsync<T>(locations, null);
        await handle.Task;

        // On failure null is returned and onComplete is not called.
        if (handle.Status != AsyncOperationStatus.Succeeded)
            return null;
        onComplete?.Invoke((List<T>)handle.Result);
        return (List<T>)handle.Result;
    }
}
