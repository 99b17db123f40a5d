/*
 * Merges root device detection with child detection behind dongles. Root events for GNP-capable
 * dongles are split at the root's scan completion: earlier ones get child detectors whose scans
 * count toward InitialScanComplete, while later ones get detectors whose events are merged but not
 * waited for. Every root and child event is merged into ConnectionEvents, and each one is passed
 * to DongleDiscovery.SendGnpAttachEvent.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.ConnectionDetection;

internal class ConnectionDetector : IConnectionDetector
{
    public ConnectionDetector(IConnectionDetector rootConnectionDetector,
        IChildConnectionDetectorFactory childConnectionDetectorFactory)
    {
        var (rootsWithPotentialChildren, lateRootsWithPotentialChildren) = rootConnectionDetector
            .ConnectionEvents
            .Where(CanHaveChildConnections)
            .SplitAt(rootConnectionDetector.InitialScanComplete);

        var childDetectors = rootsWithPotentialChildren
            .Select(parent => childConnectionDetectorFactory.CreateDetectorForParent(parent))
            .Share();

        // LastOrDefaultAsync emits only once the merged root and early child scan streams have
        // completed, so consumers wait for all of them.
        InitialScanComplete = Observable
            .Merge(rootConnectionDetector.InitialScanComplete,
                Observable.Merge(childDetectors.Select(d => d.InitialScanComplete)))
            .LastOrDefaultAsync()
            .StartReplay(1);


        var childConnections = Observable.Merge(childDetectors.Select(d => d.ConnectionEvents));
        // Late dongles get detectors too, but their scan completion is ignored.
        var lateConnections = Observable.Merge(lateRootsWithPotentialChildren
            .Select(parent => childConnectionDetectorFactory.CreateDetectorForParent(parent).ConnectionEvents));

        ConnectionEvents = Observable.Merge(rootConnectionDetector.ConnectionEvents,
                childConnections,
                lateConnections)
            .Do(evt => DongleDiscovery.SendGnpAttachEvent(evt))
            .Share();
    }

    public IObservable<IConnectionEvent> ConnectionEvents { get; }
    public IObservable<Unit> InitialScanComplete { get; }

    /// <summary>
    /// Only dongles that support GNP are given child detectors.
    /// </summary>
    private bool CanHaveChildConnections(IConnectionEvent connectionEvent)
    {
        return connectionEvent.DeviceType == DeviceType.Dongle &&
               connectionEvent.Connection.SupportsGnp();
    }
}
