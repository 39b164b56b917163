/*
 * Shutdown has an empty body, so calling it does nothing.
 */
using UnityEngine;

public static class ShutdownSystem
{
    public static void Shutdown()
    {
    }
}
