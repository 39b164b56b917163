/*
 * Plain settings chosen for a game, defaulting to one player and three lives, with a readable
 * ToString for logging.
 */
using UnityEngine;

public class GameSettings
{
    public GameDifficulty.Difficulty difficulty;
    public int nbPlayers = 1;
    public int nbLives = 3;

    public bool isKid = false;

    public override string ToString()
    {
        return $"GameSettings : " +
               $"{{ difficulty : {difficulty.ToString()}; " +
               $"nbPlayers : {nbPlayers.ToString()}; " +
               $"isKid : {isKid.ToString()} }}";
    }
}
