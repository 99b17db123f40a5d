/*
 * Decorates a GNP channel so Read and Write run through an IRetryStrategy, while events, the
 * timeout and the description pass straight through.
 */
using System;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.Utilities;

namespace Fenlario.NET.Sdk.GNP 
{
    internal class GnpRetryChannel : IGnpCommunicationChannel
    {
        private readonly IGnpCommunicationChannel innerChannel;
        private readonly IRetryStrategy retryStrategy;

        /// <summary>
        /// Defaults to NoReplyRetryStrategy.Default.
        /// </summary>
        public GnpRetryChannel(IGnpCommunicationChannel innerChannel) : this(innerChannel, NoReplyRetryStrategy.Default)
        {
        }

        public GnpRetryChannel(IGnpCommunicationChannel innerChannel, IRetryStrategy retryStrategy)
        {
            this.innerChannel = innerChannel;
            this.retryStrategy = retryStrategy;
        }

        public TimeSpan DefaultTimeout => innerChannel.DefaultTimeout;

        public IObservable<Packet> Events => innerChannel.Events;

        public string Description => innerChannel.Description;

        public Task<PacketData> Read(Address destination, Subcommand subcommand, PacketData packetData, TimeSpan timeout)
        {
            // Each attempt calls the inner channel again with the same arguments, so the packet is
            // rebuilt and resent on every retry.
            return retryStrategy.Retry(() => innerChannel.Read(destination, subcommand, packetData, timeout));
        }

        public void SendEvent(Address destination, Subcommand subcommand, PacketData packetData)
        {
            // Outgoing events are not retried, and a failure reaches the caller directly.
            innerChannel.SendEvent(destination, subcommand, packetData);
        }

        public Task Write(Address destination, Subcommand subcommand, PacketData packetData, TimeSpan timeout)
        {
            return retryStrategy.Retry(() => innerChannel.Write(destination, subcommand, packetData, timeout));
        }
    }
}
