/*
 * Sends subcommands with packet data to a destination address. Read awaits reply data and Write
 * awaits completion, each within a timeout. SendEvent returns void and takes no timeout. Packets
 * pushed by the device arrive separately on Events. DefaultTimeout gives callers a timeout value
 * to pass.
 */
using System;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.GNP
{
    public interface IGnpCommunicationChannel : ICommunicationChannel
    {
        TimeSpan DefaultTimeout { get; }
        IObservable<Packet> Events { get; }

        Task<PacketData> Read(Address destination, Subcommand subcommand, PacketData packetData, TimeSpan timeout);
        Task Write(Address destination, Subcommand subcommand, PacketData packetData, TimeSpan timeout);
        void SendEvent(Address destination, Subcommand subcommand, PacketData packetData);
    }
}
