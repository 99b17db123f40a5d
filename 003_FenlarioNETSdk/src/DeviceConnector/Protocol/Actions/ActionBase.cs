namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;

/// <summary>A message to the device connector. <see cref="Action"/> is its tag.</summary>
public abstract class ActionBase
{
    protected ActionBase()
    {
        Action = ProtocolSerializer.TagOf(GetType(), "Action");
    }

    public string Action { get; set; }
}
