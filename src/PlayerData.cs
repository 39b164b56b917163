using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Objet qui contient les données de partie du joueur, son score, ses points de vie, ses données de frappe etc...
/// </summary>
[System.Serializable]
public class PlayerData
{
    [SerializeField] private StrikeData strikeData;
    [SerializeField] private int score;
    [SerializeField] private int life;
    // Suivi des actions du joueur
    [SerializeField] private List<ActionPlayer> actionList;

    public string Pseudo = "----";

    /// <summary>
    /// The events are static, so creating a PlayerData notifies every listener with the starting
    /// life and a score of 0.
    /// </summary>
    public PlayerData(int defaultLife = 3)
    {
        score = 0;
        life = defaultLife;
        actionList = new List<ActionPlayer>();
        strikeData = new StrikeData();
        changeLife(life);
        changeScore(score);
    }

    #region Getter & Setter

    public StrikeData StrikeData => strikeData;

    public int Score => score;

    public int Life => life;

    public List<ActionPlayer> ActionList => actionList;
    #endregion

    #region Events
    /// <summary>
    /// Static event: it fires for changes on any PlayerData instance.
    /// </summary>
    [HideInInspector]
    public static event System.Action<int> onLifeChange;
    private void changeLife(int life)
    {
        if (onLifeChange != null)
        {
            onLifeChange(life);
        }
    }

    /// <summary>
    /// Changement du score du joueur
    /// </summary>
    [HideInInspector]
    public static event System.Action<int> onScoreChange;
    private void changeScore(int score)
    {
        if (onScoreChange != null)
        {
            onScoreChange(score);
        }
    }

    [HideInInspector]
    public static event System.Action<List<ActionPlayer>> onActionPlayerChange;
    private void changeActionPlayer(List<ActionPlayer> actionList)
    {
        if (onActionPlayerChange != null)
        {
            onActionPlayerChange(actionList);
        }
    }
    #endregion
    /// <summary>
    /// Ajouter ou retirer de la vie au joueur
    /// </summary>
    /// <param name="life"></param>
    public void addLife(int life)
    {
        this.life += life;
        changeLife(this.life);

        // The bool is false for every ordinary change; only initLife also sends it as true.
        GameRoomManager.NetSend("playerLife", new Pair<int, bool>(this.life, false));
    }

    public void initLife(int initLife)
    {
        life = initLife;
        changeLife(life);
        GameRoomManager.NetSend("playerLife", new Pair<int, bool>(life, false));
        // The same life is sent twice, first with false and then with true.
        GameRoomManager.NetSend("playerLife", new Pair<int, bool>(life, true));
    }

    /// <summary>
    /// Ajouter du score au joueur. La méthode ajoute la valeur fournie en argument a sa valeur de score. La valeur peut-être négative, ce qui fera diminuer le score du joueur.
    /// </summary>
    /// <param name="score">Valeur du score modifier</param>
    public void addScore(int score)
    {
        this.score += score;
        changeScore(this.score);
        // The total is sent to the room, not the delta.
        GameRoomManager.NetSend("playerScore", this.score);
    }

    /// <summary>
    /// Retourne tous les objets dont une des actions dans le tableau a "true"
    /// </summary>
    /// <returns>gameobject object liste</returns>
    public List<Waste> getAllErrorPlayer()
    {
        List<Waste> wasteList = new List<Waste>();
        for (int i = 0; i < actionList.Count; i++)
        {
            if (actionList[i].Error)
            {
                wasteList.Add(actionList[i].Waste);
            }
        }
        return (wasteList);
    }

    public void addAction(ActionPlayer action)
    {
        actionList.Add(action);
        changeActionPlayer(actionList);
    }
}
