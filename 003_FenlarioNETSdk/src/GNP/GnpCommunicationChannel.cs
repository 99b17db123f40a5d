/*
 * Turns GNP reads, writes and events into packets stamped with the configured source address and
 * hands them to a dispatcher. It also exposes the event packets a listener receives. Requests go
 * through one path that checks the disconnect monitor and maps dispatcher failures to SDK
 * exceptions. The extension class adds retry wrapping and overloads that fill in empty data and
 * the default timeout.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.ConnectionDetection;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.ToolsAndHelpers;
using Fenlario.NET.Sdk.Utilities;

namespace Fenlario.NET.Sdk.GNP
{
    /// <summary>
    /// Holds the address written as the source of every packet the channel builds.
    /// </summary>
    internal class GnpCommunicationChannelConfig
    {

        public GnpCommunicationChannelConfig(Address source)
        {
            Source = source;
        }

        public Address Source { get; }
    }

    internal class GnpCommunicationChannel : IGnpCommunicationChannel
    {
        private readonly GnpCommunicationChannelConfig config;
        private readonly IDisconnectMonitor disconnectMonitor;
        private readonly IPacketDispatcher dispatcher;

        public string Description => "GNP";

        public GnpCommunicationChannel(GnpCommunicationChannelConfig config, IDisconnectMonitor disconnectMonitor, IPacketListener listener, IPacketDispatcher dispatcher)
        {
            this.config = config;
            this.disconnectMonitor = disconnectMonitor;
            this.dispatcher = dispatcher;

            // Only packets of type Event are surfaced, and other received packet types are left
            // out of this stream.
            Events = listener.ReceivedPackets.Where(p => p.Type == PacketType.Event);
        }

        /// <summary>
        /// The dispatcher's reply timeout doubles as the timeout the extension overloads use when
        /// none is given.
        /// </summary>
        public TimeSpan DefaultTimeout => dispatcher.ReplyTimeout;

        public IObservable<Packet> Events { get; }

        public async Task<PacketData> Read(Address destination, Subcommand subcommand, PacketData packetData, TimeSpan timeout)
        {
            // Read uses a Get packet and returns only the data of the reply packet.
            var packetToSend = new Packet(destination, config.Source, PacketId.Unset(), PacketType.Get, subcommand, packetData);

            var result = await SendAndWaitForReply(packetToSend, timeout);

            return result.Data;
        }

        public async Task Write(Address destination, Subcommand subcommand, PacketData packetData, TimeSpan timeout)
        {
            // Write sends a Set packet and discards the reply, so the task completing without an
            // exception means a reply came back.
            var packetToSend = new Packet(destination, config.Source, PacketId.Unset(), PacketType.Set, subcommand, packetData);

            await SendAndWaitForReply(packetToSend, timeout);
        }

        public void SendEvent(Address destination, Subcommand subcommand, PacketData packetData)
        {
            var eventToSend = new Packet(destination, config.Source, PacketId.Unset(), PacketType.Event, subcommand, packetData);

            // Nothing here waits for a reply or checks the disconnect monitor.
            dispatcher.Send(eventToSend);
        }

        private async Task<Packet> SendAndWaitForReply(Packet packet, TimeSpan timeout)
        {
            // Fails fast when already disconnected instead of sending and waiting out the timeout.
            if (disconnectMonitor.IsDisconnected)
            {
                throw new DeviceDisconnectedException();
            }

            // The cancellation token comes from the disconnect monitor and is disposed with this
            // request. Any cancellation of the wait is reported below as a disconnect.
            using (var disconnectCancellation = CancellationSubscription.From(disconnectMonitor))
            {
                try
                {
                    return await dispatcher.SendAndWaitForReply(packet, timeout,
                        disconnectCancellation.CancellationToken);
                }
                catch (TaskCanceledException)
                {
                    throw new DeviceDisconnectedException();
                }
                catch (NackException ex) when (ex.Nack == NackSubcommand.TransmitFailed)
                {
                    // A TransmitFailed nack means the command never reached the device, so it is
                    // reported as a disconnect with the nack as inner exception.
                    throw new DeviceDisconnectedException("Command could not be transmitted to device", ex);
                }
                catch (NackException ex) when (ex.Nack == NackSubcommand.UnknownCmd || ex.Nack == NackSubcommand.UnknownSubCmd)
                {
                    // UnknownCmd and UnknownSubCmd nacks mean the device lacks the feature, and
                    // the message names the refused subcommand.
                    throw new FeatureNotSupportedException($"The device doesn't implement this feature: {packet.Subcommand}", ex);
                }
                catch (Exception ex) when (disconnectMonitor.IsDisconnected)
                {
                    // Any other failure while the monitor reports a disconnect is wrapped as a
                    // disconnect. Failures while still connected propagate unchanged to the caller
                    // or a retry wrapper.
                    throw new DeviceDisconnectedException("Failed sending a request to the device. It has been disconnected.", ex);
                }
            }
        }
    }

    /// <summary>
    /// Each overload forwards to the full interface method, filling in PacketData.Empty and the
    /// channel's own DefaultTimeout.
    /// </summary>
    public static class GnpCommunicationChannelExtensions{

        public static IGnpCommunicationChannel WithRetry(this IGnpCommunicationChannel channel)
        {
            // Without an explicit strategy, NoReplyRetryStrategy.Default is used.
            return WithRetry(channel, NoReplyRetryStrategy.Default);
        }

        public static IGnpCommunicationChannel WithRetry(this IGnpCommunicationChannel channel, IRetryStrategy retryStrategy)
        {
            // The wrapper retries only Read and Write, while SendEvent passes through.
            return new GnpRetryChannel(channel, retryStrategy);
        }

        public static Task<PacketData> Read(this IGnpCommunicationChannel channel, Address destination, Subcommand subcommand)
            => channel.Read(destination, subcommand, PacketData.Empty, channel.DefaultTimeout);

        public static Task<PacketData> Read(this IGnpCommunicationChannel channel, Address destination, Subcommand subcommand, PacketData data)
            => channel.Read(destination, subcommand, data, channel.DefaultTimeout);

        public static Task<PacketData> Read(this IGnpCommunicationChannel channel, Address destination, Subcommand subcommand, TimeSpan timeout)
            => channel.Read(destination, subcommand, PacketData.Empty, timeout);

        public static Task Write(this IGnpCommunicationChannel channel, Address destination, Subcommand subcommand)
            => channel.Write(destination, subcommand, PacketData.Empty, channel.DefaultTimeout);

        public static Task Write(this IGnpCommunicationChannel channel, Address destination, Subcommand subcommand, PacketData packetData)
            => channel.Write(destination, subcommand, packetData, channel.DefaultTimeout);

        public static void SendEvent(this IGnpCommunicationChannel channel, Address destination, Subcommand subcommand)
            => channel.SendEvent(destination, subcommand, PacketData.Empty);
    }
}
