/*
 * Exercises IMultiCallControl, built by EasyCallControlFactory on headset SIMA0001. It covers hold
 * and resume from the application and from the flash button, and accepting a second call by
 * holding or ending the current one. It also covers ending all calls and starting from a given
 * initial state. Results are read both from the module's observables and from the headset's shown
 * values. The last test checks which devices the factory accepts.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Fenlario.NET.Sdk.Modules.EasyCallControl;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;

namespace Fenlario.NET.Sdk.Tests;

public class MultiCallControlTests
{
    private static Task<IMultiCallControl> MultiCallControlOfHeadsetA(StandInSdk sdk, MultiInitialState? initialState = null) =>
        new EasyCallControlFactory(sdk.Api).CreateMultiCallControl(sdk.Device("SIMA0001"), initialState);

    /// <summary>
    /// Until waits for the first emitted value equal to the expected one, using object Equals so
    /// ints and enums compare by value, and fails after Patience.
    /// </summary>
    private static Task Until<T>(IObservable<T> state, T value) =>
        state.FirstAsync(current => Equals(current, value)).Timeout(StandInSdk.Patience).ToTask();

    [Fact]
    public async Task CallIsHeldAndResumedByTheApplicationAndByFlashOnTheHeadset()
    {
        using var sdk = await StandInSdk.Start();
        var call = await MultiCallControlOfHeadsetA(sdk);
        await call.StartCall();

        await call.Hold();
        await Until(call.HoldState, HoldState.OnHold);
        await sdk.UntilShows("a", "hold", "1");
        // Holding puts the headset back on hook; resuming sets it off hook again.
        Assert.Equal("0", sdk.Show("a")["offHook"]);

        await call.Resume();
        await Until(call.HoldState, HoldState.NotOnHold);
        await sdk.UntilShows("a", "hold", "0");
        Assert.Equal("1", sdk.Show("a")["offHook"]);

        sdk.Control("press a flash");
        await Until(call.HoldState, HoldState.OnHold);
        await sdk.UntilShows("a", "hold", "1");
    }

    [Fact]
    public async Task IncomingCallDuringACallHoldsOrEndsTheCurrentOneAndFlashThenRequestsASwap()
    {
        using var sdk = await StandInSdk.Start();
        var call = await MultiCallControlOfHeadsetA(sdk);
        await call.StartCall();

        // The task is not awaited here: it completes only when the call is answered, so the test
        // accepts it while ringing and awaits it afterwards.
        var accepted = call.SignalIncomingCall(10000);
        await Until(call.RingState, true);
        await call.AcceptIncomingCall(AcceptIncomingCallBehavior.HoldCurrent);
        Assert.True(await accepted);
        // HoldCurrent keeps the first call, so the count rises to two.
        await Until(call.OngoingCalls, 2);

        var swap = call.SwapRequest.FirstAsync().Timeout(StandInSdk.Patience).ToTask();
        // With a call held, flash on the headset raises SwapRequest.
        sdk.Control("press a flash");
        await swap;

        await call.EndCall();
        await Until(call.OngoingCalls, 1);

        accepted = call.SignalIncomingCall(10000);
        await Until(call.RingState, true);
        // EndCurrent replaces the current call, so the count stays at one once ringing stops.
        await call.AcceptIncomingCall(AcceptIncomingCallBehavior.EndCurrent);
        Assert.True(await accepted);
        await Until(call.RingState, false);
        Assert.Equal(1, await call.OngoingCalls.FirstAsync());
    }

    [Fact]
    public async Task EndAllEndsEveryCallAndReleasesTheCallLock()
    {
        using var sdk = await StandInSdk.Start();
        // Starting with two calls, muted, mutes the headset without any further command.
        var call = await MultiCallControlOfHeadsetA(sdk, new MultiInitialState(2, isMuted: true));
        Assert.Equal((2, MuteState.Muted), (await call.OngoingCalls.FirstAsync(), await call.MuteState.FirstAsync()));
        await sdk.UntilShows("a", "mute", "1");

        await call.EndAll();

        await Until(call.OngoingCalls, 0);
        await sdk.UntilShows("a", "callLock", "none");
        // After EndAll the lock is free, and the headset is both on hook and unmuted.
        Assert.Equal(("0", "0"), (sdk.Show("a")["offHook"], sdk.Show("a")["mute"]));
    }

    [Fact]
    public async Task InitialStateWithoutCallsLeavesTheHeadsetIdle()
    {
        using var sdk = await StandInSdk.Start();

        // A default MultiInitialState gives zero calls, so no lock is taken and the headset stays
        // on hook.
        var call = await MultiCallControlOfHeadsetA(sdk, new MultiInitialState());

        Assert.Equal(0, await call.OngoingCalls.FirstAsync());
        await sdk.UntilShows("a", "callLock", "none");
        Assert.Equal("0", sdk.Show("a")["offHook"]);
    }

    [Fact]
    public async Task HeadsetsSupportEasyCallControlAndTheDongleItselfDoesNot()
    {
        using var sdk = await StandInSdk.Start();
        var factory = new EasyCallControlFactory(sdk.Api);

        Assert.True(factory.SupportsEasyCallControl(sdk.Device("SIMA0001")));
        Assert.True(factory.SupportsEasyCallControl(sdk.Device("SIMB0002")));
        // The dongle itself is refused even though the headset behind it, SIMB0002, is accepted.
        Assert.False(factory.SupportsEasyCallControl(sdk.Device("SIMD0003")));
    }
}
