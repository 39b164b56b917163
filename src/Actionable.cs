/*
 * Base behaviour for objects a TactileHand can take hold of, plus three kinds built on it.
 * Actionable records the holding hand, raises catch, release and destroy events, and calls the
 * abstract catched hook after a successful catchedBy. Grabbable reparents the held object under
 * the hand's snap transform and slides it onto the snap over 0.2 s. RigidbodyGrabbable also makes
 * the body kinematic while held and, on release, throws it with the average of its recent per-step
 * motion. Interactable instead listens to the hand's movement for as long as it is held.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class Actionable : MonoBehaviour
{

    /// <summary>
    /// Checked only in catchedBy: false makes catch attempts do nothing, but it does not release an
    /// object that is already held.
    /// </summary>
    public bool canBeActioned = true;

    private bool isCatched = false;

    public bool IsCatched => this.isCatched;

    private Vector3 previousPos = Vector3.zero;
    private Vector3 previousScale = Vector3.zero;
    private Quaternion previousRot = Quaternion.identity;

    protected TactileHand catcherHand;

    #region CustomEvents

    [HideInInspector]
    public event Action<TactileHand> onCatched;
    private void catchedEvent() { this.onCatched?.Invoke(this.catcherHand); }
    [HideInInspector]
    public event Action onReleased;
    private void releasedEvent() { this.onReleased?.Invoke(); }
    [HideInInspector]
    public event Action<Actionable> onThisActionableDestroy;
    public void thisActionableDestroyEvent() { this.onThisActionableDestroy?.Invoke(this); }
    /// <summary>
    /// Static, so one subscription hears the destruction of every Actionable, while the instance
    /// event above serves listeners of a single object.
    /// </summary>
    [HideInInspector]
    public static event Action<Actionable> onActionableDestroy;
    public void actionableDestroyEvent() { onActionableDestroy?.Invoke(this); }

    #endregion

    public TactileHand CatcherHand => this.catcherHand;

    private Renderer meshRenderer;

    /// <summary>
    /// The hand is stored and isCatched set before onCatched fires, so handlers and the catched
    /// override can read CatcherHand; a refused catch changes nothing and raises no event.
    /// </summary>
    public virtual void catchedBy(TactileHand handManager)
    {
        if (this.canBeActioned)
        {
            this.catcherHand = handManager;
            this.isCatched = true;
            this.catchedEvent();
            this.catched();
        }
    }

    /// <summary>
    /// Runs whether or not anything holds the object, and clears the hand before raising
    /// onReleased, so handlers see CatcherHand as null.
    /// </summary>
    public virtual void released()
    {
        this.catcherHand = null;
        this.isCatched = false;
        this.releasedEvent();
    }


    protected abstract void catched();

    /// <summary>
    /// A held object is released first so listeners get onReleased, then the static and the
    /// per-instance destroy events fire, in that order.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (this.isCatched)
        {
            this.released();
        }
        actionableDestroyEvent();
        thisActionableDestroyEvent();
    }
}

[RequireComponent(typeof(Rigidbody))]
public class RigidbodyGrabbable : Grabbable
{
    /// <summary>
    /// Caps the magnitude of the throw impulse; the default float.MaxValue leaves it uncapped.
    /// </summary>
    [SerializeField]
    public float maxVelocityOnThrow = float.MaxValue;

    protected Rigidbody rb;
    public Rigidbody RB => this.rb;

    private Vector3 lastPosition;
    private Quaternion lastRotation;

    /// <summary>
    /// Counts physics steps since lastRotation was sampled; FixedUpdate resamples it every fifth
    /// step while the object is held.
    /// </summary>
    private int frameSinceLastRotation;

    // The last x velocity vectors of the catched waste so that the velocity does not depends on one arbitrary velocity but a range of them
    private List<Vector3> lastVelocities = new List<Vector3>();

    protected override void Start()
    {
        base.Start();
        this.rb = this.GetComponent<Rigidbody>();
    }

    /// <summary>
    /// lastPosition is reset to the grab point so the first FixedUpdate sample measures motion
    /// since this grab rather than since an earlier hold.
    /// </summary>
    protected override void catched()
    {
        base.catched();
        this.freeze();
        this.lastPosition = this.transform.position;

        this.lastRotation = this.transform.rotation;
    }

    /// <summary>
    /// Order matters: the body must be non-kinematic before inheritVelocity adds force, and
    /// base.released (Grabbable) then reparents it and clears the hand.
    /// </summary>
    public override void released()
    {
        this.unfreeze();
        this.inheritVelocity();
        base.released();
    }

    public void freeze()
    {
        this.rb.useGravity = false;
        this.rb.isKinematic = true;
    }

    public void unfreeze()
    {
        this.rb.useGravity = true;
        this.rb.isKinematic = false;
    }

    /// <summary>
    /// Needs at least 3 samples, then reports true only if every stored per-step displacement is
    /// zero on all three axes; right after a catch or a throw (list cleared) it is false.
    /// </summary>
    public bool isInert()
    {
        if(this.lastVelocities.Count < 3)
        {
            return false;
        }

        foreach(Vector3 velocity in lastVelocities)
        {
            // Movement either way on any axis counts as moving.
            if(Mathf.Abs(velocity.x) > float.Epsilon || Mathf.Abs(velocity.y) > float.Epsilon || Mathf.Abs(velocity.z) > float.Epsilon)
            {
                return false;
            }
        }

        return true;
    }

    public void inheritVelocity()
    {
        // The samples are per-physics-step displacements; their average is scaled by 50 and
        // applied as an impulse, so the resulting speed also depends on the body's mass. Example:
        // an average step of (0.02, 0, 0) gives an impulse of (1, 0, 0) before clamping.
        Vector3 velocity = Extensions.GetAvgVector(lastVelocities.ToArray()) * 50f;
        velocity = Vector3.ClampMagnitude(velocity, this.maxVelocityOnThrow);
        this.rb.AddForce(velocity, ForceMode.Impulse);
        // Cleared so samples from this hold do not carry over to the next one.
        this.lastVelocities.Clear();

        Vector3 angularVelocity = Extensions.GetQuaternionDiffAsVector(transform.rotation, lastRotation);
        // A NaN result from the rotation difference is replaced with zero spin.
        this.rb.angularVelocity = Extensions.isNaN(angularVelocity) ? Vector3.zero : angularVelocity;
    }

    void FixedUpdate()
    {
        if (this.IsCatched)
        {
            // The list keeps at most five samples: once it holds five, the oldest is dropped
            // before the new one is added.
            if(this.lastVelocities.Count > 4)
            {
                this.lastVelocities.RemoveAt(0);
            }
            this.lastVelocities.Add(this.transform.position - this.lastPosition);
            this.lastPosition = this.transform.position;

            if(this.frameSinceLastRotation > 3)
            {
                this.lastRotation = transform.rotation;
                this.frameSinceLastRotation = 0;
            } else
            {
                this.frameSinceLastRotation++;
            }
        }
    }
}


public class Grabbable : Actionable
{
    protected Transform originalParent;
    private Collider objCollider;
    private Coroutine telekinesisCoroutine;
    private GameObject createdPivot;

    protected virtual void Start()
    {
        this.originalParent = this.transform.parent;
        this.objCollider = GetComponentInChildren<Collider>();
    }

    protected override void catched()
    {
        // Recorded again on every catch, so release returns the object to whatever parent it had
        // when this grab began.
        this.originalParent = this.transform.parent;
        this.transform.SetParent(this.catcherHand.GetObjectSnap());

        // A transform-only slide over 0.2 s; see telekinesis.
        this.telekinesisCoroutine = StartCoroutine(this.telekinesis(0.2f));
    }

    public override void released()
    {
        // Called first, so CatcherHand is already null by the time the reparenting below runs.
        base.released();

        if(this.telekinesisCoroutine != null)
            StopCoroutine(this.telekinesisCoroutine);

        this.transform.SetParent(this.originalParent);
        // The pivot of a snap stopped mid-way goes too.
        if (this.createdPivot != null)
            Destroy(this.createdPivot);
    }

    private System.Collections.IEnumerator telekinesis(float time)
    {
        float raycastDist = 2f;
        // The ray starts 2 units below the collider centre along the snap's up axis and points up
        // with the same length; Collider.Raycast tests only this collider, so it finds the first
        // point of its surface met from below.
        Vector3 rayOrigin = objCollider.bounds.center - catcherHand.GetObjectSnap().up * raycastDist;
        Ray ray = new Ray(rayOrigin, catcherHand.GetObjectSnap().up);

        RaycastHit hit;
        // Without a hit nothing moves and the object keeps its grabbed pose under the snap.
        if (this.objCollider.Raycast(ray, out hit, raycastDist))
        {
            // The pivot sits at the hit point and becomes the object's parent, so moving the pivot
            // brings that surface point along with the object.
            GameObject newPivot = this.createdPivot = new GameObject("CreatedPivot");

            newPivot.transform.position = hit.point;
            newPivot.transform.SetParent(this.transform.parent);

            this.transform.SetParent(newPivot.transform);

            // The pivot's parent is the snap, so its local position is its offset from the snap,
            // and lerping it to zero carries the hit point onto the snap origin.
            Vector3 startingPos = newPivot.transform.localPosition;

            float elapsedTime = 0;
            while (elapsedTime < time)
            {
                float timeRat = elapsedTime / time;

                newPivot.transform.localPosition = Vector3.Lerp(startingPos, Vector3.zero, timeRat);

                elapsedTime += Time.deltaTime;
                yield return null;
            }
            // The loop ends just short of the snap point, so the pivot is set on it.
            newPivot.transform.localPosition = Vector3.zero;

            // The object goes back under the snap, keeping its world pose, before the temporary
            // pivot is destroyed.
            this.transform.SetParent(newPivot.transform.parent);
            Destroy(newPivot);
        }
    }
}

public abstract class Interactable : Actionable
{
    /// <summary>
    /// Each catch adds one handMoved subscription and each release removes one, so catch and
    /// release must stay paired.
    /// </summary>
    protected override void catched()
    {
        this.catcherHand.onHandMoved += handMoved;
    }

    public override void released()
    {
        // The handler is removed before base.released, which clears the hand reference set in
        // catched.
        this.catcherHand.onHandMoved -= handMoved;
        base.released();
    }

    protected abstract void handMoved(Transform transform);
}
