/*
 * Sets up a short, thin, white trail at start and hides it while the object touches any collider
 * or trigger, showing it again on exit. The contact callbacks only set a flag, and FixedUpdate
 * applies that flag to the renderer.
 */
using UnityEngine;

[RequireComponent(typeof(TrailRenderer))]

public class TrailObj : MonoBehaviour
{
    [SerializeField]
    private bool enableTrail = true;

    public TrailRenderer trailerRenderer;
    private Material trailMaterial;

    // Use this for initialization
    void Start()
    {
        if (trailerRenderer == null)
        {
            trailerRenderer = GetComponent<TrailRenderer>();
        }

        AnimationCurve curve = new AnimationCurve();
        curve.AddKey(0.00f, 0.1f);
        curve.AddKey(0.5f, 0.0f);
        // This key shares time 0 with the first, so AddKey rejects it. The width stays 0.1 at the
        // head and falls to 0 by halfway along.
        curve.AddKey(0.00f, 0.0f);
        trailerRenderer.widthCurve = curve;
        trailerRenderer.time = 0.26f;
        // A new material is made per object, so colour changes don't touch a shared asset; it is
        // destroyed with the object.
        trailerRenderer.material = trailMaterial = new Material(Shader.Find("Sprites/Default"));
        trailerRenderer.material.color = Color.white;
        trailerRenderer.material.EnableKeyword("_EMISSION");
        trailerRenderer.material.SetColor("_EmissionColor", Color.white * 5);
        // A distance of 0 adds a trail point for every move, however small.
        trailerRenderer.minVertexDistance = 0f;
    }

    void OnDestroy()
    {
        if (trailMaterial != null)
        {
            Destroy(trailMaterial);
        }
    }
    /// <summary>
    /// One flag covers all contacts. Leaving one contact re-enables the trail until another
    /// contact's next Stay call clears the flag again.
    /// </summary>
    private void OnCollisionStay(Collision other)
    {
        enableTrail = false;
    }

    private void OnCollisionExit(Collision other)
    {
        enableTrail = true;
    }
    private void OnTriggerStay(Collider other)
    {
        enableTrail = false;
    }

    private void OnTriggerExit(Collider other)
    {
        enableTrail = true;
    }

    void FixedUpdate()
    {
        trailerRenderer.enabled = enableTrail;
    }
}
