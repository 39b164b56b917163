/*
 * Networked object base; Type indices set the layout, so objRef is field 0.
 */
using Colyseus.Schema;

public class NetworkObjectState : Schema {

    [Type(1, "string")]
    public string ownerID;

    [Type(0, "ref", typeof(ObjRefState))]
    public ObjRefState objRef = new ObjRefState();

}
