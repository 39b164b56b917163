/*
 * Steers a released waste toward a landing point while it falls. On release, a ray goes from the
 * main camera through the centre of the waste's collider. If it hits something within 20 units, a
 * coroutine slides the waste sideways along the line from the camera to the hit point each frame.
 * Catching the waste, a collision, the waste dropping below the hit point, or the waste going
 * inert ends the steering and clears the track.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AimAssist : MonoBehaviour
{

    [SerializeField] private LayerMask mask;
    Waste waste;
    private Vector3 aimTrackStart, aimTrackEnd, aimTrackDir;
    private System.Action<TactileHand> catchedHandler;

    void Start()
    {
        waste = GetComponent<Waste>();
        catchedHandler = (TactileHand hand) => { stopUse(); };
        waste.onCatched += catchedHandler;
        waste.onReleased += use;
        // This replaces any value set in the Inspector with every layer except "Waste", so the ray
        // passes through wastes rather than stopping on one.
        mask = ~(LayerMask.GetMask("Waste"));
    }

    void OnDestroy()
    {
        waste.onCatched -= catchedHandler;
        waste.onReleased -= use;
    }

    public void use()
    {
        aimTrackStart = Camera.main.transform.position;
        aimTrackDir = waste.WasteCollider.bounds.center - aimTrackStart;

        if (Physics.Raycast(aimTrackStart, aimTrackDir, out RaycastHit raycastHit, 20f, mask))
        {
            aimTrackEnd = raycastHit.point;
            // Any earlier steering coroutine is stopped so that only one moves the waste.
            StopAllCoroutines();
            StartCoroutine(direct());
        }
    }

    public void stopUse()
    {
        StopAllCoroutines();
        aimTrackStart = Vector3.zero;
        aimTrackEnd = Vector3.zero;
        aimTrackDir = Vector3.zero;
    }

    IEnumerator direct()
    {
        float totalHeight = aimTrackStart.y - aimTrackEnd.y;
        float currentHeight, t;
        // Keeps the gap between the pivot and the collider centre, so the centre rather than the
        // pivot follows the line.
        Vector3 pivotOffset = waste.transform.position - waste.WasteCollider.bounds.center;
        while (shouldBeDirect())
        {
            currentHeight = waste.WasteCollider.bounds.center.y;
            // Example: the camera is at y=2 and the hit point at y=0, so totalHeight is 2. With
            // the centre at y=1, t is 0.5 and x,z sit halfway along the line.
            t = (aimTrackStart.y - currentHeight) / totalHeight;
            Vector3 calc = Vector3.Lerp(aimTrackStart, aimTrackEnd, t) + pivotOffset;
            // Only x and z are set, so the fall on y stays with physics.
            waste.transform.position = new Vector3(calc.x, waste.transform.position.y, calc.z);
            yield return null;
        }
    }

    bool shouldBeDirect()
    {
        return waste.WasteCollider.bounds.center.y > aimTrackEnd.y && !waste.isInert();
    }

    private void OnCollisionEnter(Collision other)
    {
        stopUse();
    }
}
