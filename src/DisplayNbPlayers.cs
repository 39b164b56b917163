/*
 * Shows or hides its own object on Awake from the theme's player-count flag.
 */
using UnityEngine;

public class DisplayNbPlayers : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(AppManager.Instance.Theme.DisplayConfigNbPlayers);
    }
}
