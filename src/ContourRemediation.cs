/*
 * Destroys this object once a layer-8 collider leaves its trigger.
 */
using UnityEngine;

public class ContourRemediation : MonoBehaviour
{
    private void OnTriggerExit(Collider other)
    {

        if (other.gameObject.layer == 8)
        {
            Destroy(this.gameObject);
        }

    }
}
