namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;

/// <summary>From now on GNP travels in gnpOutput/gnpInput messages rather than in HID reports.</summary>
public class ActionUseGnp : ActionBase
{
}
