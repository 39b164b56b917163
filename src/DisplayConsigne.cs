/*
 * Shows exactly one of two objects on Start: the instruction object when the theme flag is set,
 * otherwise the logo.
 */
using UnityEngine;

public class DisplayConsigne : MonoBehaviour
{
    [SerializeField] GameObject consigne;
    [SerializeField] GameObject logoInsteadOfConsigne;
    
    private void Start()
    {
        bool display = AppManager.Instance.Theme.DisplayConfigConsigne;
        consigne.SetActive(display);
        logoInsteadOfConsigne.SetActive(!display);
    }
}
