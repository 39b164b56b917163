/*
 * Game room state: players and networked transforms, each a string-keyed map, synced as fields 0
 * and 1.
 */
using Colyseus.Schema;
using System;

public class GameRoomState : Schema {

    [Type(0, "map", typeof(MapSchema<Player>))]
    public MapSchema<Player> players = new MapSchema<Player>();

    [Type(1, "map", typeof(MapSchema<NetworkTransformState>))]
    public MapSchema<NetworkTransformState> netTransforms = new MapSchema<NetworkTransformState>();

}
