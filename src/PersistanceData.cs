/*
 * Keeps a local top-ten ranking as JSON in one file, and one statistics JSON file per scene and
 * per day. Ranking reads go through getRankings, which yields an empty list and false when the
 * file is empty or JsonUtility rejects it, so callers never see a parse error. rankingFilePath
 * creates an empty file on first use, and LoadStatistiquesFile seeds a new statistics file with
 * header fields and an empty games array.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PersistanceData
{
    public static string nomFichierRanking = "ranking.txt";
    public static string PREFIX_GAMESTAT = "gameStatistique_";

    [System.Serializable]
    public class PseudoScore : System.IComparable<PseudoScore>
    {
        public string pseudo;
        public int score;

        public PseudoScore(string pseudo, int score)
        {
            this.pseudo = pseudo;
            this.score = score;
        }

        public int CompareTo(PseudoScore other)
        {
            // The comparison is reversed so List.Sort puts higher scores first: scores 5 and 9
            // sort as 9, 5. Ties keep no set order, since List.Sort is unstable.
            return other.score.CompareTo(score);
        }

        public override string ToString()
        {
            // An empty pseudo marks the placeholder from getHighScore and prints as an empty
            // string.
            if (pseudo.Equals(""))
                return "";
            return string.Format("[{0}] {1}", pseudo, score);
        }
    }

    [System.Serializable]
    private class ScoreSaves
    {
        public System.Collections.Generic.List<PseudoScore> rankings;

        public ScoreSaves()
        {
            rankings = new System.Collections.Generic.List<PseudoScore>();
        }

        public void insertAndSort(PseudoScore ps)
        {
            rankings.Add(ps);
            rankings.Sort();
            // At most 11 entries reach this point, because each call adds one; with 11, diff is 1
            // and the lowest score, possibly the new one, is dropped.
            if (rankings.Count() > 10)
            {
                int diff = Mathf.Max(rankings.Count() - 10, 0);
                rankings.RemoveRange(10, diff);
            }
        }
    }

    public static PseudoScore getHighScore()
    {
        // With no saved scores, the placeholder ("", 0) is returned instead of null.
        if (getRankings(out var SCORE_SAVES) && SCORE_SAVES.rankings.Count() > 0)
            return SCORE_SAVES.rankings[0];

        return new PseudoScore("", 0);
    }

    public static string rankingFilePath()
    {
        string rankingFilePath = PathHelper.GetPath(nomFichierRanking);
        if (!File.Exists(rankingFilePath))
        {
            FileHelper.CreateFileOnPath(rankingFilePath, "");
        }

        return rankingFilePath;
    }

    private static bool getRankings(out ScoreSaves scoreSaves)
    {
        string rankingFileContents = File.ReadAllText(rankingFilePath());

        if (rankingFileContents.Count() > 0)
        {
            try
            {
                scoreSaves = JsonUtility.FromJson<ScoreSaves>(rankingFileContents);
                return true;
            }
            catch (System.ArgumentException e)
            {
                Debug.LogError("Le fichier de sauvegarde des scores est corrompu.");
            }
        }

        scoreSaves = new ScoreSaves();

        return false;
    }

    public static void saveNewRank(string pseudo, int score)
    {
        // The return value is ignored: an empty or corrupted file simply restarts the ranking from
        // this one score, and the old content is overwritten.
        getRankings(out var SCORE_SAVES);
        PseudoScore newRankedScore = new PseudoScore(pseudo, score);

        SCORE_SAVES.insertAndSort(newRankedScore);

        // FileMode.Create truncates the file, so the whole list is rewritten each time.
        Stream fichierDeSauvegarde = new FileStream(rankingFilePath(),
            FileMode.Create,
            FileAccess.Write);
        StreamWriter ecrivainSauvegarde = new StreamWriter(fichierDeSauvegarde);
        ecrivainSauvegarde.Write(JsonUtility.ToJson(SCORE_SAVES));
        ecrivainSauvegarde.Flush();
        ecrivainSauvegarde.Close();
        fichierDeSauvegarde.Close();
    }

    public static void resetRanking()
    {
        string fileName = rankingFilePath();
        if (File.Exists(fileName))
            File.Delete(fileName);
    }

    public static string getRankingsDisplay(bool withHighScore)
    {
        string rankings = "";
        if (getRankings(out var SCORE_SAVES))
        {
            System.Collections.Generic.List<PseudoScore> scoreSaves = SCORE_SAVES.rankings;
            // Passing false starts at index 1 and leaves out the top score; each entry ends with a
            // newline.
            for (int i = withHighScore ? 0 : 1; i < scoreSaves.Count(); i++)
                rankings = rankings + scoreSaves[i] + "\n";
        }

        return rankings;
    }

    public static string LoadStatistiquesFile()
    {
        // GetSceneAt(1) is the second loaded scene, so at least two scenes must be loaded or Unity
        // throws.
        string nomScene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(1).name;
        string extention=".json";
        // The name combines the prefix, the scene and the current day, as
        // gameStatistique_<scene>_<dd-MM-yyyy>.json, so each scene starts a new file each day.
        string fileName = PathHelper.GetPath(PREFIX_GAMESTAT+nomScene+"_"+System.DateTime.Now.ToString("dd-MM-yyyy") + extention);

        if (!File.Exists(fileName)) //Si le fichier n'existe pas
        {
            JSONObject gameStatistiqueDataJSON = new JSONObject(JSONObject.Type.OBJECT);

            gameStatistiqueDataJSON.AddField("appVersion", Application.version);
            gameStatistiqueDataJSON.AddField("date", System.DateTime.Now.ToString("dd-MM-yyyy"));
            gameStatistiqueDataJSON.AddField("IMEI", GameConfigFileSingleton.Instance.IMEIData);
            gameStatistiqueDataJSON.AddField("associate", GameConfigFileSingleton.Instance.AssociateData);
            
            gameStatistiqueDataJSON.AddField("nomScene", nomScene);
            gameStatistiqueDataJSON.AddField("type", AppManager.Instance.APPLICATION_PLATFORM.ToString().ToLower());
            gameStatistiqueDataJSON.AddField("games", new JSONObject(JSONObject.Type.ARRAY));
            FileHelper.CreateFileOnPath(fileName, gameStatistiqueDataJSON.ToString());
        }

        return fileName;
    }

    public static JSONObject ReadStatistiqueDataFromFile()
    {
        var gameStatistiquesData = new JSONObject();
        try
        {
            string filePath = LoadStatistiquesFile();
            string contenuFichierStat = File.ReadAllText(filePath);
            gameStatistiquesData = new JSONObject(contenuFichierStat);
        }
        catch (System.Exception e)
        {
            // Any failure is logged and an empty JSONObject is returned, so callers get no
            // exception.
            Debug.LogException(e);
        }

        return gameStatistiquesData;
    }
    
    public static void WriteStatistiqueDataToFile(string contenu)
    {
        // LoadStatistiquesFile may first create the seeded file; File.CreateText then truncates it
        // and writes contenu in its place.
        using (StreamWriter w = File.CreateText(LoadStatistiquesFile()))
            w.Write(contenu);
    }
}
