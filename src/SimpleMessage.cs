/*
 * Schema wrapper for one synced text string.
 */
using Colyseus.Schema;

public class SimpleMessage : Schema {
    [Type(0, "string")]
    public string text;
}
