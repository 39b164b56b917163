/*
 * Shows the persisted high score and rankings on start and can clear them.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class ScoreUIManager : MonoBehaviour
{
    public TMP_Text scoreMax;
    public TMP_Text rankingScore;

    // Start is called before the first frame update
    void Start()
    {
        scoreMax.text = PersistanceData.getHighScore().ToString();
        rankingScore.text = PersistanceData.getRankingsDisplay(false);
    }

    public void resetRanking()
    {
        // The labels are cleared directly because they are only filled in Start.
        PersistanceData.resetRanking();
        scoreMax.text = "";
        rankingScore.text = "";
    }
}
