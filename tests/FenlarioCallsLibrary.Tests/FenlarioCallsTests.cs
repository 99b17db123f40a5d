/*
 * Calls FenlarioCalls' static entry points against the one StandInHost shared by this collection.
 * The host records what the library's callbacks report: attached and removed devices, translated
 * button events and log lines. Because the tests share static state and the connector's devices,
 * tests that take a call lock release it ("callLock" back to "none") before ending. They read ids
 * with IdOf, since a reconnected headset gets a new id. Commands go in through FenlarioCalls and
 * headset actions through Control. Results are read from the host's queues and from Shows.
 */
using static FenlarioCallsLibrary.FenlarioCallsLibrary_HidInput;

namespace FenlarioCallsLibrary.Tests;

[Collection(nameof(StandInHost))]
public class FenlarioCallsTests(StandInHost host)
{
    private const string HeadsetA = "Fenlario Sim Headset A";
    private const string HeadsetB = "Fenlario Sim Headset B";

    [Fact]
    public async Task InitFenlarioAnnouncesEachHeadsetWithTheNextIdAndPassesOnTheSdksErrors()
    {
        // The first two announcements are the ones made during InitFenlario in the host's
        // constructor, with ids 0 and 1 in either order.
        var first = host.Attached.Take(2).ToList();
        Assert.Equal([0, 1], first.Select(device => device.deviceId).Order());
        Assert.Equal([HeadsetA, HeadsetB], first.Select(device => device.deviceName).Order());
        // Each announced headset also got a QDConnection event with value true.
        Assert.All(first, device => Assert.Contains((device.deviceId, QDConnection, true), host.Buttons));
        // The dongle is not announced; the library logs the reason instead.
        Assert.DoesNotContain(host.Attached, device => device.deviceName == "Fenlario Sim Dongle");
        Assert.Contains("Easy Call Control is not supported for device: Fenlario Sim Dongle", host.Log);

        host.Control("press a nothing");
        // The bad button press shows up as an ERROR line through the log callback. No INFO line
        // may appear at all.
        await StandInHost.Until(() => host.Log.Any(line => line.StartsWith("ERROR - Control: press a nothing: error: no button nothing")));
        Assert.DoesNotContain(host.Log, line => line.StartsWith("INFO"));
    }

    [Fact]
    public async Task UnpluggedHeadsetIsRemovedAndACommandReachesItAsSoonAsItIsBack()
    {
        var id = host.IdOf(HeadsetA);
        host.Control("unplug a");
        await StandInHost.Until(() => host.Removed.Contains(id));

        // OnAttached runs inside the attached callback, so Ringing is issued as soon as the
        // headset is announced again. The finally clears it so later announcements in other tests
        // don't ring.
        host.OnAttached = device => FenlarioCalls.Ringing(device.deviceId, true);
        try
        {
            host.Control("plug a");
            await host.UntilShows("a", "ring", "1");
        }
        finally
        {
            host.OnAttached = null;
        }

        // The headset came back under a larger id. Turning its ringing off then releases the lock.
        Assert.True(host.IdOf(HeadsetA) > id);
        FenlarioCalls.Ringing(host.IdOf(HeadsetA), false);
        await host.UntilShows("a", "callLock", "none");
    }

    [Fact]
    public async Task HeadsetWhoseControlCannotBeMadeIsNotAnnouncedUntilItCanBe()
    {
        var idB = host.IdOf(HeadsetB);
        host.Control("link down");
        await StandInHost.Until(() => host.Removed.Contains(idB));
        // B comes back preferring a softphone that the SDK doesn't know, so its control can't be made.
        host.Control("softphones b 13");
        host.Control("link up");
        // The failure appears only as a KeyNotFoundException in the log, with no new announcement,
        // so IdOf still gives the old id.
        await StandInHost.Until(() => host.Log.Any(line => line.Contains("KeyNotFoundException")));
        Assert.Equal(idB, host.IdOf(HeadsetB));

        // Back to a softphone list the SDK knows, a link cycle announces B again under a new id.
        host.Control("softphones b 0 10 7");
        host.Control("link down");
        host.Control("link up");
        await StandInHost.Until(() => host.IdOf(HeadsetB) > idB);
    }

