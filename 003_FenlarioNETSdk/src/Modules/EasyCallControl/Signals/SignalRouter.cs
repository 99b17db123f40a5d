/*
 * Turns raw device signals into queued call-control commands. Each signal is first tagged as
 * accepted or ignored: ignored when it exactly matches an entry in the shared state's
 * IgnoreSignals (the signals AwaitSignals is waiting for), or when it is a Flash and flash is
 * disabled. Accepted signals are routed by type to the hook, mute, hold, swap and incoming-call
 * handlers, with the action picked from the current incoming-call status and ongoing call count.
 * Every subscription derives from the tagged stream, so all of them stop on teardown.
 */
using System.Reactive.Subjects;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Modules.CallControl.Signals;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Commands;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Helpers;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;
using Fenlario.NET.Sdk.ToolsAndHelpers;
using static System.Reactive.Linq.Observable;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Signals;

internal class SignalRouter : StateSubscriber
{
    private readonly ISetupCommandHandler commands;
    private readonly IObservable<ICallControlSignal> deviceSignals;
    private readonly bool enableFlash;
    private readonly ILogger logger;

    public SignalRouter(BehaviorSubject<InternalState> internalState, ISetupCommandHandler commands, IObservable<ICallControlSignal> deviceSignals, bool enableFlash, ILogger logger) : base(internalState)
    {
        this.commands = commands;
        this.deviceSignals = deviceSignals;
        this.enableFlash = enableFlash;
        this.logger = logger;
    }

    public void SetupSignalListeners()
    {
        // Share lets the subscriptions below use one upstream subscription, so each signal's
        // accepted flag is computed once and every branch sees the same verdict.
        var extendedSignals = GetExtendedSignals().Share();

        var acceptedSignals = extendedSignals.Where(signal => signal.Accepted)
                                             .Select(tuple => tuple.DeviceSignal);

        var ignoredSignals = extendedSignals.Where(signal => !signal.Accepted)
                                            .Select(tuple => tuple.DeviceSignal);

        // Accepted signals
        acceptedSignals.Subscribe(signal => logger.Write($"Accepted signal: {signal.Type} [{signal.Value}]"));

        // Ignored signals
        ignoredSignals.Subscribe(signal => logger.Write($"Ignored signal: {signal.Type} [{signal.Value}]"));

        // Hook switch
        acceptedSignals.Where(signal => signal.Type == SignalType.HookSwitch)
                       .Subscribe(signal =>
                        {
                            // HookSwitch true while a call is ringing answers it and ends the
                            // current call; the return keeps the later checks from also starting a
                            // call.
                            if (signal.Value && state.IncomingCall == IncomingCallState.AwaitingResponse)
                            {
                                commands.IncomingCallHandler.QueueAcceptIncomingCall(AcceptIncomingCallBehavior.EndCurrent, isAcceptedFromDevice: true);
                                return;
                            }

                            // HookSwitch false with calls running: if a call is also ringing,
                            // QueueOffHook is queued; otherwise the current call is ended as
                            // device-initiated.
                            if (!signal.Value && state.OngoingCalls > 0)
                            {
                                if (state.IncomingCall == IncomingCallState.AwaitingResponse)
                                    commands.HookHandler.QueueOffHook();
                                else
                                    commands.HookHandler.QueueEndCall(fromDevice: true, endAll: false);
                            }

                            // Only reached with no call ringing, so HookSwitch true with zero
                            // calls starts a new call.
                            if (signal.Value && state.OngoingCalls == 0)
                                commands.HookHandler.QueueStartCall();
                        });

        // Phone mute
        acceptedSignals.Where(signal => signal.Type == SignalType.PhoneMute)
                       .Subscribe(_ => commands.MuteHandler.QueueToggleMute(fromDevice: true));

        // Flash
        acceptedSignals.Where(signal => signal.Type == SignalType.Flash)
                       .Subscribe(async _ =>
                        {
                            // Priority order: answer a ringing call and hold the current one; else
                            // with two or more calls swap them (e.g. OngoingCalls 2, nothing
                            // ringing); else toggle hold.
                            if (state.IncomingCall == IncomingCallState.AwaitingResponse)
                                await commands.IncomingCallHandler.QueueAcceptIncomingCall(AcceptIncomingCallBehavior.HoldCurrent, isAcceptedFromDevice: true);
                            else if (state.OngoingCalls > 1)
                                await commands.SwapHandler.QueueSwapCalls();
                            else
                                await commands.HoldHandler.QueueToggleHold();
                        });

        // Reject
        acceptedSignals.Where(signal => signal.Type == SignalType.RejectCall)
                       .Subscribe(_ =>
                        {
                            // Reject signals with no ringing call are dropped.
                            if (state.IncomingCall == IncomingCallState.AwaitingResponse)
                                commands.IncomingCallHandler.QueueRejectIncomingCall();
                        });
    }

    internal IObservable<(ICallControlSignal DeviceSignal, bool Accepted)> GetExtendedSignals()
    {
        return deviceSignals.Select(signal =>
                                    {
                                        // Only an exact type and value match ignores a signal;
                                        // e.g. with IgnoreSignals [(HookSwitch,true)], HookSwitch
                                        // false is still accepted.
                                        var accepted = !state.IgnoreSignals.Any(tuple => tuple.Type == signal.Type && tuple.Value == signal.Value);
                                        if (signal.Type == SignalType.Flash && !enableFlash)
                                            accepted = false;

                                        return (signal, accepted);
                                    })
                            .TakeUntil(commands.TeardownHandler.OnTeardown);
    }
}
