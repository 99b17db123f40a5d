/*
 * Describes a physical device by identity, name, USB vendor and product ids and serial number. Its
 * connections are exposed in three ways: as added and removed streams, as a stream of whole lists,
 * and as the CurrentConnections snapshot.
 */
using System;
using System.Collections.Generic;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Core.Types
{
    public interface IDevice : IDisconnectable
    {
        IDeviceId Id { get; }
        string Name { get; }
        int VendorId { get; }
        int ProductId { get; }
        string SerialNumber { get; }
        DeviceType Type { get; }
        IObservable<IConnection> ConnectionAdded { get; }
        IObservable<IConnection> ConnectionRemoved { get; }
        IObservable<List<IConnection>> ConnectionList { get; }
        List<IConnection> CurrentConnections { get; }
    }
}
