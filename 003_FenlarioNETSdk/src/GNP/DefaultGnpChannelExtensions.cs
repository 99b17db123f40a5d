using Fenlario.NET.Sdk.GnProtocol;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.GNP
{
    public static class DefaultGnpChannelExtensions
    {
        /// <summary>
        /// Reads a GNP packet with the specified subcommand using the default timeout and packet data.
        /// </summary>
        /// <param name="channel">The default GNP channel.</param>
        /// <param name="subcommand">The subcommand to read.</param>
        /// <returns>The read packet data.</returns>
        public static Task<PacketData> Read(this IDefaultGnpChannel channel, Subcommand subcommand)
            => channel.Read(subcommand, PacketData.Empty, channel.DefaultTimeout);

        /// <summary>
        /// Reads a GNP packet with the specified subcommand and packet data using the default timeout.
        /// </summary>
        /// <param name="channel">The default GNP channel.</param>
        /// <param name="subcommand">The subcommand to read.</param>
        /// <param name="packetData">The packet data to include in the read operation.</param>
        /// <returns>The read packet data.</returns>
        public static Task<PacketData> Read(this IDefaultGnpChannel channel, Subcommand subcommand, PacketData packetData)
            => channel.Read(subcommand, packetData, channel.DefaultTimeout);

        /// <summary>
        /// Writes a GNP packet with the specified subcommand using the default timeout and no packet data.
        /// </summary>
        /// <param name="channel">The default GNP channel.</param>
        /// <param name="subcommand">The subcommand to write.</param>
        /// <returns>A task representing the asynchronous write operation.</returns>
        public static Task Write(this IDefaultGnpChannel channel, Subcommand subcommand)
            => channel.Write(subcommand, PacketData.Empty, channel.DefaultTimeout);

        /// <summary>
        /// Writes a GNP packet with the specified subcommand and packet data using the default timeout.
        /// </summary>
        /// <param name="channel">The default GNP channel.</param>
        /// <param name="subcommand">The subcommand to write.</param>
        /// <param name="packetData">The packet data to include in the write operation.</param>
        /// <returns>A task representing the asynchronous write operation.</returns>
        public static Task Write(this IDefaultGnpChannel channel, Subcommand subcommand, PacketData packetData)
            => channel.Write(subcommand, packetData, channel.DefaultTimeout);
    }
}
