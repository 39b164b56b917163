/*
 * Trigger that, for any object with a Waste component, raises the static onWasteEnterGroundEvent,
 * plays the waste's destroy particles and destroys its GameObject; the layer is not checked.
 */
using System;
using UnityEngine;

public class Ground : MonoBehaviour
{

    [HideInInspector]
    public static event Action<Waste> onWasteEnterGroundEvent;

    public void wasteEnterGround(Waste waste)
    {
        onWasteEnterGroundEvent?.Invoke(waste);
    }

    void OnTriggerEnter(Collider other) {

        Waste otherWaste = other.GetComponent<Waste>();
        if (otherWaste != null) {
            this.wasteEnterGround(otherWaste);
            otherWaste.launchDestroyParticles(otherWaste);

            Destroy(otherWaste.gameObject);
        }

    }

}
