/*
 * Indexes the config's waste ids by difficulty when Start runs. It builds WasteGameData from the
 * config entry that matches an id, and it attaches that data to a prefab already loaded by
 * WasteManager. getAllWastesKey lists every configured id no matter what its difficulty is.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LucidSightTools;

public class WasteGameManager : AutoCleanupSingleton<WasteGameManager>
{
    private List<(GameDifficulty.Difficulty, List<string>)> wastesListDifficulty = new List<(GameDifficulty.Difficulty, List<string>)>();
    public List<(GameDifficulty.Difficulty, List<string> wastesName)> WastesListDifficulty { get { return wastesListDifficulty; } set { wastesListDifficulty = value; } }
    public TooltipWaste TooltipPrefab;

    void Start()
    {
        initWasteListDifficulty();

    }

    //Range les id des dechet par Difficulty
    private void initWasteListDifficulty()
    {
        //Et une liste qui ajoute chaque idDechet dans la liste de chaque difficulty
        wastesListDifficulty.Add((GameDifficulty.Difficulty.Easy, new List<string>()));
        // The list follows the order Easy, Medium, Hard, and the loop below goes through it in
        // that order.
        wastesListDifficulty.Add((GameDifficulty.Difficulty.Medium, new List<string>()));
        wastesListDifficulty.Add((GameDifficulty.Difficulty.Hard, new List<string>()));

        for (int i = 0; i < GameConfigFileSingleton.Instance.WastesData.Count; i++)
        {
            JSONObject diff = GameConfigFileSingleton.Instance.WastesData[i].GetField("difficulties");
            // Each waste goes into the list of each difficulty its data names, as "easy", "medium" or "hard".
            foreach (var (difficulty, wastesName) in wastesListDifficulty)
            {
                // The lowercased enum name is used as the key, so Medium looks for a "medium"
                // field.
                if (diff.HasField(difficulty.ToString().ToLower()))
                {
                    wastesName.Add(GameConfigFileSingleton.Instance.WastesData[i].GetField("waste_id").str);
                }
            }
        }
    }


    private WasteGameData getWasteGameData(string keyWaste)
    {
        //Va checker dans la base de données le data correspondant à l'ID
        JSONObject wastesGameData = GameConfigFileSingleton.Instance.WastesData;
        // This is a linear scan that returns data for the first entry whose waste_id matches.
        for (int i = 0; i < wastesGameData.Count; i++)
        {
            if (wastesGameData[i].GetField("waste_id").str == keyWaste)
            {
                List<WasteCategory> categories = new List<WasteCategory>();
                JSONObject categoriesGameData = wastesGameData[i].GetField("waste_category");
                for (int j = 0; j < categoriesGameData.Count; j++)
                {
                    categories.Add(new WasteCategory(categoriesGameData[j].GetField("name").str, categoriesGameData[j].GetField("color").str));
                }
                return new WasteGameData(GameDifficulty.jsonToDifficulty(wastesGameData[i].GetField("difficulties")), categories);
            }
        }
        // Null means that no config entry has that id.
        return null;
    }

    public Waste loadWaste(string key)
    {
        Waste wastePrefab;
        if (WasteManager.Instance.WastesPrefabs.TryGetValue(key, out wastePrefab))
        {
            WasteGameData wasteGameData = getWasteGameData(key);
            // A waste with no category is rejected, because it would have no garbage to aim at.
            if (wasteGameData.WasteCategories.Count == 0)
            {
                Debug.LogError(key + " n'a pas de waste category");
                return null;
            }
            // The prefab stored in WastesPrefabs is changed itself, so instances made from it
            // afterward carry this data, since the field is serialized.
            wastePrefab.WasteGameData = wasteGameData;
            return wastePrefab;
        }
        // Null means that WasteManager has not loaded a prefab for that key.
        return null;
    }

    public List<string> getAllWastesKey()
    {
        List<string> keyWastes = new List<string>();

        for (int i = 0; i < GameConfigFileSingleton.Instance.WastesData.Count; i++)
        {
            // The ids are returned in config order, and duplicates are kept.
            keyWastes.Add(GameConfigFileSingleton.Instance.WastesData[i].GetField("waste_id").str);
        }
        
        return keyWastes;
    }

}
