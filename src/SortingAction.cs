/*
 * One sorting move: which waste went into which garbage, by name and color, with an isGood flag.
 */
using Colyseus.Schema;

public class SortingAction : Schema {
    [Type(0, "string")]
    public string wasteID;

    [Type(1, "string")]
    public string wasteName;

    [Type(2, "string")]
    public string garbageName;

    [Type(3, "string")]
    public string garbageColor;

    [Type(4, "boolean")]
    public bool isGood;
}
