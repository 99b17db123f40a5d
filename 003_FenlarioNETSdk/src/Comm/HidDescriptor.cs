/*
 * Holds the usages a device declares, built from an attach event, and answers lookups by usage
 * page, usage and report type. Find yields the first matching entry or null, and HidChannel uses
 * that entry to choose how to filter input.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.GNP.Types;

namespace Fenlario.NET.Sdk.Comm;

internal class HidDescriptor : IEnumerable<HidUsage>
{
    private readonly IReadOnlyList<HidUsage> supportedUsages;

    public HidDescriptor(IReadOnlyList<HidUsage> supportedUsages)
    {
        this.supportedUsages = supportedUsages;
    }

    public static HidDescriptor From(EventAttach attach)
    {
        return new HidDescriptor(attach.Descriptor
            .Select(HidUsage.Deserialize)
            .ToList());
    }

    internal HidUsage Find(int usagePage, int usage, ReportType type)
    {
        return this.supportedUsages.FirstOrDefault(d =>
            d.UsagePage == usagePage && d.Usage == usage && d.ReportType == type);
    }

    public bool SupportsGnp()
    {
        // GNP counts as supported only if the device declares an Output entry for the GNP page's
        // Data usage.
        return Find((int)GnUsagePage.GnProtocol, (int)GnUsage.Data, ReportType.Output) != null;
    }

    public IEnumerator<HidUsage> GetEnumerator()
    {
        return this.supportedUsages.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
