/*
 * Names a networked object by its id and its prefab name.
 */
using Colyseus.Schema;

public class ObjRefState : Schema {

    [Type(0, "string")]
    public string objID;

    [Type(1, "string")]
    public string prefabName;
}
