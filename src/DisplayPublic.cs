/*
 * Shows or hides its own object on Awake from the theme's audience flag.
 */
using UnityEngine;

public class DisplayPublic : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(AppManager.Instance.Theme.DisplayConfigPublic);
    }
}
