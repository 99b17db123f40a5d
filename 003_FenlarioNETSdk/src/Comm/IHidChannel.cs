/*
 * Raw HID access to a transport: its descriptor, an input stream, output reports, and feature
 * reads and one-byte feature writes, each addressed by usage page and usage.
 */
namespace Fenlario.NET.Sdk.Comm;

/// <summary>Raw HID access to one transport.</summary>
internal interface IHidChannel
{
    HidDescriptor Descriptor { get; }
    IObservable<HidReport> Input { get; }
    void Output(int usagePage, int usage, byte[] values);
    IObservable<int> GetFeatureReport(int usagePage, int usage);
    void SetFeatureReport(int usagePage, int usage, byte value);
    HidUsage FindDescriptor(int usagePage, int usage, ReportType type);
}
