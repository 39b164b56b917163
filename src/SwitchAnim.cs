using UnityEngine;

/// <summary>
/// Drives the switch's "ON" animator flag and, when a key is set (not empty), saves the toggle
/// state to PlayerPrefs as 1 or 0.
/// </summary>
public class SwitchAnim : MonoBehaviour
{

    Animator switchAnim;

    [SerializeField] string keyName;

    // Start is called before the first frame update
    void Start()
    {
        switchAnim = GetComponent<Animator>();
        if (!string.IsNullOrEmpty(keyName))
        {
            // Missing keys read as 0, so the switch starts off.
            int res = PlayerPrefs.GetInt(keyName, 0);
            GetComponent<UnityEngine.UI.Toggle>().isOn = (res == 1);
        }

    }
    public void Anim(bool value)
    {
        if (switchAnim != null)
        {
            switchAnim.SetBool("ON", value);
        }
        if (!string.IsNullOrEmpty(keyName))
        {
            // Saved at every change. When Start restores the toggle, the value written back is the
            // one just read.
            PlayerPrefs.SetInt(keyName, value ? 1 : 0);
        }
    }

}
