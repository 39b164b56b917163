/*
 * Holds one bin's configuration: its category, an optional poster file path, and one slot index
 * per difficulty in emplacement, where -1 marks the bin as absent at that difficulty. The
 * difficulty enum value cast to int is used as the index into that array.
 */
using UnityEngine;

public class GarbageData
{
    string id = "";
    int[] emplacement;
    WasteCategory category;
    string affichetteFilePosition;
    GameDifficulty.Difficulty[] difficulty;

    public string Id { get => id; }
    public WasteCategory Category { get => category; }
    public string AffichetteFilePosition { get => affichetteFilePosition; }

    public GarbageData(GameDifficulty.Difficulty[] difficulty,string id,int[] emplacement, WasteCategory category,string affichetteFilePosition)
    {
        this.difficulty = difficulty;
        this.id = id;
        this.emplacement = emplacement;
        this.category = category;
        this.affichetteFilePosition = affichetteFilePosition;
    }

    /// <summary>
    /// For example, with emplacement {2, -1, 4}, easy gives true and medium gives false. An index
    /// outside the array, or a null array, lands in the catch and counts as present.
    /// </summary>
    public bool isInDifficulty(GameDifficulty.Difficulty difficultyCompare)
    {
        try
        {
            return emplacement[(int)difficultyCompare] != -1;
        }
        catch
        {
            return true;
        }
    }

    //positioning
    public int getEmplacementFromDifficulty(GameDifficulty.Difficulty difficultyPlace)
    {
        return emplacement[(int)difficultyPlace];
    }

    public override string ToString()
    {
        // Reads three entries, in the order easy, medium and hard.
        return "pos ez : "+ emplacement[0] + " | pos med : " + emplacement[1] + " | pos hard : " + emplacement[2];
    }
}
