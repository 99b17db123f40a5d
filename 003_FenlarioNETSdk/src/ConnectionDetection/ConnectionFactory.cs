/*
 * Builds connection objects for root devices reported by the transport and for child devices
 * reached through a parent's HID channel. For a root, it wraps a HID channel, adds GNP channels
 * when the attach event or descriptor indicates GNP, probes for the preferred address and device
 * type, and filters and remaps packets for dongles. For a child, it builds a GNP channel over the
 * parent's HID channel, drops packets from the base address and reads the device type from the
 * child. Both paths pass their channels and a disconnect monitor to Core.Connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Comm.Hid;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.GNP.PacketTransforms;
using Fenlario.NET.Sdk.GNP.Serialization;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.ConnectionDetection;

internal class ConnectionFactory : IConnectionFactory
{
    /// <summary>
    /// A root keeps this type when it has no GNP channel to probe.
    /// </summary>
    private const DeviceType DefaultDeviceType = DeviceType.Any;
    private readonly IGnpAddressProbe gnpAddressProbe;
    private readonly IGnpChannelFactory gnpChannelFactory;
    private readonly ILogger logger;
    private readonly IPowerModeChangeDetector powerModeChangeDetector;
    private readonly ITransport transport;

    public ConnectionFactory(ILogger logger,
        ITransport transport,
        IGnpChannelFactory gnpChannelFactory,
        IPowerModeChangeDetector powerModeChangeDetector,
        IGnpAddressProbe gnpAddressProbe)
    {
        this.logger = logger;
        this.transport = transport;
        this.gnpChannelFactory = gnpChannelFactory;
        this.powerModeChangeDetector = powerModeChangeDetector;
        this.gnpAddressProbe = gnpAddressProbe;
    }

    public async Task<IConnectionInternal> CreateConnection(EventAttach attach, HidDescriptor descriptor)
    {
        var disconnectMonitor = new RootConnectionDisconnectMonitor(attach.TransportId, transport);
        var connectionId = new RootConnectionId(attach.TransportId);
        // Detach stream for this transport id, handed to the HID channel.
        var deviceDetach = GetDetach(attach.TransportId);
        var hidChannel = new Comm.HidChannel(connectionId, deviceDetach, descriptor, transport, logger);

        // Without GNP the root gets only its HID channel and the default device type.
        var gnpChannel = HasGnpSupport(attach, descriptor)
            ? gnpChannelFactory.CreateGnpChannel(attach.TransportId, hidChannel, disconnectMonitor)
            : null;

        var communicationChannels = new List<ICommunicationChannel>()
        {
            new Comm.Hid.HidChannel(hidChannel)
        };

        var deviceType = DefaultDeviceType;

        if (gnpChannel != null)
        {
            communicationChannels.Add(gnpChannel);
            // The token is tied to the disconnect monitor so the address probe stops if the device
            // goes away; the using scope ends with this block.
            using var cancellation = CancellationSubscription.From(disconnectMonitor);

            (var preferredAddress, deviceType) = await GetPreferredAddress(gnpChannel, attach, cancellation.CancellationToken);

            // For a dongle, only packets from the base address pass, and addresses are remapped
            // around Address.Headset1. The list keeps the channel added before this wrap; only the
            // multiplexer uses the filtered one.
            if (deviceType == DeviceType.Dongle)
            {
                gnpChannel = new FilteredGnpCommunicationChannel(gnpChannel,
                    packet => packet.Source == Address.Base,
                    new DongleAddressRemapper(Address.Headset1));
            }

            // The multiplexer is bound to the address from the probe or from the PanaCast 20
            // shortcut.
            var multiplexer = new DefaultGnpChannel(gnpChannel, preferredAddress);
            communicationChannels.Add(multiplexer);
        }

        return Core.Connection.CreateRoot(
            attach.TransportId,
            MapConnectionType(attach.Connection.Type),
            disconnectMonitor,
            hidChannel,
            new ChannelCollection(communicationChannels),
            deviceType: deviceType);
    }

    private async Task<(Address, DeviceType)> GetPreferredAddress(
        IGnpCommunicationChannel gnpChannel,
        EventAttach attach,
        CancellationToken cancellation)
    {
        // PanaCast 20 skips the probe and is fixed to the base address and the Video type.
        if (ProductId.IsPanaCast20(attach.Pid))
        {
            return (Address.Base, DeviceType.Video);
        }

        // Otherwise the probe runs with retries and can be cancelled by disconnect.
        return await gnpAddressProbe.GetPreferredGnpAddress(gnpChannel.WithRetry(), ct: cancellation);
    }

    private static bool HasGnpSupport(EventAttach attach, HidDescriptor descriptor)
    {
        // Either source is enough to create a GNP channel.
        return attach.Features.Gnp != null || descriptor.SupportsGnp();
    }

    private static Core.Types.ConnectionType MapConnectionType(Fenlario.NET.Sdk.DeviceConnector.Protocol.Events.ConnectionType connectionType)
    {
        // Any other connection type throws, which fails CreateConnection.
        return connectionType switch
        {
            Fenlario.NET.Sdk.DeviceConnector.Protocol.Events.ConnectionType.Usb => Core.Types.ConnectionType.Usb,
            Fenlario.NET.Sdk.DeviceConnector.Protocol.Events.ConnectionType.Bluetooth => Core.Types.ConnectionType.Bluetooth,
            Fenlario.NET.Sdk.DeviceConnector.Protocol.Events.ConnectionType.BluetoothLe => Core.Types.ConnectionType.BluetoothLe,
            _ => throw new NotSupportedException($"Unsupported connection type: {connectionType}")
        };
    }

    public async Task<IConnectionInternal> CreateChildConnection(IConnectionInternal parentConnection, Address address)
    {
        // Fires on parent disconnect, a detach of this address, or suspend.
        var disconnectMonitor = new ChildConnectionDisconnectMonitor(parentConnection, powerModeChangeDetector, address);

        var gnpChannel = gnpChannelFactory.CreateGnpChannel(
            parentConnection.Id.TransportId,
            parentConnection.HidChannel,
            disconnectMonitor);

        var communicationChannels = new List<ICommunicationChannel>()
        {
            new Comm.Hid.HidChannel(parentConnection.HidChannel)
        };

        var deviceType = DeviceType.AnyGn;

        if (gnpChannel != null)
        {
            // The reverse of the root dongle filter: base packets are dropped, and addresses are
            // remapped for this child.
            gnpChannel = new FilteredGnpCommunicationChannel(gnpChannel,
                packet => packet.Source != Address.Base,
                new DongleAddressRemapper(address));

            var gnpAddress = Address.Get((byte)address);
            communicationChannels.Add(gnpChannel);

            var multiplexer = new DefaultGnpChannel(gnpChannel, gnpAddress);
            communicationChannels.Add(multiplexer);
            // Retries are used only for the device type read below.
            var retryChannel = gnpChannel.WithRetry();

            // If this read throws, the exception propagates to the caller; ChildConnectionDetector
            // catches it and discards the child.
            deviceType = await GetDeviceType(retryChannel, gnpAddress);
        }

        return Core.Connection.CreateChild(parentConnection, address, disconnectMonitor, new ChannelCollection(communicationChannels), deviceType);
    }

    private IObservable<Unit> GetDetach(string transportId)
    {
        // Take(1) ends the stream after the first matching detach.
        return transport.DeviceConnectorEvents
            .OfType<EventDetach>()
            .Where(jsonEvent => jsonEvent.Id == transportId)
            .Noop()
            .Take(1)
            .ShareReplayHot(-1);
    }

    private static Task<DeviceType> GetDeviceType(IGnpCommunicationChannel gnpChannel, Address address)
    {
        return gnpChannel.Read(address, IdentSubcommand.Type)
            .Deserialize(d =>
            {
                // The payload is checked with CheckLength against 2 before indexing; the type is
                // the second byte.
                ListSerialization.CheckLength(d, 2);
                return (DeviceType)d[1];
            });
    }
}
