/*
 * Releases a GNP lock under the tag "releaseGnpLock", carrying an id and a token.
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;

public class ActionReleaseGnpLock : ActionBase
{
    public string Id { get; set; }
    public string Token { get; set; }
}
