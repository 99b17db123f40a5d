/*
 * Checks what the SDK learns about the three devices of a StandInSdk session: USB headset
 * SIMA0001, dongle SIMD0003, and wireless headset SIMB0002 reached through the dongle. Control
 * commands unplug and replug devices, drop the wireless link, and suspend and resume. The tests
 * then watch DeviceAdded, DeviceRemoved, DeviceList, CurrentDevices and CurrentConnections follow.
 * The last test reads a HID input report, a GNP value and the model parameters of the USB headset,
 * and writes one GNP setting.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Fenlario.NET.Sdk.Comm.Hid;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.DeviceModeling;
using Fenlario.NET.Sdk.GNP;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.GnProtocol.DataTypes;

namespace Fenlario.NET.Sdk.Tests;

public class DeviceDiscoveryTests
{
    [Fact]
    public async Task HeadsetIsAddedWithItsIdentityAndRemovedWhenUnplugged()
    {
        using var sdk = await StandInSdk.Start();
        var headset = sdk.Device("SIMA0001");
        Assert.Equal(("Fenlario Sim Headset A", 0x0B0E, 0x0A01, DeviceType.Headset),
            (headset.Name, headset.VendorId, headset.ProductId, headset.Type));
        Assert.Equal(ConnectionType.Usb, Assert.Single(headset.CurrentConnections).Type);
        // Three devices at start: both headsets and the dongle.
        Assert.Equal(3, sdk.Api.CurrentDevices.Count);

        var removed = sdk.Api.DeviceRemoved.FirstAsync().Timeout(StandInSdk.Patience).ToTask();
        sdk.Control("unplug a");
        // The removal event carries the very device object the test already holds.
        Assert.Same(headset, await removed);
        Assert.DoesNotContain(headset, sdk.Api.CurrentDevices);

        var added = sdk.Api.DeviceAdded.FirstAsync().Timeout(StandInSdk.Patience).ToTask();
        sdk.Control("plug a");
        Assert.Equal("SIMA0001", (await added).SerialNumber);
        // Besides the added event, the DeviceList observable must also come to include the
        // replugged serial number within Patience.
        await sdk.Api.DeviceList.FirstAsync(devices => devices.Any(device => device.SerialNumber == "SIMA0001")).Timeout(StandInSdk.Patience);
    }

    [Fact]
    public async Task DongleIsFoundPastTheNackedProbeAndReadsItsSerialNumberWithoutExtSn()
    {
        // The clock starts before Start, so the five-second check below covers the whole
        // discovery.
        var started = DateTime.UtcNow;
        using var sdk = await StandInSdk.Start();

        // HeadsetViaUsb is probed first and NACKed at once; the dongle answers at Base. It doesn't know ExtSn,
        // so its serial number comes from the plain SerialNumber read.
        var dongle = sdk.Device("SIMD0003");
        Assert.Equal(DeviceType.Dongle, dongle.Type);
        Assert.Equal(Address.Base, dongle.GetDefaultGnpChannel().Address);
        Assert.True(DateTime.UtcNow - started < TimeSpan.FromSeconds(5), "a NACKed address must not be retried until it times out");
    }

    [Fact]
    public async Task WirelessHeadsetIsTheDonglesChildMergedWithItsUsbConnectionAndLosesItOnLinkLoss()
    {
        using var sdk = await StandInSdk.Start();
        var headset = sdk.Device("SIMB0002");
        // Over the air alone the headset has one indirect connection, whose parent connection
        // belongs to the dongle.
        var wireless = Assert.Single(headset.CurrentConnections);
        Assert.Equal(ConnectionType.Indirect, wireless.Type);
        Assert.Equal("SIMD0003", wireless.ParentConnection.Device.SerialNumber);

        sdk.Control("plug b");
        // Plugging b over USB adds a second connection to the existing device object instead of
        // creating a new device.
        await StandInSdk.Until(() => headset.CurrentConnections.Count == 2);
        Assert.Same(headset, sdk.Device("SIMB0002"));

        sdk.Control("link down");
        // Link loss leaves exactly one connection, the USB one.
        await StandInSdk.Until(() => headset.CurrentConnections.Select(connection => connection.Type).SequenceEqual([ConnectionType.Usb]));
    }

    [Fact]
    public async Task SuspendDropsTheDonglesChildAndResumeFindsItAgain()
    {
        using var sdk = await StandInSdk.Start();

        // Suspend removes only the dongle's child; the dongle itself stays listed.
        sdk.Control("suspend");
        await StandInSdk.Until(() => sdk.Api.CurrentDevices.All(device => device.SerialNumber != "SIMB0002"));
        Assert.Contains(sdk.Api.CurrentDevices, device => device.SerialNumber == "SIMD0003");

        sdk.Control("resume");
        await StandInSdk.Until(() => sdk.Api.CurrentDevices.Any(device => device.SerialNumber == "SIMB0002"));
    }

    [Fact]
    public async Task HidInputGnpAndModelParametersReachTheDevice()
    {
        using var sdk = await StandInSdk.Start();
        var headset = sdk.Device("SIMA0001");

        var report = headset.GetChannel<IHidChannel>().InputReports.FirstAsync().Timeout(StandInSdk.Patience).ToTask();
        sdk.Control("press a mute");
        // The mute press arrives as a HID input report whose usage and single data byte are
        // compared exactly.
        Assert.Equal(Usage.Get(0xFF30, 0x2F), (await report).Usage);
        Assert.Equal(new byte[] { 1 }, (await report).Data);

        var gnp = headset.GetDefaultGnpChannel();
        Assert.Equal("SIMA0001", Utf8String.From(await gnp.Read(IdentSubcommand.SerialNumber)).Value);
        // A GNP write of Config subcommand 0x22 with one byte is what Show then reports as the
        // softphone value.
        await gnp.Write(Command.Config.GetSubcommand(0x22), new Raw([10]));
        Assert.Equal("10", sdk.Show("a")["softphone"]);

        // For this headset the provider yields GNP-based parameters: variant, firmware version and
        // product ID as read from the device.
        var parameters = Assert.IsType<GnpDeviceModelParameters>(await new DeviceModelParametersProvider().GetDeviceModelParameters(headset));
        Assert.Equal((new DeviceVariant(DeviceType.Headset, 0x11), new Version(1, 10, 2), 0x0A01),
            (parameters.Variant, parameters.FirmwareVersion, parameters.ProductId));
    }
}
