/*
 * Synced state of one game player: session id, device, progress values, and a strike, sorting
 * actions and garbages of its own.
 */
using Colyseus.Schema;
using System;

public class Player : Schema {

    [Type(0, "string")]
    public string           clientSessionId;

    [Type(1, "ref", typeof(Hardware))]
    public Hardware         hardware = new Hardware();

    [Type(2, "boolean")]
    public bool             isConnected;

    [Type(3, "string")]
    public string           mode;

    /// <summary>
    /// Numeric fields travel as floats; GameRoomManager casts difficulty, lives and score to int
    /// for its events.
    /// </summary>
    [Type(4, "number")]
    public float            difficulty;

    [Type(5, "string")]
    public string           timer;

    [Type(6, "number")]
    public float            lives;

    [Type(7, "number")]
    public float            livesAtStart;

    [Type(8, "number")]
    public float            score;

    [Type(9, "ref", typeof(Strike))]
    public Strike           strike = new Strike();

    [Type(10, "array", typeof(ArraySchema<SortingAction>))]
    public ArraySchema<SortingAction> sortingActions = new ArraySchema<SortingAction>();

    [Type(11, "map", typeof(MapSchema<GarbageState>))]
    public MapSchema<GarbageState> garbages = new MapSchema<GarbageState>();
}