    [Fact]
    public async Task RingingRingsTheHeadsetAndRejectsTheCallWhenTurnedOff()
    {
        var id = host.IdOf(HeadsetA);
        // seen counts the button events from before this test, so UntilButtons looks only at the
        // new ones.
        var seen = host.Buttons.Count;

        FenlarioCalls.Ringing(id, true);
        await host.UntilShows("a", "ring", "1");
        FenlarioCalls.Ringing(id, false);

        await host.UntilShows("a", "ring", "0");
        // Turning ringing off rejects the call, and the host hears it as RejectCall true.
        await host.UntilButtons(seen, (id, RejectCall, true));
        await host.UntilShows("a", "callLock", "none");
    }

    [Fact]
    public async Task SetOffHookStartsAcceptsAndEndsCalls()
    {
        var id = host.IdOf(HeadsetA);
        var seen = host.Buttons.Count;

        FenlarioCalls.SetOffHook(id, true);
        await host.UntilButtons(seen, (id, OffHook, true));
        Assert.Equal("1", host.Shows("a", "offHook"));
        FenlarioCalls.SetOffHook(id, false);
        await host.UntilButtons(seen, (id, OffHook, true), (id, OffHook, false));
        await host.UntilShows("a", "offHook", "0");

        FenlarioCalls.Ringing(id, true);
        await host.UntilShows("a", "ring", "1");
        // Going off hook while ringing answers the call: ring drops to 0, offHook rises to 1, and
        // a third OffHook true arrives. UntilButtons matches the expected events in order and
        // allows other events between them.
        FenlarioCalls.SetOffHook(id, true);
        await host.UntilButtons(seen, (id, OffHook, true), (id, OffHook, false), (id, OffHook, true));
        Assert.Equal(("0", "1"), (host.Shows("a", "ring"), host.Shows("a", "offHook")));
        FenlarioCalls.SetOffHook(id, false);
        await host.UntilShows("a", "callLock", "none");
    }

    [Fact]
    public async Task SetHoldHoldsAndResumesOnlyDuringACall()
    {
        var id = host.IdOf(HeadsetA);
        var logged = host.Log.Count;
        // With no call, SetHold is ignored without a logged exception; the 200 ms delay gives any
        // failure time to appear.
        FenlarioCalls.SetHold(id, true);
        await Task.Delay(200);
        Assert.DoesNotContain(host.Log.Skip(logged), line => line.Contains("Exception"));

        var seen = host.Buttons.Count;
        FenlarioCalls.SetOffHook(id, true);
        await host.UntilButtons(seen, (id, OffHook, true));
        FenlarioCalls.SetHold(id, true);
        // During a call, hold reaches the host as Flash true and resume as Flash false.
        await host.UntilButtons(seen, (id, Flash, true));
        await host.UntilShows("a", "hold", "1");
        FenlarioCalls.SetHold(id, false);
        await host.UntilButtons(seen, (id, Flash, true), (id, Flash, false));
        await host.UntilShows("a", "hold", "0");

        FenlarioCalls.SetOffHook(id, false);
        await host.UntilShows("a", "callLock", "none");
    }

    [Fact]
    public async Task MuteMutesAndUnmutesOnlyDuringACall()
    {
        var id = host.IdOf(HeadsetA);
        var logged = host.Log.Count;
        FenlarioCalls.Mute(id, true);
        await Task.Delay(200);
        Assert.DoesNotContain(host.Log.Skip(logged), line => line.Contains("Exception"));

        var seen = host.Buttons.Count;
        FenlarioCalls.SetOffHook(id, true);
        await host.UntilButtons(seen, (id, OffHook, true));
        FenlarioCalls.Mute(id, true);
        // Mute reaches the host as Mute true plus LineBusy true. Unmute reaches it as Mute false
        // plus LineBusy true again.
        await host.UntilButtons(seen, (id, Mute, true), (id, LineBusy, true));
        await host.UntilShows("a", "mute", "1");
        FenlarioCalls.Mute(id, false);
        await host.UntilButtons(seen, (id, Mute, true), (id, LineBusy, true), (id, Mute, false), (id, LineBusy, true));
        await host.UntilShows("a", "mute", "0");

        FenlarioCalls.SetOffHook(id, false);
        await host.UntilShows("a", "callLock", "none");
    }

