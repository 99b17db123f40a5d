/*
 * The shape of one HID report: its transport, its usage and its bytes.
 */
namespace Fenlario.NET.Sdk.Comm.Hid;

public interface IReport
{
    TransportId TransportId { get; }
    Usage Usage { get; }
    byte[] Data { get; }
}
