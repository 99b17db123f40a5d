namespace Fenlario.NET.Sdk.Core.Types;

/// <summary>A way to talk to a device over one of its connections (HID, GNP).</summary>
public interface ICommunicationChannel
{
    string Description { get; }
}
