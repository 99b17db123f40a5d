/*
 * Provides the call-control surface shared by the single and multi call variants on top of a
 * command handler and a state handler. Action methods queue commands on the command handler's
 * sub-handlers and return those tasks. The mute and ring observables come straight from the state
 * handler. The constructor arranges an automatic teardown on the first disconnect. It also starts
 * a signal router over the state handler's internal state and the device signals.
 */
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Modules.CallControl.Signals;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl;

internal abstract class EasyCallControlBase : IEasyCallControlBase
{
    internal readonly Signals.SignalRouter signalRouter;
    private readonly ISetupCommandHandler commands;
    private readonly ILogger logger;

    public IConnection Connection { get; }
    public IObservable<Unit> OnDisconnect { get; }
    public IObservable<MuteState> MuteState { get; }
    public IObservable<bool> RingState { get; }

    protected EasyCallControlBase(IConnection connection, IObservable<Unit> onDisconnect, IObservable<ICallControlSignal> deviceSignals, ISetupCommandHandler commands, SetupStateHandler stateHandler, ILogger logger, bool enableFlashSignals = true)
    {
        this.logger = logger;
        Connection = connection;
        OnDisconnect = onDisconnect;

        MuteState = stateHandler.MuteState;
        RingState = stateHandler.RingState;
        this.commands = commands;

        // Reacts only to the first disconnect, and not at all once the teardown handler has
        // signalled teardown; this path passes false so no call lock release is attempted.
        OnDisconnect
            .Take(1)
            .TakeUntil(this.commands.TeardownHandler.OnTeardown)
            .Subscribe(async _ => await Teardown(tryReleaseCallLock: false));

        // The router is kept in an internal field, and its listeners are set up right away during
        // construction rather than on first subscription.
        signalRouter = new(stateHandler.InternalState, commands, deviceSignals, enableFlashSignals, logger);
        signalRouter.SetupSignalListeners();
    }



    public abstract Task StartCall();

    public Task EndCall()
    {
        return commands.HookHandler.QueueEndCall(false, false);
    }

    public Task Mute()
    {
        return commands.MuteHandler.QueueSetMute(Types.MuteState.Muted);
    }

    public Task Unmute()
    {
        return commands.MuteHandler.QueueSetMute(Types.MuteState.Unmuted);
    }

    public Task RejectIncomingCall()
    {
        return commands.IncomingCallHandler.QueueRejectIncomingCall();
    }

    public Task<bool> SignalIncomingCall(int ringTimeout = 15000)
    {
        return commands.IncomingCallHandler.QueueSignalIncomingCall(ringTimeout);
    }

    public Task Teardown(bool tryReleaseCallLock = true)
    {
        // Ending all calls is queued before teardown starts; that task is not awaited, so the
        // returned task reflects the teardown only.
        commands.HookHandler.QueueEndAllCalls(false);
        return commands.TeardownHandler.Teardown(tryReleaseCallLock);
    }

    public async Task SetInitialState(uint ongoingCalls, bool muted = false, bool onHold = false)
    {
        // This may look redundant, but really just maintains a uniform error 
        if (ongoingCalls == 0 && (muted || onHold))
        {
            // Example: ongoingCalls 0 with muted true logs this message at Error level and throws
            // SdkUsageException before anything reaches the device state.
            const string errorMessage = $"Unable to set initial state: IsMuted or IsOnHold cannot be true unless a call is started.\nSet CallActive to true for SingleCallControl, or OngoingCalls to 1 or more for MultiCallControl.";
            logger.Write(errorMessage, LogLevel.Error, StackLayer.NetLib);
            throw new SdkUsageException(errorMessage);
        }

        await commands.DeviceState.SetInitialState(ongoingCalls, muted, onHold);
    }

}
