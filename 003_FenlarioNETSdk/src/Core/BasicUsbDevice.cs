/*
 * Models a plain USB device that owns exactly one connection, links itself to that connection when
 * built, and derives all of its connection streams from that connection's disconnect signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Core
{
    internal class BasicUsbDevice : IDevice, IDisconnectable
    {
        private const int FenlarioVendorId = 2830;

        private readonly IConnectionInternal connection;

        public BasicUsbDevice(IDeviceId id, IConnectionInternal connection, int vendorId, int productId, string name)
        {
            Id = id;
            this.connection = connection;
            VendorId = vendorId;
            ProductId = productId;
            Name = name;

            // Per Connection.SetDevice, this throws if the connection is already linked to a
            // different device.
            connection.SetDevice(this);
        }

        public string Name { get; }
        public int VendorId { get; }
        public int ProductId { get; }

        public IDeviceId Id { get; }

        public string SerialNumber => string.Empty;

        /// <summary>
        /// Devices whose vendor id equals FenlarioVendorId are typed AnyGn, all others Any.
        /// </summary>
        public DeviceType Type => VendorId == FenlarioVendorId ? DeviceType.AnyGn : DeviceType.Any;
        public IObservable<IConnection> ConnectionAdded => Observable.Never<IConnection>();
        /// <summary>
        /// No connection is ever added; the single connection is reported removed on its first
        /// disconnect, and the stream then completes.
        /// </summary>
        public IObservable<IConnection> ConnectionRemoved => connection.OnDisconnect.Select(_ => (IConnection)connection).Take(1);

        public IObservable<List<IConnection>> ConnectionList => connection.OnDisconnect.Select(_ => new List<IConnection>());
        public List<IConnection> CurrentConnections => IsConnected
            ? new List<IConnection>() { (IConnection)connection }
            : new List<IConnection>();
        public IObservable<Unit> OnDisconnect => connection.OnDisconnect;
        public bool IsConnected => connection.IsConnected;

        public bool IsEqual(IDisconnectable obj) => Equals(obj);

        /// <summary>
        /// Reference identity: instances are equal only when they are the same object.
        /// </summary>
        public bool Equals(IDisconnectable other) => this == other;
    }
}
