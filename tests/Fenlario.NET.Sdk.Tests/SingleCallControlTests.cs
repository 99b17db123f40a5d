/*
 * Drives ISingleCallControl for the device with serial SIMA0001, using a fresh StandInSdk in each
 * test. Each action is checked from two sides: the control's observables (CallActive, RingState,
 * MuteState, OnDisconnect) and the state that sdk.Show("a") reads back over the control channel.
 * Headset actions are simulated with Control commands such as "press a hook". Every wait is
 * bounded by Patience, through UntilShows or an Rx Timeout, so a missing change fails the test
 * instead of hanging it. The last test runs CommandQueue on its own, with no SDK.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Modules.EasyCallControl;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Commands;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;

namespace Fenlario.NET.Sdk.Tests;

public class SingleCallControlTests
{
    /// <summary>
    /// Each call builds a new factory on the test's own sdk.Api. Device's Single throws if SIMA0001
    /// is not among CurrentDevices.
    /// </summary>
    private static Task<ISingleCallControl> SingleCallControlOfHeadsetA(StandInSdk sdk) =>
        new EasyCallControlFactory(sdk.Api).CreateSingleCallControl(sdk.Device("SIMA0001"));

    [Fact]
    public async Task CallIsStartedAndEndedWithTheCallLock()
    {
        using var sdk = await StandInSdk.Start();
        var call = await SingleCallControlOfHeadsetA(sdk);
        var active = new List<bool>();
        // Subscribing before StartCall also records the value CallActive emits right away. The
        // expected [false, true, false] is that first false, then the start, then the end.
        call.CallActive.Subscribe(active.Add);

        await call.StartCall();
        Assert.Equal(("1", "sdk"), (sdk.Show("a")["offHook"], sdk.Show("a")["callLock"]));
        await call.EndCall();

        Assert.Equal(("0", "none"), (sdk.Show("a")["offHook"], sdk.Show("a")["callLock"]));
        Assert.Equal([false, true, false], active);
    }

    [Fact]
    public async Task IncomingCallIsAcceptedOrRejectedOnTheHeadsetOrTimesOut()
    {
        using var sdk = await StandInSdk.Start();
        var call = await SingleCallControlOfHeadsetA(sdk);

        // The task completes only once the call is accepted, rejected or left unanswered past the
        // given timeout. It is held rather than awaited so the test can act on the ring first.
        var accepted = call.SignalIncomingCall(10000);
        // Waiting for RingState first keeps the hook press below from arriving before the control
        // sees the ringing.
        await call.RingState.FirstAsync(ringing => ringing).Timeout(StandInSdk.Patience);
        await sdk.UntilShows("a", "ring", "1");
        sdk.Control("press a hook");
        Assert.True(await accepted);
        // Accepting stops the ring and takes the headset off hook. The second hook press ends the
        // call, seen as CallActive turning false.
        await sdk.UntilShows("a", "ring", "0");
        await sdk.UntilShows("a", "offHook", "1");
        sdk.Control("press a hook");
        await call.CallActive.FirstAsync(active => !active).Timeout(StandInSdk.Patience);

        // Second round: a reject press on the headset makes the task return false and frees the
        // call lock.
        var rejected = call.SignalIncomingCall(10000);
        await sdk.UntilShows("a", "ring", "1");
        sdk.Control("press a reject");
        Assert.False(await rejected);
        await sdk.UntilShows("a", "callLock", "none");

        // Third round: nobody answers, so the short timeout makes the task return false and the
        // ringing stops.
        Assert.False(await call.SignalIncomingCall(300));
        await sdk.UntilShows("a", "ring", "0");
    }

    [Fact]
    public async Task IncomingCallIsAcceptedOrRejectedByTheApplication()
    {
        using var sdk = await StandInSdk.Start();
        var call = await SingleCallControlOfHeadsetA(sdk);

        var accepted = call.SignalIncomingCall(10000);
        await call.RingState.FirstAsync(ringing => ringing).Timeout(StandInSdk.Patience);
        // Accepting from the application must have the same effect as a hook press on the headset.
        await call.AcceptIncomingCall();
        Assert.True(await accepted);
        await sdk.UntilShows("a", "offHook", "1");
        await call.EndCall();

        var rejected = call.SignalIncomingCall(10000);
        await call.RingState.FirstAsync(ringing => ringing).Timeout(StandInSdk.Patience);
        await call.RejectIncomingCall();
        Assert.False(await rejected);
        await sdk.UntilShows("a", "ring", "0");
        await sdk.UntilShows("a", "callLock", "none");
    }

    [Fact]
    public async Task CallIsMutedByTheApplicationAndByTheHeadset()
    {
        using var sdk = await StandInSdk.Start();
        var call = await SingleCallControlOfHeadsetA(sdk);
        await call.StartCall();

        // Mute is exercised during the call started just above, and both the observable and the
        // device must show it.
        await call.Mute();
        await call.MuteState.FirstAsync(mute => mute == MuteState.Muted).Timeout(StandInSdk.Patience);
        await sdk.UntilShows("a", "mute", "1");
        await call.Unmute();
        await sdk.UntilShows("a", "mute", "0");

        // The headset's own mute press comes after Unmute, so MuteState must turn Muted again,
        // this time from the device side.
        sdk.Control("press a mute");
        await call.MuteState.FirstAsync(mute => mute == MuteState.Muted).Timeout(StandInSdk.Patience);
        await sdk.UntilShows("a", "mute", "1");
    }

    [Fact]
    public async Task TeardownReleasesTheCallLockAndEndsTheCommandQueue()
    {
        using var sdk = await StandInSdk.Start();
        var call = await SingleCallControlOfHeadsetA(sdk);
        await call.StartCall();

        // After Teardown the lock is released and the queue refuses further commands, so StartCall
        // throws SdkUsageException.
        await call.Teardown();

        await sdk.UntilShows("a", "callLock", "none");
        await Assert.ThrowsAsync<SdkUsageException>(() => call.StartCall());
    }

    [Fact]
    public async Task UnpluggingTheHeadsetDisconnectsTheCallControl()
    {
        using var sdk = await StandInSdk.Start();
        var call = await SingleCallControlOfHeadsetA(sdk);
        // The task is created before the unplug, so the disconnect notification cannot be missed.
        var disconnected = call.OnDisconnect.FirstAsync().Timeout(StandInSdk.Patience).ToTask();

        sdk.Control("unplug a");

        await disconnected;
    }

    [Fact]
    public async Task CallsCannotBeEndedWhenThereAreNoneOrStartedWhileOneIsIncoming()
    {
        using var sdk = await StandInSdk.Start();
        var call = await SingleCallControlOfHeadsetA(sdk);

        // Ending a call when there is none throws. Starting one while an incoming call rings also
        // throws, and the discarded signal task is never awaited.
        await Assert.ThrowsAsync<SdkUsageException>(() => call.EndCall());

        _ = call.SignalIncomingCall(10000);
        await call.RingState.FirstAsync(ringing => ringing).Timeout(StandInSdk.Patience);
        await Assert.ThrowsAsync<SdkUsageException>(() => call.StartCall());
    }

    [Fact]
    public async Task HeadsetWhoseLockAnotherApplicationHoldsStartsNoCall()
    {
        using var sdk = await StandInSdk.Start();
        var call = await SingleCallControlOfHeadsetA(sdk);
        // The device reports another holder of the call lock before the test subscribes and tries
        // to start a call.
        sdk.Control("lock a other");
        var active = new List<bool>();
        call.CallActive.Subscribe(active.Add);

        await Assert.ThrowsAsync<SdkUsageException>(() => call.StartCall());
        sdk.Control("press a mute");
        sdk.Control("press a hook");
        // The log entry proves the hook press reached the SDK. The 300 ms delay then gives any
        // CallActive change time to land before the list is checked.
        await StandInSdk.Until(() => sdk.Log.Any(log => log.Message == "Accepted signal: HookSwitch [True]"));
        await Task.Delay(300);

        // Only the initial false is recorded, so neither press started a call, and the lock stays
        // with "other".
        Assert.Equal([false], active);
        Assert.Equal("other", sdk.Show("a")["callLock"]);
        // WaitAsync bounds the wait, so a signal task that never faults fails the test after
        // Patience instead of hanging it.
        await Assert.ThrowsAsync<SdkUsageException>(() => call.SignalIncomingCall(10000).WaitAsync(StandInSdk.Patience));
    }

    [Fact]
    public async Task CommandQueueGoesOnAfterACommandFailsWithAnyException()
    {
        // The TeardownHandler gets null dependencies and a NullLogger, since only the queue's own
        // behaviour is checked.
        var queue = new CommandQueue(new TeardownHandler(null!, null!, NullLogger.Instance));

        // A command that faults with an ordinary exception rethrows it to its pusher. The next
        // push must still run and complete within Patience.
        await Assert.ThrowsAsync<InvalidOperationException>(() => queue.PushToQueue(() => Task.FromException(new InvalidOperationException())));
        await queue.PushToQueue(() => Task.Run(() => { })).WaitAsync(StandInSdk.Patience);
    }
}
