/*
 * Gives a device a GNP channel that follows its connections: each property and call fetches the
 * device's current IDefaultGnpChannel and forwards to it unchanged. Nothing is held but the
 * device, so there is no state to keep in step. Overloads with and without a destination pass
 * straight through, as do time-outs.
 */
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.GNP;

/// <summary>
/// The GNP channel of a device: each call goes to the default GNP channel of the device's current best connection.
/// </summary>
internal class DefaultDeviceGnpChannel : IDefaultGnpChannel
{
    private readonly IDevice device;

    public DefaultDeviceGnpChannel(IDevice device)
    {
        this.device = device;
    }

    /// <summary>
    /// This is fetched on every use, so two members used in a row may reach different channels if
    /// the device switches between them.
    /// </summary>
    private IDefaultGnpChannel Current => device.GetChannel<IDefaultGnpChannel>();

    public Address Address => Current.Address;
    public TimeSpan DefaultTimeout => Current.DefaultTimeout;
    public IObservable<Packet> Events => Current.Events;
    public string Description => Current.Description;

    /// <summary>
    /// The channel is fixed when the call starts; a switch during the awaited read doesn't move it.
    /// </summary>
    public Task<PacketData> Read(Subcommand subcommand, PacketData packetData, TimeSpan timeout) => Current.Read(subcommand, packetData, timeout);
    public Task<PacketData> Read(Address destination, Subcommand subcommand, PacketData packetData, TimeSpan timeout) => Current.Read(destination, subcommand, packetData, timeout);
    public Task Write(Subcommand subcommand, PacketData packetData, TimeSpan timeout) => Current.Write(subcommand, packetData, timeout);
    public Task Write(Address destination, Subcommand subcommand, PacketData packetData, TimeSpan timeout) => Current.Write(destination, subcommand, packetData, timeout);
    public void SendEvent(Subcommand subcommand, PacketData packetData) => Current.SendEvent(subcommand, packetData);
    public void SendEvent(Address destination, Subcommand subcommand, PacketData packetData) => Current.SendEvent(destination, subcommand, packetData);
}
