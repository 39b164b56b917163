/*
 * Synced garbage entry held per player: a visibility flag, an id and a float position index.
 */
using Colyseus.Schema;
using UnityEngine;

public class GarbageState : Schema {

    [Type(0, "boolean")]
    public bool     isVisible;

    [Type(1, "string")]
    public string   garbageID;

    [Type(2, "number")]
    public float    positionIndex;
}
