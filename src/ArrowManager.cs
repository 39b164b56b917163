/*
 * Creates arrows as children of this object and computes their middle bezier points. Each frame,
 * Arrow.Update calls parabolicShape or straightShape depending on the arrow's profile.
 */
using UnityEngine;

public class ArrowManager : AutoCleanupSingleton<ArrowManager>
{
    [SerializeField] private GameObject arrowPrefab = default;

    public Arrow generateArrow(Color color, Transform origin, Transform target, string name = "", Arrow.CurveProfile curveProfile = Arrow.CurveProfile.None) {
        Arrow arrow = Instantiate(arrowPrefab, this.transform).GetComponent<Arrow>();
        arrow.transform.SetParent(this.transform);
        arrow.transform.position = origin.position;
        arrow.origin = origin;
        arrow.target = target;
        arrow.setColor(color);
        arrow.name = name;
        arrow.enabled = true;
        arrow.currentProfile = curveProfile;

        return arrow;
    }

    public void parabolicShape(Arrow arrow, Vector3 offsetStart, Vector3 offsetEnd)
    {
        // Both middle points are lifted by half the origin-target distance. Ends 10 units apart,
        // for example, arc through control points 5 units above each end.
        Vector3 up = Vector3.up * Vector3.Distance(arrow.origin.position, arrow.target.position) / 2;

        Vector3 p2, p3;

        p2 = arrow.origin.position + offsetStart + up;
        p3 = arrow.target.position + offsetEnd + up;

        arrow.setMidPoints(p2, p3);
    }

    public void straightShape(Arrow arrow, Vector3 offsetStart, Vector3 offsetEnd)
    {
        Vector3 p2, p3;

        // Placing the middle points at one quarter and three quarters of the way along the
        // origin-target segment keeps the curve a straight line.
        p2 = Vector3.Lerp(arrow.origin.position, arrow.target.position, 0.25f);
        p3 = Vector3.Lerp(arrow.origin.position, arrow.target.position, 0.75f);

        arrow.setMidPoints(p2, p3);
    }
}
