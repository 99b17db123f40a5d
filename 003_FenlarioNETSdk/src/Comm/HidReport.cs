/*
 * Internal snapshot of one HID input event, copied field by field from the connector event;
 * HidChannel filters and caches these by usage page and usage.
 */
using System.Text;
using Fenlario.NET.Sdk.GNP.Types;
using EventHidInput = Fenlario.NET.Sdk.DeviceConnector.Protocol.Events.EventHidInput;

namespace Fenlario.NET.Sdk.Comm;

internal class HidReport
{
    public TransportId Id { get; internal set; }
    public int UsagePage { get; internal set; }
    public int Usage { get; internal set; }
    public byte[] Values { get; internal set; }

    internal static HidReport Deserialize(EventHidInput inputEvt)
    {
        return new HidReport
        {
            Id = new TransportId((inputEvt.Id)),
            UsagePage = inputEvt.UsagePage,
            Usage = inputEvt.Usage,
            Values = inputEvt.Value
        };
    }

    /// <summary>
    /// True only for the GNP page's Data usage carrying more than one byte.
    /// </summary>
    public bool IsGnProtocol => this.UsagePage == (int)GnUsagePage.GnProtocol && this.Usage == (int)GnUsage.Data && this.Values.Length>1;

    public override string ToString()
    {
        var builder = new StringBuilder();

        // Bytes become two-digit uppercase hex joined by dashes, e.g. {0x0A, 0xFF} gives 0A-FF.
        for (var i = 0; i < this.Values.Length; i++)
        {
            builder.Append(this.Values[i].ToString("X2"));
            if (i != this.Values.Length - 1)
                builder.Append("-");
        }

        return $"HidReport:\nId: {Id}, UsagePage: {UsagePage}, Usage: {Usage}" +
               $",\nValues: {builder.ToString()}\n";
    }
}
