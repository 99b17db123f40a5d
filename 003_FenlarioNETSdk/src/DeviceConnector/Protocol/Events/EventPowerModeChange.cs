/*
 * A suspend or a resume, with PowerMode read by its name.
 */
namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

public class EventPowerModeChange : EventBase
{
    public PowerMode PowerMode { get; set; }
}

public enum PowerMode
{
    Suspend,
    Resume
}
