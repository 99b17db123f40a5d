/*
 * Drives the call-control module against a StandInSdk session and checks both directions. Commands
 * such as OffHook, Ring, Mute and Hold must show up in the device state that Show reads back.
 * Button presses injected with Control must come back on DeviceSignals. The tests also cover
 * taking and releasing the call lock, refusal while another holder has the lock, the softphone
 * value set on the wireless headset SIMB0002, and refusal of the dongle. Each test starts its own
 * session and disposes it through using.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Modules.CallControl;
using Fenlario.NET.Sdk.Modules.CallControl.Signals;

namespace Fenlario.NET.Sdk.Tests;

public class CallControlTests
{
    [Fact]
    public async Task CallControlLightsTheHeadsetAndReportsItsButtons()
    {
        using var sdk = await StandInSdk.Start();
        var factory = new CallControlFactory(sdk.Api);
        var headset = sdk.Device("SIMA0001");
        Assert.True(factory.SupportsCallControl(headset));
        var callControl = await factory.CreateCallControl(headset);

        Assert.True(await callControl.TakeCallLock());
        // Show returns the device's reported state by key; after a successful TakeCallLock the
        // lock holder reads "sdk".
        Assert.Equal("sdk", sdk.Show("a")["callLock"]);
        callControl.OffHook(true);
        callControl.Ring(true);
        callControl.Mute(true);
        callControl.Hold(true);
        // The four commands are sent without awaiting, so the test first waits for hold, the last
        // one sent, and then reads the other keys at once.
        await sdk.UntilShows("a", "hold", "1");
        // Ring(true) is reported under two keys, ring and ringer, and both read "1".
        Assert.Equal(("1", "1", "1", "1"), (sdk.Show("a")["offHook"], sdk.Show("a")["ring"], sdk.Show("a")["ringer"], sdk.Show("a")["mute"]));

        // Both subscriptions are made before any button is pressed so no signal is missed; presses
        // completes after exactly three matching signals and fails if they do not arrive within
        // Patience.
        var presses = callControl.DeviceSignals.Where(signal => signal.Type is SignalType.PhoneMute or SignalType.Flash or SignalType.RejectCall)
            .Take(3).ToList().Timeout(StandInSdk.Patience).ToTask();
        // The hook press is expected as an absolute HookSwitch false because OffHook(true) left
        // the headset off hook, while the other three buttons are checked below to arrive as
        // relative changes.
        var hangUp = callControl.DeviceSignals.FirstAsync(signal => signal is { Type: SignalType.HookSwitch, Value: false, ValueChangeType: ValueChangeType.Absolute })
            .Timeout(StandInSdk.Patience).ToTask();
        foreach (var button in new[] { "mute", "flash", "reject", "hook" })
            sdk.Control("press a " + button);
        Assert.Equal([SignalType.PhoneMute, SignalType.Flash, SignalType.RejectCall], (await presses).Select(signal => signal.Type));
        Assert.All(await presses, signal => Assert.Equal(ValueChangeType.Relative, signal.ValueChangeType));
        await hangUp;

        await callControl.ReleaseCallLock();
        Assert.Equal("none", sdk.Show("a")["callLock"]);
    }

    [Fact]
    public async Task CallLockIsRefusedWhileAnotherApplicationHoldsIt()
    {
        using var sdk = await StandInSdk.Start();
        sdk.Control("lock a other");
        var callControl = await new CallControlFactory(sdk.Api).CreateCallControl(sdk.Device("SIMA0001"));

        // While "other" holds the lock, TakeCallLock reports false instead of throwing, and a
        // command sent without the lock throws SdkUsageException.
        Assert.False(await callControl.TakeCallLock());
        Assert.Throws<SdkUsageException>(() => callControl.Ring(true));

        // Once the lock is freed, the same call-control object can take it.
        sdk.Control("lock a free");
        Assert.True(await callControl.TakeCallLock());
    }

    [Fact]
    public async Task WirelessHeadsetIsSetToGnTelephonyOverGnpAndDrivenThroughTheDongle()
    {
        using var sdk = await StandInSdk.Start();
        Assert.Equal("0", sdk.Show("b")["softphone"]);

        var callControl = await new CallControlFactory(sdk.Api).CreateCallControl(sdk.Device("SIMB0002"));
        // Creating call control changes the wireless headset's softphone from 0 to 10 through the
        // dongle, before any lock is taken.
        Assert.Equal("10", sdk.Show("b")["softphone"]);

        Assert.True(await callControl.TakeCallLock());
        callControl.OffHook(true);
        await sdk.UntilShows("b", "offHook", "1");
    }

    [Fact]
    public async Task WirelessHeadsetKeepsItsSoftphoneWhenItOffersNoneForGnTelephony()
    {
        using var sdk = await StandInSdk.Start();
        // This changes what headset b offers; with that offer, creation leaves the softphone at 8
        // instead of setting 10.
        sdk.Control("softphones b 8 0");

        await new CallControlFactory(sdk.Api).CreateCallControl(sdk.Device("SIMB0002"));
        Assert.Equal("8", sdk.Show("b")["softphone"]);
    }

    [Fact]
    public async Task DeviceWithoutCallControlIsRefused()
    {
        using var sdk = await StandInSdk.Start();
        var factory = new CallControlFactory(sdk.Api);
        var dongle = sdk.Device("SIMD0003");

        Assert.False(factory.SupportsCallControl(dongle));
        // Creation on an unsupported device throws instead of returning an object.
        await Assert.ThrowsAsync<FeatureNotSupportedException>(() => factory.CreateCallControl(dongle));
    }
}
