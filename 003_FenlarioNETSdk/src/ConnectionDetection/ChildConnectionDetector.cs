/*
 * Watches a dongle's GNP event stream for attach packets and turns each one into a child
 * connection event, while also reporting when the first child scan is roughly done. The
 * constructor builds one shared pipeline: attach packets go to TryCreateConnectionEvent, and its
 * null results (mobile addresses or failed creations) are filtered out of ConnectionEvents.
 * InitialScanComplete asks DongleDiscovery whether the dongle has a child; if it does, it waits
 * for the first child creation or a timeout. The scan stream starts in the constructor, and its
 * subscription is disposed on the parent's first disconnect.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.ConnectionDetection;

internal class ChildConnectionDetector : IConnectionDetector
{
    /// <summary>
    /// Passed to DongleDiscovery.HasChildDevice together with the parent event.
    /// </summary>
    private static readonly TimeSpan ChildDiscoveryPatience = TimeSpan.FromMilliseconds(1000);
    /// <summary>
    /// Upper bound on waiting for the first child creation once the dongle reports a child; on
    /// expiry a null is emitted instead, so the scan still finishes.
    /// </summary>
    private static readonly TimeSpan InitialChildDetectionTimeout = TimeSpan.FromSeconds(3);
    private readonly IConnectionEventFactory connectionEventFactory;
    private readonly IConnectionFactory connectionFactory;
    private readonly ILogger logger;
    private readonly IConnectionEvent parentEvent;

    public ChildConnectionDetector(IConnectionEvent parentEvent,
        ILogger logger,
        IConnectionEventFactory connectionEventFactory,
        IConnectionFactory connectionFactory)
    {
        this.parentEvent = parentEvent;
        this.logger = logger;
        this.connectionEventFactory = connectionEventFactory;
        this.connectionFactory = connectionFactory;

        var gnp = parentEvent.Connection.GetChannel<IGnpCommunicationChannel>();

        // TakeUntil ends the stream when the parent disconnects. SelectMany runs one async
        // creation per attach packet, so several can be in flight at once. Share lets
        // ConnectionEvents and the scan wait use one upstream subscription while both are
        // subscribed, so an attach is not turned into two connections.
        var childCreations = gnp.Events
            .TakeUntil(parentEvent.Connection.OnDisconnect) // just to be certain
            .Where(p => p.Subcommand == DeviceSubcommand.AttachEvent) // subsribe to new connections
            .SelectMany(TryCreateConnectionEvent) // can return new async call
            .Share();

        // Nulls from mobile addresses or failed creations are dropped here.
        ConnectionEvents = childCreations.WhereNotNull().Share();

        // Stream to detect when child device detection should be considered (roughly) complete. This is not exact and
        // that's OK because the process is best effort only.
        var initialScanComplete =
            DongleDiscovery
                .HasChildDevice(parentEvent, ChildDiscoveryPatience)
                .ToObservable()
                // If the dongle reports a child device, wait for the first child announcement, but give up after a
                // timeout.
                .SelectMany(hasChild =>
                {
                    // With no child reported, a single null is emitted so the scan finishes at
                    // once instead of waiting for the timeout.
                    if (!hasChild)
                    {
                        return Observable.Return<IConnectionEvent>(null);
                    }

                    // The first creation result may itself be null if that creation failed;
                    // FirstOrDefaultAsync also yields null if the stream ends first, for example
                    // on parent disconnect.
                    var childSendAnnouncementIfAny = childCreations
                        .FirstOrDefaultAsync()
                        .Timeout(InitialChildDetectionTimeout, Observable.Return<IConnectionEvent>(null));

                    return childSendAnnouncementIfAny;
                })
                .Noop()
                .Replay(1);

        InitialScanComplete = initialScanComplete;

        // Connecting here starts the scan now rather than on first subscription; Replay(1) keeps
        // the last value for subscribers that arrive later.
        var subscription = initialScanComplete.Connect();
        // Only the first disconnect matters; it stops the scan if it is still running.
        _ = parentEvent.Connection.OnDisconnect.Take(1).Subscribe(_ => subscription?.Dispose());
    }

    public IObservable<IConnectionEvent> ConnectionEvents { get; }
    public IObservable<Unit> InitialScanComplete { get; }

    /// <summary>
    /// Returns null instead of throwing, because an exception inside the SelectMany would end the
    /// shared stream for every later attach. The child address is read from the second data byte of
    /// the attach packet.
    /// </summary>
    private async Task<IConnectionEvent> TryCreateConnectionEvent(Packet packet)
    {
        try
        {
            var address = Address.Get(packet.Data[1]);
            if (address == Address.Mobile)
            {
                // Mobile devices are not real child devices
                return null;
            }

            // The connection is created first and its event is built from it, carrying the
            // parent's Vid.
            var connection = await connectionFactory.CreateChildConnection(parentEvent.Connection, address);

            return await connectionEventFactory.CreateFrom(connection, address, parentEvent.Vid);
        }
        catch (DeviceDisconnectedException)
        {
            // A disconnect during setup is an expected race, so it is logged at info level rather
            // than as an error.
            logger.Info("A child device was connected, but it disconnected before a connection could be established");
            return null;
        }
        catch (Exception exception)
        {
            logger.Error(exception, "A child device was connected, but a connection could not be established");
            return null;
        }
    }
}