    [Fact]
    public async Task WhatTheUserDoesOnTheHeadsetReachesTheHost()
    {
        var id = host.IdOf(HeadsetA);
        var seen = host.Buttons.Count;

        FenlarioCalls.Ringing(id, true);
        await host.UntilShows("a", "ring", "1");
        // The hook press answers the ringing call. The mute press, the two flash presses and the
        // second hook press then reach the host as the same events the matching commands produce.
        host.Control("press a hook");
        await host.UntilButtons(seen, (id, OffHook, true));
        host.Control("press a mute");
        await host.UntilButtons(seen, (id, OffHook, true), (id, Mute, true), (id, LineBusy, true));
        host.Control("press a flash");
        await host.UntilButtons(seen, (id, Flash, true));
        host.Control("press a flash");
        await host.UntilButtons(seen, (id, Flash, true), (id, Flash, false));
        host.Control("press a hook");
        await host.UntilButtons(seen, (id, OffHook, true), (id, OffHook, false));

        seen = host.Buttons.Count;
        FenlarioCalls.Ringing(id, true);
        await host.UntilShows("a", "ring", "1");
        // A reject press while ringing gives RejectCall and frees the lock.
        host.Control("press a reject");
        await host.UntilButtons(seen, (id, RejectCall, true));
        await host.UntilShows("a", "callLock", "none");
    }

    [Fact]
    public async Task CommandsForAnUnknownIdAreIgnored()
    {
        var logged = host.Log.Count;

        // 99 serves as an id the host was never given, so neither headset may change.
        FenlarioCalls.Ringing(99, true);
        FenlarioCalls.SetOffHook(99, true);
        FenlarioCalls.SetHold(99, true);
        FenlarioCalls.Mute(99, true);
        await Task.Delay(200);

        Assert.Equal(("0", "0"), (host.Shows("a", "ring"), host.Shows("a", "offHook")));
        Assert.Equal(("0", "0"), (host.Shows("b", "ring"), host.Shows("b", "offHook")));
        // An unchanged log count means the library logged nothing for any of the four calls.
        Assert.Equal(logged, host.Log.Count);
    }

    [Fact]
    public async Task UninitFenlarioTearsTheControlsDownAndReleasesTheCallLock()
    {
        var (id, idB) = (host.IdOf(HeadsetA), host.IdOf(HeadsetB));
        // Both headsets now hold the SDK's lock: A in a call, B ringing.
        FenlarioCalls.Ringing(idB, true);
        FenlarioCalls.SetOffHook(id, true);
        await host.UntilShows("a", "offHook", "1");
        await host.UntilShows("b", "ring", "1");
        Assert.Equal(("sdk", "sdk"), (host.Shows("a", "callLock"), host.Shows("b", "callLock")));

        // The SDK tears an unplugged headset's control down itself; UninitFenlario must still reach the other one.
        host.Control("unplug a");
        await StandInHost.Until(() => host.Removed.Contains(id));
        var logged = host.Log.Count;
        FenlarioCalls.UninitFenlario();

        // Only B can be checked, since A is unplugged, and no exception may follow UninitFenlario.
        await host.UntilShows("b", "callLock", "none");
        await Task.Delay(200);
        Assert.DoesNotContain(host.Log.Skip(logged), line => line.Contains("Exception"));

        // New controls for the other tests: connect the headsets again.
        host.Control("link down");
        // Link down removes both headsets. A is then plugged in and the link brought up, so both
        // are announced with new ids for the later tests.
        await StandInHost.Until(() => host.Removed.Contains(id) && host.Removed.Contains(idB));
        host.Control("plug a");
        host.Control("link up");
        await StandInHost.Until(() => host.IdOf(HeadsetA) > id && host.IdOf(HeadsetB) > idB);
    }
}
