/*
 * Synced transform of a networked object, adding an active flag, position, rotation and scale
 * after the base fields 0 and 1.
 */
using Colyseus.Schema;
using UnityEngine;

public class NetworkTransformState : NetworkObjectState {

    [Type(2, "boolean")]
    public bool isActive;

    #region Transform
    [Type(3, "number")]
    public float xPos;
    [Type(4, "number")]
    public float yPos;
    [Type(5, "number")]
    public float zPos;

    /// <summary>
    /// Rotation is kept as four components x, y, z, w, matching the layout of a Unity Quaternion.
    /// </summary>
    [Type(6, "number")]
    public float xRot;
    [Type(7, "number")]
    public float yRot;
    [Type(8, "number")]
    public float zRot;
    [Type(9, "number")]
    public float wRot;

    [Type(10, "number")]
    public float xScale;
    [Type(11, "number")]
    public float yScale;
    [Type(12, "number")]
    public float zScale;
    #endregion

}
