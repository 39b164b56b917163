/*
 * Moves a shader's _ShineLocation from 0 to 1 over three seconds after a three-second wait, then
 * repeats, because Shine restarts the tween on completion. Update copies the value into the
 * Image's material every frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShineEffect : MonoBehaviour
{
    private Material spriteMaterial;
    private float shinePositon;
    private int shineLocationParameterID;
    private SpriteRenderer spriteRenderer;

    void Start()
    {
        shineLocationParameterID = Shader.PropertyToID("_ShineLocation");
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteMaterial = GetComponent<Image>().material;

        Shine();
    }

    private void Shine()
    {
        shinePositon = 0;

        DOTween.To(() => shinePositon, x => shinePositon = x, 1, 3).SetDelay(3).OnComplete(Shine);
    }

    void Update()
    {
        spriteMaterial.SetFloat(shineLocationParameterID, shinePositon);
    }
    
}
