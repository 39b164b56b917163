/// <summary>
/// Kind of client announced to the room server; a game device is HARDWARE.
/// </summary>
public enum ClientType
{
    HARDWARE,
    WEB
}
