/*
 * Tooltip for a waste object that shows the waste's name. Each frame it sits on the collider's
 * centre, shifted toward the camera along x only, and scales with camera distance so its on-screen
 * size stays about the same.
 */
using TMPro;
using UnityEngine;

public class TooltipWaste : Tooltip
{
    [Header("Table")]
    public Vector3 offsetRotation = new Vector3(0, 0, 0);

    [SerializeField] public TextMeshProUGUI front;

    public float ScaleMultiplier = 0.5f;

    MeshCollider parentCollider;

    protected override void Start()
    {
        base.Start();

        // The starting x scale multiplies the multiplier: 0.5 with a local scale of 2 gives 1.
        ScaleMultiplier *= _transform.localScale.x;

        if (_transform.parent != null)
        {
            front.text = _parentTransform.GetComponent<Waste>().WasteData.Name;
            parentCollider = _transform.parent.GetComponent<Waste>().WasteCollider;
        }
    }

    protected override void Update()
    {
        Vector3 center = parentCollider.bounds.center;
        Vector3 dirCameraCenter = _cam.transform.position - center;
        float distanceParentCamera = Vector3.Distance(center, _cam.transform.position);
        // The 0.2 factors cancel, leaving dir.x divided by distance. A camera 4 units away along x
        // alone shifts the tooltip by 1 unit.
        Vector3 newPosition = new Vector3(center.x + dirCameraCenter.x * 0.2f / (distanceParentCamera * 0.2f), center.y, center.z);

        _transform.position = newPosition;
        _transform.localScale = Vector3.one * distanceParentCamera * ScaleMultiplier;
        _transform.rotation = Quaternion.Euler(offsetRotation);
    }
}
