/// <summary>
/// UNCONNECTED comes first, so no connection is assumed before the first check has answered.
/// </summary>
public enum NetworkState
{
    UNCONNECTED,
    CONNECTED
}
