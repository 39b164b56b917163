/*
 * Keeps a bezier arrow stretched between two transforms. Each frame it pins the first and last
 * control points of its child CBezier to origin and target, plus their offsets, and holds the
 * arrow's world scale steady. It then lets ArrowManager place the middle points according to the
 * chosen profile. ArrowManager creates the arrow and sets its origin, target and colour.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class Arrow : MonoBehaviour
{
    public enum CurveProfile
    {
        None,
        Parabolic,
        Straight
    }

    public Vector3 originOffset = Vector3.zero;
    public Vector3 targetOffset = Vector3.zero;
    [SerializeField] float arrowSizeMultiplier = 1f;

    public CurveProfile currentProfile = CurveProfile.None;

    private CBezier bezier;
    private List<Transform> points;
    private LineRenderer line;

    public Transform origin;
    public Transform target;

    void Awake()
    {
        bezier = GetComponentInChildren<CBezier>();
        line = GetComponentInChildren<LineRenderer>();
        points = bezier.Points.ToList();
    }

    // Update is called once per frame
    void Update() {
        // A missing origin ends the arrow, and returning here skips the point updates below that
        // read origin.
        if (origin == null) {
            Destroy(this.gameObject);
            return;
        }

        points[0].position = origin.position + originOffset;
        points[points.Count - 1].position = target.position + targetOffset;
        // Dividing local by lossy scale cancels the parents' scale. Under a parent scaled 2, for
        // example, the local scale becomes 0.5 times the multiplier.
        transform.localScale = Vector3.one * (transform.localScale.x / transform.lossyScale.x) * arrowSizeMultiplier;

        switch (currentProfile) {
            case CurveProfile.Parabolic:
                ArrowManager.Instance.parabolicShape(this, originOffset, targetOffset);
                break;
            case CurveProfile.Straight:
                ArrowManager.Instance.straightShape(this, originOffset, targetOffset);
                break;
        }
    }

    public void setColor(Color color)
    {
        line.endColor = color;
    }

    public void setMidPoints(params Vector3[] points)
    {
        // Writes start at index 1, so point 0 is never moved here. The count caps writes at the
        // point count, so surplus values are ignored.
        for (int i = 1, count = Mathf.Min(points.Length + 1, this.points.Count); i < count; i++) {
            this.points[i].position = points[i - 1];
        }
    }
}
