/*
 * Asks for a GNP lock; an EventResponseGnpLock carrying the same Token grants it.
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;

public class ActionRequestGnpLock : ActionBase
{
    public string Id { get; set; }
    public string Token { get; set; }
}
