/*
 * Shows or hides its own object on Awake from the theme's difficulty flag.
 */
using UnityEngine;

public class DisplayDifficulty : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(AppManager.Instance.Theme.DisplayConfigDifficulty);
    }
}
