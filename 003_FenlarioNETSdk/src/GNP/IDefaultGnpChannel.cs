/*
 * Channel with its own Address. Its Read, Write and SendEvent overloads take no destination
 * address, unlike the inherited overloads that do. Read yields reply data, Write only completes,
 * and SendEvent neither waits nor times out.
 */
using System;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.GNP
{
    public interface IDefaultGnpChannel : ICommunicationChannel, IGnpCommunicationChannel
    {
        Address Address { get; }

        Task<PacketData> Read(Subcommand subcommand, PacketData packetData, TimeSpan timeout);
        Task Write(Subcommand subcommand, PacketData packetData, TimeSpan timeout);
        void SendEvent(Subcommand subcommand, PacketData packetData);
    }
}
