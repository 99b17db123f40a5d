/*
 * Round-trips a GNP Packet through GetBytes and PacketAssembler, which turns a stream of byte
 * chunks into whole packets. Assemble pushes the chunks synchronously through a Subject and
 * collects every packet emitted before it unsubscribes.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.GnProtocol.DataTypes;

namespace Fenlario.NET.Sdk.Tests;

public class GnpPacketTests
{
    private static readonly Packet Request = new(Address.Headset1, Address.Pc, new PacketId(7), PacketType.Get,
        IdentSubcommand.ExtSn, new Raw([0x05, 0xAB]));

    private static List<Packet> Assemble(params byte[][] chunks)
    {
        var fragments = new Subject<byte[]>();
        var packets = new List<Packet>();
        using var subscription = new PacketAssembler(fragments).Packets.Subscribe(packets.Add);
        foreach (var chunk in chunks)
            fragments.OnNext(chunk);
        return packets;
    }

    [Fact]
    public void PacketSurvivesEncodingAndIsRebuiltFromChunks()
    {
        var bytes = Request.GetBytes();

        // The encoded bytes are cut into the first 4, the next 5 and the rest, so one packet must
        // be rebuilt across chunk boundaries.
        var packet = Assert.Single(Assemble(bytes.Take(4).ToArray(), bytes.Skip(4).Take(5).ToArray(), bytes.Skip(9).ToArray()));

        Assert.Equal(Request.Destination, packet.Destination);
        Assert.Equal(Request.Source, packet.Source);
        Assert.Equal(Request.PacketId, packet.PacketId);
        Assert.Equal(Request.Type, packet.Type);
        // Assert.Same shows that decoding maps the subcommand back to the shared ExtSn instance.
        Assert.Same(IdentSubcommand.ExtSn, packet.Subcommand);
        Assert.Equal(new byte[] { 0x05, 0xAB }, Enumerable.Range(0, packet.Data.Length).Select(i => packet.Data[i]));
    }

    [Fact]
    public void PacketWithBadCrcIsDroppedAndTheNextOneStillArrives()
    {
        var corrupt = Request.GetBytes();
        // Flipping every bit of the last byte breaks the packet's CRC.
        corrupt[^1] ^= 0xFF;
        var good = new Packet(Address.Pc, Address.Base, PacketId.Unset(), PacketType.Event, DeviceSubcommand.AttachEvent, PacketData.Empty).GetBytes();

        // The corrupt packet is dropped without stalling the assembler, so only the attach event
        // comes out.
        var packet = Assert.Single(Assemble(corrupt, good));

        Assert.Same(DeviceSubcommand.AttachEvent, packet.Subcommand);
    }
}
