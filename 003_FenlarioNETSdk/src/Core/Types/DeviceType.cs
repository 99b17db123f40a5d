namespace Fenlario.NET.Sdk.Core.Types;

/// <summary>The kind of a device; sent as one byte in GNP payloads.</summary>
public enum DeviceType : byte
{
    Any = 0x00,
    AnyGn = 0x01,
    Pc = 0x02,
    Headset = 0x03,
    Dongle = 0x04,
    Video = 0x05,
    Other = 0x06
}
