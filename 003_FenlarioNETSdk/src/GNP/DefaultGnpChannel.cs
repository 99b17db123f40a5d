using Fenlario.NET.Sdk.GnProtocol;
using System;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.GNP
{
    /// <summary>
    /// Represents a default GNP channel for communication with a specific device address.
    /// </summary>
    public class DefaultGnpChannel : IDefaultGnpChannel
    {
        private readonly IGnpCommunicationChannel gnpChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultGnpChannel"/> class.
        /// </summary>
        /// <param name="gnpChannel">The underlying GNP communication channel.</param>
        /// <param name="address">The address of the remote device.</param>
        public DefaultGnpChannel(IGnpCommunicationChannel gnpChannel, Address address)
        {
            this.gnpChannel = gnpChannel;
            this.Address = address;
        }

        /// <inheritdoc />
        public TimeSpan DefaultTimeout => gnpChannel.DefaultTimeout;

        /// <summary>
        /// Gets the address of the remote device.
        /// </summary>
        public Address Address { get; }

        /// <inheritdoc />
        public IObservable<Packet> Events => gnpChannel.Events;
         
        /// <summary>
        /// Gets a textual description of the GNP Channel instance
        /// </summary>
        public string Description => $"GNP on {Address}";

        /// <inheritdoc />
        public Task<PacketData> Read(Subcommand subcommand, PacketData packetData, TimeSpan timeout)
            => gnpChannel.Read(Address, subcommand, packetData, timeout);

        /// <inheritdoc />
        public Task<PacketData> Read(Address destination, Subcommand subcommand, PacketData packetData, TimeSpan timeout)
            => gnpChannel.Read(destination, subcommand, packetData, timeout);

        /// <inheritdoc />
        public void SendEvent(Subcommand subcommand, PacketData packetData) => gnpChannel.SendEvent(Address, subcommand, packetData);

        /// <inheritdoc />
        public void SendEvent(Address destination, Subcommand subcommand, PacketData packetData) => gnpChannel.SendEvent(destination, subcommand, packetData);

        /// <inheritdoc />
        public Task Write(Subcommand subcommand, PacketData packetData, TimeSpan timeout) => gnpChannel.Write(Address, subcommand, packetData, timeout);

        /// <inheritdoc />
        public Task Write(Address destination, Subcommand subcommand, PacketData packetData, TimeSpan timeout) => gnpChannel.Write(destination, subcommand, packetData, timeout);
    }
}
