using UnityEngine;

/// <summary>
/// Draws the cubic Bezier curve of its four control points into the LineRenderer beside it, after
/// the points have been moved in Update.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class CBezier : MonoBehaviour
{
    private static int SEGMENTS = 20;

    public Transform[] Points;

    private LineRenderer line;

    void Awake()
    {
        line = GetComponent<LineRenderer>();
    }

    void LateUpdate()
    {
        line.positionCount = SEGMENTS + 1;
        for (int i = 0; i <= SEGMENTS; i++)
        {
            float t = (float)i / SEGMENTS;
            float u = 1 - t;
            line.SetPosition(i, u * u * u * Points[0].position + 3 * u * u * t * Points[1].position + 3 * u * t * t * Points[2].position + t * t * t * Points[3].position);
        }
    }
}
