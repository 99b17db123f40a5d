/*
 * Adapts the lower-level HID channel to the public Report type, re-mapping each HidReport from its
 * filtered input stream and looking up a Usage from the report's usage page and usage numbers.
 */
using System;
using Observable = System.Reactive.Linq.Observable;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Comm.Hid;

internal class HidChannel : IHidChannel
{
    public HidChannel(Comm.IHidChannel hidChannel)
    {
        InputReports = Observable.Select(hidChannel.Input, r => new Report(r.Id, Usage.Get(r.UsagePage, r.Usage), r.Values));
    }

    public string Description => "HID";
    public IObservable<Report> InputReports { get; }
}
