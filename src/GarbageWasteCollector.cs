/*
 * Trigger on a garbage bin that reacts to an object on layer 8 carrying a Waste. It freezes the
 * waste and turns off its collider so the waste cannot trigger again, then plays its destroy
 * particles. Finally it tells the parent Garbage whether any of the waste's category names matches
 * the bin's category.
 */
using UnityEngine;

// This script allows the garbage to detect wastes

public class GarbageWasteCollector : MonoBehaviour
{
    Garbage garbage;
    // Start is called before the first frame update
    void Start()
    {
        garbage = GetComponentInParent<Garbage>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 8) // layer = Waste
        {
            Waste waste=other.GetComponent<Waste>();
            if (waste != null)
            {
                waste.freeze();
                // Matching is by category name only, and one match is enough.
                bool goodWasteColor = false;
                for (int i = 0;i<waste.WasteGameData.WasteCategories.Count;i++)
                {
                    if (waste.WasteGameData.WasteCategories[i].name == garbage.GarbageData.Category.name)
                    {
                        goodWasteColor = true;
                        break;
                    }
                }
                waste.WasteCollider.enabled = false;
                waste.launchDestroyParticles(waste);
                if (goodWasteColor) garbage.goodWasteEntered(waste);
                else garbage.wrongWasteEntered(waste);
            }
            
        }
    }
}
