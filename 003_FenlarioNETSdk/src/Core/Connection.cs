/*
 * Represents a root or child connection to a device. It combines an id, a HID channel, a
 * disconnect monitor and a channel collection, and forwards all channel lookups to that
 * collection. Connected state and the disconnect stream both come from the monitor. The device is
 * attached afterwards through SetDevice. The two factory methods build root connections from a
 * transport id and child connections that reuse their parent's HID channel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.ConnectionDetection;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Core
{
    internal class Connection : IConnectionInternal, IChannelCollection
    {
        private readonly IDisconnectMonitor disconnectMonitor;
        private readonly IChannelCollection channels;

        public ConnectionType Type { get; }
        public IConnectionId Id { get; }
        public IHidChannel HidChannel { get; }
        public IConnection ParentConnection { get; }
        public DeviceType DeviceType { get; }

        public IObservable<System.Reactive.Unit> OnDisconnect => disconnectMonitor.Disconnect;

        public IDevice Device { get; private set; }

        public bool IsConnected => !disconnectMonitor.IsDisconnected;

        internal Connection(IConnectionId id,
                 ConnectionType type,
                 IHidChannel hidChannel,
                 IDisconnectMonitor disconnectMonitor,
                 IConnection parentConnection,
                IChannelCollection channels,
                DeviceType deviceType
                )
        {
            Id = id;
            Type = type;
            HidChannel = hidChannel;
            this.disconnectMonitor = disconnectMonitor;
            ParentConnection = parentConnection;
            this.channels = channels;
            DeviceType = deviceType;
        }

        public void SetDevice(IDevice device)
        {
            // A connection links to one device: linking the same device again is allowed, but a
            // different one throws.
            if (Device != null && Device != device)
                throw new UnexpectedException($"Connection (ID {Id}) already has had its device (ID {Device.Id}) linked.");

            Device = device;
        }

        public bool Equals(IDisconnectable obj) => IsEqual(obj);

        /// <summary>
        /// Connections are equal when their ids are equal; anything that isn't an IConnection is
        /// unequal.
        /// </summary>
        public bool IsEqual(IDisconnectable obj)
        {
            return obj is IConnection connection
            && Id.Equals(connection.Id);
        }

        public override string ToString()
        {
            // Produces, for example, "{ (Id: R), (Device.Id: D), (Type: T) }", with the parent's
            // string nested inside when there is a parent; Device.Id stays blank until a device is
            // linked.
            var str = $"{{ (Id: {Id}), (Device.Id: {this.Device?.Id}), (Type: {Type})";

            if (ParentConnection != null)
                str += $", (ParentConnection: {ParentConnection})";

            str += " }";

            return str;
        }

        public bool HasChannel<T>() where T : ICommunicationChannel => channels.HasChannel<T>();
        public T GetChannel<T>() where T : ICommunicationChannel => channels.GetChannel<T>();
        public bool TryGetChannel<T>(out T channel) where T : ICommunicationChannel => channels.TryGetChannel(out channel);

        public IEnumerator<ICommunicationChannel> GetEnumerator() => channels.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public static IConnectionInternal CreateChild(
            IConnectionInternal parent,
            Address address,
            IDisconnectMonitor disconnectMonitor,
            ChannelCollection channels,
            DeviceType deviceType)
        {
            // The cast requires the parent to have a root id, so children can only hang off root
            // connections; a child parent would throw InvalidCastException. The child is Indirect
            // and shares the parent's HID channel.
            return new Connection(
                new ChildConnectionId((RootConnectionId)parent.Id, address),
                ConnectionType.Indirect,
                parent.HidChannel,
                disconnectMonitor,
                parent,
                channels,
                deviceType);
        }

        public static IConnectionInternal CreateRoot(
            string transportId,
            ConnectionType type,
            IDisconnectMonitor disconnectMonitor,
            IHidChannel hidChannel,
            ChannelCollection channels,
            DeviceType deviceType)
        {
            // Root connections have no parent, and their id comes from the transport id alone.
            return new Connection(
                new RootConnectionId(transportId),
                type,
                hidChannel,
                disconnectMonitor,
                parentConnection: null,
                channels,
                deviceType);
        }
    }
}
