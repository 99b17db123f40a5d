/*
 * Signals that a child device behind a parent connection has gone away. Disconnect fires on
 * whichever of three sources emits first: the parent disconnecting, a detach packet for this
 * child's address, or the system suspending. It sets IsDisconnected when its value passes and
 * replays that value to later subscribers.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.ConnectionDetection;

internal sealed class ChildConnectionDisconnectMonitor : IDisconnectMonitor
{
    public ChildConnectionDisconnectMonitor(IConnectionInternal parentConnection,
        IPowerModeChangeDetector powerModeChangeDetector,
        Address childAddress)
    {
        // The second data byte of a detach packet is compared with the child's id, the same byte
        // ChildConnectionDetector reads from attach packets.
        var childDetachEvent = parentConnection.GetChannel<IGnpCommunicationChannel>().Events
            .Where(packet => packet.Subcommand == DeviceSubcommand.DetachEvent &&
                             packet.Data[1] == childAddress.Id)
            .Noop();

        // Amb follows only the first source to emit and drops the other two from then on.
        Disconnect = Observable.Amb(parentConnection.OnDisconnect, childDetachEvent,
                powerModeChangeDetector.WhenIsSuspended)
            .Do(_ => IsDisconnected = true)
            .ShareReplayHot(1);
    }

    public bool IsDisconnected { get; private set; }

    public IObservable<Unit> Disconnect { get; }
}
