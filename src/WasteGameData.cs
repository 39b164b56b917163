/*
 * Holds a waste's categories and difficulties. WasteGameManager builds it from config entries, and
 * Waste uses the categories to find the garbages it targets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class WasteGameData
{
    [SerializeField] private List<WasteCategory> wasteCategories;
    public List<WasteCategory> WasteCategories { get { return wasteCategories; } set { wasteCategories = value; } }
    [SerializeField] private GameDifficulty.Difficulty[] difficulty;
    public GameDifficulty.Difficulty[] Difficulty { get { return difficulty; } set { difficulty = value; } }
    public WasteGameData(GameDifficulty.Difficulty[] difficulty, List<WasteCategory> wasteCategories)
    {
        this.difficulty = difficulty;
        this.wasteCategories = wasteCategories;
    }
    public string toString()
    {
        // With categories A and B, this produces " Catégories : A B ".
        string result = "";
        for (int i = 0; i < this.WasteCategories.Count; i++)
        {
            result += this.WasteCategories[i].name + " ";
        }
        return " Catégories : " + result;
    }
}
