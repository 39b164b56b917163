/*
 * Keeps a tooltip at its parent's position plus a world offset, turned each frame to face the main
 * camera.
 */
using TMPro;
using UnityEngine;

public class Tooltip : MonoBehaviour
{

    protected Camera _cam;
    protected Transform _transform;
    protected Transform _parentTransform;

    [Header("VR")]
    public Vector3 offsetTooltip;

    protected virtual void Start()
    {
        _transform = transform;
        _parentTransform = _transform.parent;
        _cam = Camera.main;

        _transform.localPosition = Vector3.zero;
    }

    protected virtual void Update()
    {
        if (_parentTransform != null)
            _transform.position = _parentTransform.position + offsetTooltip;
        // The look direction runs from the camera to the tooltip, so the forward axis points away
        // from the camera and the text reads the right way.
        _transform.rotation = Quaternion.LookRotation(-(_cam.transform.position - _transform.position));
    }
}
