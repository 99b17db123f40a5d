/*
 * Builds device objects from connection events and tracks each device's live connections.
 * DeviceDetector computes a device ID for every root or dongle-routed connection event and groups
 * events by that ID. It creates a device only for groups whose ID is not yet in its
 * DeviceCollection, and devices found before the initial scan completes are emitted ahead of later
 * ones. A device whose events support GNP receives its group's events as a connection source and
 * records each connection in a shared dictionary. It reports additions, removals, the current
 * list, and a single disconnect once the dictionary empties, which also ends its subscription to
 * the source.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Fenlario.NET.Sdk.ConnectionDetection;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Core
{
    /// <summary>
    /// All public streams are derived from one connection source in the constructor.
    /// </summary>
    internal class Device : IDevice
    {
        /// <summary>
        /// Signalled once the last connection is removed; TakeUntil on the source listens to it, so
        /// no connection is accepted after disconnect.
        /// </summary>
        private readonly Subject<Unit> disconnectSubject = new Subject<Unit>();
        /// <summary>
        /// Keyed by connection ID; written only by the TryAdd and TryRemove steps in the
        /// constructor, and read by CurrentConnections and IsConnected.
        /// </summary>
        private readonly ConcurrentDictionary<IConnectionId, IConnection> connections = new ConcurrentDictionary<IConnectionId, IConnection>();
        /// <summary>
        /// Kept from Connect; disposing it would detach the published source.
        /// </summary>
        private readonly IDisposable connectionSourceSubscription;

        public IDeviceId Id { get; }
        public string Name { get; }
        public int VendorId { get; }
        public int ProductId { get; }
        public string SerialNumber { get; }
        public DeviceType Type { get; }

        public IObservable<IConnection> ConnectionAdded { get; }
        public IObservable<IConnection> ConnectionRemoved { get; }
        
        public IObservable<List<IConnection>> ConnectionList { get; }
        
        /// <summary>
        /// Snapshot taken at call time; later additions or removals don't change the returned list.
        /// </summary>
        public List<IConnection> CurrentConnections => connections.Values.ToList();

        public IObservable<Unit> OnDisconnect { get; }

        /// <summary>
        /// False when there are no connections, since Any over an empty list is false.
        /// </summary>
        public bool IsConnected => CurrentConnections.Any(connection => connection.IsConnected);

        public Device(
            DeviceId id,
            int vendorId,
            int productId,
            string serialNumber,
            string name,
            DeviceType type,
            IObservable<IConnectionInternal> source,
            ILogger logger)
        {
            Id = id;
            Name = name;
            VendorId = vendorId;
            ProductId = productId;
            SerialNumber = serialNumber;
            Type = type;

            // Publish makes the TryAdd and SetDevice side effects run once per incoming
            // connection, however many observers the derived streams attach.
            var connectionSource = source
                .TakeUntil(disconnectSubject) // Unsubscribe when device has been disconnected
                .Where(newConnection => connections.TryAdd(newConnection.Id, newConnection)) // Don't yield duplicate connections
                .Do(connection =>
                {
                    // A failure in SetDevice is logged and swallowed, so the connection stays
                    // registered and is still emitted as added.
                    try
                    {
                        connection.SetDevice(this);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, "Failed to set device on connection.");
                    }
                })
                .Publish();

            // Observers that subscribe after Connect miss connections already emitted;
            // CurrentConnections gives the present state.
            ConnectionAdded = connectionSource;

            // Each added connection is watched for its first disconnect; TryRemove yields null if
            // the ID is already gone and that null is dropped, so a connection is reported removed
            // at most once per add.
            ConnectionRemoved = ConnectionAdded
                .SelectMany(c => c.OnDisconnect.Take(1).Select(_ => c)) // Listen for when a connection disconnects
                .Select(c => connections.TryRemove(c.Id, out IConnection value) ? value : null) // Remove and return the connection
                .WhereNotNull()
                .ShareHot(); // Removing a connection is a side-effect that should only happen once

            // Every add or remove emits a fresh snapshot, e.g. two adds then one remove yield
            // lists of 1, 2 and 1 items.
            ConnectionList = ConnectionAdded.Merge(ConnectionRemoved)
                .Select(_ => CurrentConnections)
                .ShareReplayHot(1); // Latest connection added or removed trigger

            // Fires only when a removal leaves the dictionary empty, e.g. with A and B connected,
            // A dropping emits nothing and B dropping fires; Take(1) limits it to one event and
            // the Do ends the source through disconnectSubject.
            OnDisconnect = ConnectionRemoved
                .Where(_ => connections.IsEmpty) // Last connection disconnected
                .Take(1)
                .Noop()
                .Do(_ => disconnectSubject.OnNext(Unit.Default))
                .ShareReplayHot(1); // Allow multiple observers

            // Called last so every derived stream above is built before any connection flows
            // through the published source.
            connectionSourceSubscription = connectionSource.Connect();
        }

        /// <summary>
        /// Both equality methods treat any IDevice with an equal Id as the same device, whatever
        /// its concrete type.
        /// </summary>
        public bool Equals(IDisconnectable obj)
        {
            return IsEqual(obj);
        }

        public bool IsEqual(IDisconnectable obj)
        {
            return obj is IDevice device && Id.Equals(device.Id);
        }
        
        public override string ToString()
        {
#pragma warning disable CA1305 // Specify IFormatProvider (various formatters)
            // Vendor and product IDs print as four-digit hex, e.g. 0x1A becomes 0x001A.
            return $"{{ (Id: {Id}), (Name: {Name}), (Type: {Type}), " +
                   $"(ProductId: 0x{ProductId:X4}), (SerialNumber: {SerialNumber}), (VendorId: 0x{VendorId:X4}) }}";
#pragma warning restore CA1305 // Specify IFormatProvider
        }
    }

    /// <summary>
    /// Exposes the observable collection and adds an ID lookup over its current snapshot.
    /// </summary>
    internal class DeviceCollection : IDisposable
    {
        public IObservableCollection<IDevice> DeviceObservables { get; }

        /// <summary>
        /// Read on each access, so Contains checks the collection's state at that moment.
        /// </summary>
        private IEnumerable<IDevice> Devices => DeviceObservables.GetValue();

        public DeviceCollection(IObservable<IDevice> source, ILogger logger = null)
        {
            DeviceObservables = new ObservableCollection<IDevice>(source, logger);
        }

        public bool Contains(IDeviceId deviceId)
        {
            // Linear scan using the ID type's own Equals.
            return Devices.Any(d => d.Id.Equals(deviceId));
        }

        public void Dispose()
        {
            DeviceObservables.Dispose();
        }
    }

    /// <summary>
    /// Turns connection events into devices and exposes them as an observable collection.
    /// </summary>
    internal sealed class DeviceDetector : IDeviceDetector
    
    {
        private readonly DeviceCollection deviceCollection;
        private readonly ILogger logger;

        public DeviceDetector(IConnectionDetector connectionDetector, ILogger logger)
        {
            this.logger = logger;

            // Events that are neither root connections nor routed through a dongle are dropped
            // before grouping, so they never create a device.
            var newDeviceConnectionsGroup = connectionDetector.ConnectionEvents
                .Select(connectionEvent => new { connectionEvent, deviceId = CreateDeviceId(connectionEvent) })
                .Where(a => a.connectionEvent.IsRootConnection || a.connectionEvent.IsConnectedThroughDongle)
                .GroupBy(a => a.deviceId, a => a.connectionEvent);

            // Outputs only new devices
            var newDevices = newDeviceConnectionsGroup
                .SelectMany(connectionGroup =>
                    connectionGroup
                        .Where(_ => !deviceCollection.Contains(connectionGroup.Key))
                        .Select(evt => CreateDevice(connectionGroup.Key, evt, connectionGroup))
                        .Do(LogNewDevice)); // Log creation of new device

            // Splits the new devices at the detector's InitialScanComplete signal into an initial
            // part (Item1) and the rest (Item2).
            var splitNewDevicesFromScan = newDevices.SplitAt(connectionDetector.InitialScanComplete);
            // Shared because it is subscribed twice, by the Concat below and by
            // InitialScanComplete.
            var initialDevicesObservable = splitNewDevicesFromScan.Item1.Share();
            var changeDetectedDevicesObservable = splitNewDevicesFromScan.Item2;

            // Concat subscribes to the later part only after the initial part completes, so
            // initial devices enter the collection first; the Contains check above reads this
            // field when events arrive, after this assignment.
            deviceCollection = new DeviceCollection(Observable.Concat(initialDevicesObservable, changeDetectedDevicesObservable), logger);

            // LastOrDefaultAsync emits once when the initial part completes, even if it produced
            // no device.
            InitialScanComplete = initialDevicesObservable
                .LastOrDefaultAsync()
                .Noop()
                .StartReplay(1);
        }

        public IObservable<Unit> InitialScanComplete { get; }

        public IObservable<IDevice> ItemAdded => deviceCollection.DeviceObservables.ItemAdded;

        public IObservable<IDevice> ItemRemoved => deviceCollection.DeviceObservables.ItemRemoved;

        public IObservable<List<IDevice>> ItemList => deviceCollection.DeviceObservables.ItemList;

        public List<IDevice> GetValue()
        {
            return deviceCollection.DeviceObservables.GetValue();
        }

        private static IDeviceId CreateDeviceId(IConnectionEvent connectionEvent)
        {
            // Events that support GNP get an ID from vendor ID plus all serial numbers; others get
            // an ID from their transport.
            return connectionEvent.SupportsGnp()
                ? (IDeviceId) new DeviceId(connectionEvent.Vid, connectionEvent.SerialNumbers.ToArray())
                : new TransportDeviceId(connectionEvent.TransportId);
        }

        /// <summary>
        /// Any ID type other than the two handled throws UnexpectedException.
        /// </summary>
        private IDevice CreateDevice(IDeviceId newDeviceId, IConnectionEvent initialEvent, IObservable<IConnectionEvent> deviceConnectionEvents)
        {
            switch (newDeviceId)
            {
                case TransportDeviceId transportDeviceId:
                {
                    return CreateBasicUsbDevice(transportDeviceId, initialEvent);
                }
                case DeviceId gnpDeviceId:
                    return CreateGnpDevice(gnpDeviceId, initialEvent, deviceConnectionEvents);
                default:
                    throw new UnexpectedException("Unknown Device ID type");
            }
        }

        private void LogNewDevice(IDevice device)
        {
            logger.Write($"New device detected: '{device.Name}' with ID {device.Id}", LogLevel.Info, StackLayer.NetLib);
        }

        private static BasicUsbDevice CreateBasicUsbDevice(TransportDeviceId deviceId, IConnectionEvent initialEvent)
        {
            // A basic USB device gets only the triggering event's connection, with no stream of
            // later connections.
            return new BasicUsbDevice(deviceId, initialEvent.Connection, initialEvent.Vid, initialEvent.Pid, initialEvent.Name);
        }

        private Device CreateGnpDevice(DeviceId deviceId, IConnectionEvent initialEvent, IObservable<IConnectionEvent> deviceConnectionEvents)
        {
            // StartWith puts the triggering event first, so it becomes the device's first
            // connection ahead of later events in the same group.
            var connectionEvents = deviceConnectionEvents
                .StartWith(initialEvent)
                .Select(evt => evt.Connection);

            // The triggering event's first serial number becomes the device's SerialNumber.
            var device = new Device(deviceId, initialEvent.Vid, initialEvent.Pid, initialEvent.SerialNumbers[0], initialEvent.Name, initialEvent.DeviceType, connectionEvents, logger);

            return device;
        }

        public void Dispose()
        {
            deviceCollection.Dispose();
        }
    }
}
