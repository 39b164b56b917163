/*
 * Forwards a UI toggle value to the spawner's always-show-tooltip setting.
 */
using UnityEngine;

public class ChangeSpawnerTooltip : MonoBehaviour
{
    public void ChangeAlwaysShowTooltip(bool AlwaysShowTooltip)
    {
        SpawnerManager.Instance.changeConstantTooltip(AlwaysShowTooltip);

    }
}
