/*
 * Pulls wastes that enter this trigger, and accept this vacuum through CanBeVaccumed, horizontally
 * toward the vacuum's position on every physics step they stay inside. Each tracked waste keeps
 * its collider-centre offset and a force multiplier in a dictionary keyed by the entering
 * collider. An entry is removed when the waste leaves the trigger or is destroyed. Particles and
 * sound play from the first entry and stop once nothing is tracked.
 */
using System.Collections.Generic;
using UnityEngine;

// This script allows the garbage vacuum to suck wastes
public class Vacuum : MonoBehaviour
{
    [SerializeField] private float vacuumSpeed = 20f;
    /// <summary>
    /// With the default of 2, a multiplier starting at 1 grows as 2, 4, 8, 16 over the stalled
    /// physics steps.
    /// </summary>
    [SerializeField, Tooltip("When the waste is blocked the garbage increases the force of the vacuum exponentially (value should be strictly higher than 1)")]
    private float multiplierSpeed = 2;

    ParticleSystem vacuumParticles;
    AudioSource vacuumAudio;

    struct VacuumWasteInfos {
        public Waste waste;
        public Vector3 wasteCenter;
        public float vacuumForceMultiplier;
    }
    Dictionary<Collider, VacuumWasteInfos> wastesToVacuum;

    void Start()
    {
        wastesToVacuum = new Dictionary<Collider, VacuumWasteInfos>();
        vacuumParticles = GetComponentInChildren<ParticleSystem>();
        vacuumAudio = GetComponent<AudioSource>();
    }

    void OnTriggerEnter(Collider other)
    {
        Waste otherWaste = other.GetComponent<Waste>();
        if (otherWaste != null && otherWaste.CanBeVaccumed(this))
        {
            otherWaste.onThisActionableDestroy += onWasteDestroy;

            // Stored in the waste's local space so the pull keeps aiming from the collider centre
            // after the waste moves or rotates.
            var center = otherWaste.WasteCollider.bounds.center;

            VacuumWasteInfos vacuumWasteInfos = new VacuumWasteInfos { 
                waste = otherWaste,
                vacuumForceMultiplier = 1f, 
                wasteCenter = otherWaste.transform.InverseTransformPoint(center) 
            };
            
            // If the collider is already tracked, the existing entry and its multiplier are kept;
            // the effects are played either way.
            wastesToVacuum.TryAdd(other, vacuumWasteInfos);
            vacuumEffects();
        }
    }

    private void onWasteDestroy(Actionable waste)
    {   
        waste.onThisActionableDestroy -= onWasteDestroy;
        Collider wasteCollider = waste.GetComponent<Collider>();
        if (wasteCollider != null) {
            onWasteExitLogic(wasteCollider);
        }
    }

    void OnTriggerExit(Collider other)
    {
        Waste otherWaste = other.GetComponent<Waste>();
        if (otherWaste != null) {
            otherWaste.onThisActionableDestroy -= onWasteDestroy;
            onWasteExitLogic(other);
        }
    }

    private void onWasteExitLogic(Collider other)
    {
        wastesToVacuum.Remove(other);
        if (wastesToVacuum.Count <= 0)
        {
            stopVacuumEffects();
        }
    }

    void OnTriggerStay(Collider other)
    {
        //waste vacuum to garbage
        if (other.gameObject.layer != 8)
            return;
        
        
        VacuumWasteInfos vacuumWasteInfos;
        if (wastesToVacuum.TryGetValue(other, out vacuumWasteInfos))
        {
            Waste otherWaste = vacuumWasteInfos.waste;
            var wasteWorldBoundsCenter = otherWaste.transform.TransformPoint(vacuumWasteInfos.wasteCenter);
            // The multiplier is multiplied on each step the waste is not rising, falling included,
            // and drops back to 1 as soon as it moves up.
            if (otherWaste.RB.velocity.y < float.Epsilon)
            {
                vacuumWasteInfos.vacuumForceMultiplier *= multiplierSpeed;

            }
            else
            {
                vacuumWasteInfos.vacuumForceMultiplier = 1;
            }
            // The struct is copied out by value, so the changed copy is written back.
            wastesToVacuum[other] = vacuumWasteInfos;

            // Example: a horizontal offset of 0.5 at the default speed 20 and a multiplier of 4
            // gives an acceleration of 40; ForceMode.Acceleration ignores the waste's mass.
            Vector3 direction = (this.transform.position - wasteWorldBoundsCenter) * vacuumSpeed * vacuumWasteInfos.vacuumForceMultiplier;
            // Only the horizontal pull is kept; gravity drives the fall into the bin.
            Vector3 directionWoY = new Vector3(direction.x, 0, direction.z);
            otherWaste.RB.AddForce(directionWoY, ForceMode.Acceleration);
        }
        

    }

    /// <summary>
    /// Unhooks from every tracked waste so a waste destroyed later does not call back into this
    /// destroyed vacuum.
    /// </summary>
    void OnDestroy() {
        Actionable.onActionableDestroy -= onWasteDestroy;
        if (wastesToVacuum != null)
        {
            foreach (VacuumWasteInfos infos in wastesToVacuum.Values)
            {
                if (infos.waste != null) infos.waste.onThisActionableDestroy -= onWasteDestroy;
            }
        }
    }

    void vacuumEffects()
    {
        vacuumParticles.Play();
        vacuumAudio.Play();
    }

    void stopVacuumEffects()
    {
        vacuumParticles.Stop();
        vacuumAudio.Stop();
    }

}
