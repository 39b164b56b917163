/*
 * Extends ToggleGroup so that when a child toggle switches on, its sibling index is reported
 * through onValueChanged and the same index is selected in a paired mirror group. Awake gathers
 * the toggles and links the pairing both ways. Start reads the initial selection, so at least one
 * toggle must already be on.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NotifyingToggleGroup : ToggleGroup
{
    public UnityAction<int> onValueChanged;
    public NotifyingToggleGroup mirrorGroup;

    [SerializeField] private float pointerSpeed = 1f;
    [SerializeField] private Transform pointer;
    [SerializeField] private AnimationCurve movementCurve;

    private Toggle[] toggles;
    private Coroutine pointerOrientingRoutine;
    private int activeToggleIndex;
    public int ActiveToggleIndex { get { return activeToggleIndex; } }

    protected override void Awake()
    {
        base.Awake();

        toggles = GetComponentsInChildren<Toggle>();
        foreach (Toggle toggle in toggles)
            toggle.onValueChanged.AddListener(handleValueChanged);

        // The other side's link is filled only when it is empty, so a group already paired
        // elsewhere keeps its partner.
        if (mirrorGroup != null && mirrorGroup.mirrorGroup == null)
            mirrorGroup.mirrorGroup = this;
    }

    protected override void Start()
    {
        base.Start();

        updateActiveToggleIndex();
        overrideOrientPointer(toggles[activeToggleIndex].transform, false);
    }

    private void handleValueChanged (bool toggleValue)
    {
        if (toggleValue)
        {
            updateActiveToggleIndex();
            onValueChanged?.Invoke(activeToggleIndex);

            // Turning on the mirror's toggle runs the mirror's handler, which sets this group's
            // toggle at the same index. That toggle is already on, so no second change event
            // follows.
            if (mirrorGroup != null && mirrorGroup.gameObject.activeInHierarchy) //only current
                mirrorGroup.setActiveToggle(activeToggleIndex);

            overrideOrientPointer(toggles[activeToggleIndex].transform);
        }

    }

    private void updateActiveToggleIndex()
    {
        Toggle activeToggle = ActiveToggles().FirstOrDefault();
        // This sibling index is used to index toggles, so the toggles must be direct children
        // listed in sibling order.
        activeToggleIndex = activeToggle.transform.GetSiblingIndex();
    }

    public void setActiveToggle(int index)
        => toggles[index].isOn = true;

    private void overrideOrientPointer(Transform to, bool animated = true)
    {
        if (pointerOrientingRoutine != null)
            StopCoroutine(pointerOrientingRoutine);
    }

}
