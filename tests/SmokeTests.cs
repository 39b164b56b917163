/*
 * Starts a configured device and checks that the in-game Configuration screen ends fully visible.
 */
using UnityEngine;
using Xunit;

[Collection("engine")]
public class SmokeTests
{
    readonly Servers servers;
    public SmokeTests(Servers servers) => this.servers = servers;

    [Fact]
    public void ConfiguredDeviceReachesConfiguration()
    {
        Game.ToConfiguration(servers);
        Assert.True(Game.Find("Configuration").GetComponent<CanvasGroup>().alpha == 1);
        Game.End();
    }
}
