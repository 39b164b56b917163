using System.Collections.Generic;

/// <summary>
/// Class containing all the difficulties
/// </summary>
public class GameDifficulty
{
    public enum Difficulty
    {
        Easy,
        Medium,
        Hard,
        NONE
    };

    /// <summary>
    /// Generate a list of all difficulties
    /// </summary>
    /// <returns></returns>
    public static List<Difficulty> jsonToListDifficulty()
    {
        // Result order is always Easy, Medium, Hard, whatever the key order in the data; NONE is
        // never added.
        JSONObject rawDifficulties = GameConfigFileSingleton.Instance.DifficultiesData;

        List<Difficulty> difficulties = new List<Difficulty>();

        // Keys must match these lowercase names exactly.
        if (rawDifficulties.HasField("easy"))
        {
            difficulties.Add(Difficulty.Easy);
        }
        if (rawDifficulties.HasField("medium"))
        {
            difficulties.Add(Difficulty.Medium);
        }
        if (rawDifficulties.HasField("hard"))
        {
            difficulties.Add(Difficulty.Hard);
        }

        return difficulties;

    }


    /// <summary>
    /// Method needed to allow the unlock of every difficulty in unmonetized Beta
    /// </summary>
    /// <param name="rawDifficulty"></param>
    /// <returns></returns>
    public static Difficulty[] jsonToDifficulty(JSONObject rawDifficulty)
    {

        // The argument is ignored; all three difficulties are always returned.
        List<Difficulty> difficulties = new List<Difficulty>();

        difficulties.Add(Difficulty.Easy);
        difficulties.Add(Difficulty.Medium);
        difficulties.Add(Difficulty.Hard);

        return difficulties.ToArray();

    }
}
