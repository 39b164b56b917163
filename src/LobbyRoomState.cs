/*
 * Lobby state: one map of connected hardware, synced as field 0.
 */
using Colyseus.Schema;

public class LobbyRoomState : Schema {

    [Type(0, "map", typeof(MapSchema<Hardware>))]
    public MapSchema<Hardware> hardwares = new MapSchema<Hardware>();

}
