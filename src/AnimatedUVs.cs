/*
 * Scrolls the texture on the attached LineRenderer's material each frame and sets its horizontal
 * tiling from the line's GetLength() value.
 */
using UnityEngine;

public class AnimatedUVs : MonoBehaviour
{
    [SerializeField]
    Vector2       uvAnimationRate = new Vector2(1.0f, 0.0f);
    [SerializeField]
    string        textureName = "_MainTex";
    [SerializeField]
    float         textureDensity = 10f;

    LineRenderer lineRenderer;
    Vector2      uvOffset = Vector2.zero;
    Vector2      materialScale = Vector2.one;

    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
    }

    void Update()
    {
        // This offset grows even while the renderer is disabled, so scrolling picks up where time
        // has carried it.
        uvOffset += (uvAnimationRate * Time.deltaTime);

        if (lineRenderer.enabled)
        {
            lineRenderer.material.SetTextureOffset(textureName, uvOffset);

            // With the default density of 10, a GetLength() of 2 gives an x scale of 20.
            materialScale.x = lineRenderer.GetLength() * textureDensity;

            lineRenderer.material.mainTextureScale = materialScale;
        }
    }
}
