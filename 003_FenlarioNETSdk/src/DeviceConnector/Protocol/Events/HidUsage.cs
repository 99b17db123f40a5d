using Fenlario.NET.Sdk.Comm;

namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

/// <summary>One usage of a transport's HID descriptor; <see cref="ReportSize"/> is in bytes.</summary>
public class HidUsage
{
    public int UsagePage { get; set; }
    public int Usage { get; set; }
    public ReportType ReportType { get; set; }
    public HidValueType HidValueType { get; set; }
    public int ReportSize { get; set; }
}
