/*
 * Shows the combo progression as a UI Image fill, with the image tinted in the tier colour; the
 * lerp and events come from TorusCharging.
 */
using UnityEngine;
using UnityEngine.UI;

public class TorusChargingUI : TorusCharging
{
    private Image torusCharging;
    protected override void Awake()
    {
        base.Awake();
        // Needs an Image on the same object.
        torusCharging = GetComponent<Image>();
    }

    protected override void setProgression(float progression)
    {
        torusCharging.fillAmount = progression;
    }

    protected override void setColor(Color color)
    {
        torusCharging.color = color;
    }
}
