/*
 * Per-device HID channel over the shared transport. Input events are taken from the transport's
 * stream, kept only for this device, checked against the device's descriptor and passed through
 * change filters before being published. Output and feature requests go back to the transport as
 * actions tagged with this device's id. The absolute-value filter and the caching step share
 * cachedSignals, so whether a report passes depends on the last report that passed for the same
 * usage pair.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.GNP.Types;
using HidDescriptor = Fenlario.NET.Sdk.Comm.HidDescriptor;
using Fenlario.NET.Sdk.ToolsAndHelpers;
using Fenlario.NET.Sdk.Utilities;

namespace Fenlario.NET.Sdk.Comm;

internal class HidChannel : IHidChannel
{
    private readonly string transportId;
    private readonly ITransport transport;
    public HidDescriptor Descriptor { get; }
    public IObservable<HidReport> Input { get; }

    /// <summary>
    /// Last delivered byte array per (usage page, usage); written by the Do step and read only by
    /// FilterAbsoluteSignals.
    /// </summary>
    private readonly Dictionary<(int usagePage, int usage), byte[]> cachedSignals = new();


    public HidChannel(IConnectionId connectionId, IObservable<Unit> onDisconnect, HidDescriptor descriptor,
        ITransport transport, ILogger logger)
    {
        this.transportId = connectionId.TransportId;
        this.transport = transport;
        Descriptor = descriptor;

        // Share makes the filter and cache steps run once per event however many subscribers there
        // are, so the cache sees each report once; TakeUntil completes the stream on disconnect.
        Input = transport.DeviceConnectorEvents
            .OfType<EventHidInput>()
            .Where(x =>
            {
                return x.Id == transportId;
            })
            .Select(HidReport.Deserialize)
            .Where(hidReport =>
            {
                var descriptor = FindDescriptor(hidReport.UsagePage, hidReport.Usage, ReportType.Input);
                if (descriptor is null)
                {
                    logger?.Write(
                        $"Unable to find HidValueType in descriptor for UsagePage: {hidReport.UsagePage.ToString("X4", CultureInfo.InvariantCulture)} and Usage: {hidReport.Usage.ToString("X4", CultureInfo.InvariantCulture)}",
                        LogLevel.Error);
                    return false;
                }

                // The checks run in order. A relative usage passes only with a nonzero first byte,
                // and an absolute usage passes only when its bytes differ from the cached value.
                // Anything failing both still passes if it is on the GNP usage page.
                return FilterRelativeSignals(hidReport, descriptor)
                       || FilterAbsoluteSignals(hidReport, descriptor)
                       || FilterInGnpPackets(hidReport);
            })
            .Do(filteredHidReport =>
            {
                // Caching after filtering means comparison is against the last value delivered,
                // not the last received: absolute values 5, 5, 6 deliver 5 then 6.
                cachedSignals[(filteredHidReport.UsagePage, filteredHidReport.Usage)] = filteredHidReport.Values;
            })
            .TakeUntil(onDisconnect)
            .Share();
    }

    public void Output(int usagePage, int usage, byte[] values)
    {
        var action = new ActionHidOutput
        {
            Id = transportId,
            UsagePage = usagePage,
            Usage = usage,
            Value = values
        };
        this.transport.WriteAction(action);
    }

    public IObservable<int> GetFeatureReport(int usagePage, int usage)
    {
        // The fresh token ties exactly one response event to this request, so concurrent requests
        // for the same usage cannot take each other's replies.
        var token = Guid.NewGuid().ToString();
        var action = new ActionRequestHidFeature
        {
            Id = transportId,
            Token = token,
            UsagePage = usagePage,
            Usage = usage
        };
        var result = transport.DeviceConnectorEvents
            .OfType<EventResponseHidFeature>()
            .Where(e => e.Token == token)
            .Select(e => e.Value)
            .Take(1)
            .ShareLastHot();
        transport.WriteAction(action);
        return result;
    }

    public void SetFeatureReport(int usagePage, int usage, byte value)
    {
        var action = new ActionSetHidFeature
        {
            Id = transportId,
            UsagePage = usagePage,
            Usage = usage,
            Value = value,
        };

        this.transport.WriteAction(action);
    }


    public HidUsage FindDescriptor(int usagePage, int usage, ReportType type)
    {
        return this.Descriptor.Find(usagePage:usagePage, usage:usage, type: type);
    }


    private static bool FilterRelativeSignals(HidReport report, HidUsage descriptor)
    {
        if (descriptor.HidValueType != HidValueType.Relative)
            return false;

        return report.Values[0] != 0;
    }
    private bool FilterAbsoluteSignals(HidReport report, HidUsage descriptor)
    {
        if (descriptor.HidValueType != HidValueType.Absolute)
            return false;

        return !this.cachedSignals.TryGetValue((report.UsagePage, report.Usage), out var cachedSignal) ||  
               !cachedSignal.SequenceEqual(report.Values);
    }

    private static bool FilterInGnpPackets(HidReport report)
    {
        if (report.UsagePage == (int)GnUsagePage.GnProtocol)
        {
            return true;
        }

        return false;
    }
}
