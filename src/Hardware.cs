/*
 * One connected device; imei is what matches it to a game player, and gameRoomID changes are
 * reported by LobbyRoomManager.
 */
using System;
using Colyseus.Schema;

public class Hardware : Schema {
    [Type(0, "string")]
    public string   name;

    [Type(1, "string")]
    public string   type;

    [Type(2, "string")]
    public string   imei;

    [Type(3, "string")]
    public string   gameRoomID;

    [Type(4, "number")]
    public float    batteryLevel;
}
