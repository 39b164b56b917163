/*
 * Fills the attached Image from empty to full over repeatTime seconds, then starts again from
 * empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RepeatProgressBar : MonoBehaviour
{
    public float repeatTime = 5f;

    private Image image;
    private float actualTimer;
    void Start()
    {
        image = GetComponent<Image>();
    }

    void LateUpdate()
    {
        if (gameObject.activeSelf)
        {
            if (actualTimer <= repeatTime)
            {
                actualTimer += Time.deltaTime;
                // For example, 2.5 seconds into a 5-second cycle gives a fill of 0.5.
                image.fillAmount = actualTimer / repeatTime;
            }
            else
            {
                // The reset frame leaves the fill unchanged.
                actualTimer = 0;
            }
        }
    }
}
