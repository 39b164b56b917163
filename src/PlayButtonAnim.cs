using UnityEngine;
using DG.Tweening;

public class PlayButtonAnim : UIAnim
{
    public override void Trigger()
    {
        // Ease.InBack pulls the button out a little before it shrinks away.
        GetComponent<RectTransform>().DOScale(Vector3.zero, 0.7f).SetEase(Ease.InBack);  

    }
    public override void Reset()
    {
        // Stops a running shrink and restores the full scale right away, since Trigger leaves the
        // button at zero.
        DOTween.Kill(GetComponent<RectTransform>());
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

}
