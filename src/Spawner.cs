using UnityEngine;

/// <summary>
/// Spawner de déchets
/// </summary>
public class Spawner : MonoBehaviour
{
    [HideInInspector] public bool AlwaysShowTooltip = false;
    /// <summary>
    /// Créer le déchet à partir du prefab et retourne sa référence
    /// </summary>
    /// <param name="wastePrefab"></param>
    /// <returns></returns>
    public Waste spawn(Waste wastePrefab)
    {
        // Parented under this spawner; callers may reparent the result afterwards.
        Waste obj = Object.Instantiate(wastePrefab, this.transform);
        // The instance is named after its waste id instead of the default name with a clone
        // suffix.
        obj.name = obj.WasteData.WasteID;
        obj.AlwaysShowTooltip = AlwaysShowTooltip;
        return obj;
    }
}
