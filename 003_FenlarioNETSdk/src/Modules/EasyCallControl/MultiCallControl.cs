/*
 * Extends the shared call control base with multi-call features. The ongoing call count, hold
 * state and swap requests are exposed from the state handler. Start, accept, hold, resume and
 * end-all actions are queued on the command handler's sub-handlers. MultiInitialState carries
 * validated starting values that the factory applies after construction.
 */
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Modules.CallControl.Signals;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl;

internal class MultiCallControl : EasyCallControlBase, IMultiCallControl
{
    public IObservable<int> OngoingCalls { get; }
    public IObservable<HoldState> HoldState { get; }
    public IObservable<Unit> SwapRequest { get; }

    /// <summary>
    /// The base keeps its handler in a private field behind an interface, so this class holds its
    /// own reference, typed concretely.
    /// </summary>
    private readonly SetupCommandHandler commands;

    public MultiCallControl(IConnection connection, IObservable<Unit> onDisconnect, IObservable<ICallControlSignal> deviceSignals, SetupCommandHandler commands, SetupStateHandler stateHandler, ILogger logger) : base(connection, onDisconnect, deviceSignals, commands, stateHandler, logger)
    {
        this.commands = commands;

        OngoingCalls = stateHandler.OngoingCalls;
        HoldState = stateHandler.HoldState;
        SwapRequest = stateHandler.SwapEvents;
    }

    public override Task StartCall()
    {
        return commands.HookHandler.QueueStartCall();
    }

    /// <summary>
    /// Accepting ends the current call by default; the behavior is passed unchanged to the incoming
    /// call handler.
    /// </summary>
    public Task AcceptIncomingCall(AcceptIncomingCallBehavior behavior = AcceptIncomingCallBehavior.EndCurrent)
    {
        return commands.IncomingCallHandler.QueueAcceptIncomingCall(behavior, false);
    }

    public Task Hold()
    {
        return commands.HoldHandler.QueueSetHold(Types.HoldState.OnHold);
    }

    public Task Resume()
    {
        return commands.HoldHandler.QueueSetHold(Types.HoldState.NotOnHold);
    }

    public Task EndAll()
    {
        return commands.HookHandler.QueueEndAllCalls(false);
    }

}

public sealed class MultiInitialState
{
    public uint OngoingCalls { get; }
    public bool IsMuted { get; }
    public bool IsOnHold { get; }

    public MultiInitialState(uint ongoingCalls = 0, bool isMuted = false, bool isOnHold = false)
    {
        OngoingCalls = ongoingCalls;
        IsMuted = isMuted;
        IsOnHold = isOnHold;

        // Properties are assigned first, but any zero-call state with mute or hold then throws;
        // for example new MultiInitialState(0, isOnHold: true) throws SdkUsageException, while (2,
        // true, true) is accepted.
        if (ongoingCalls == 0 && IsMuted)
            throw new SdkUsageException("Invalid parameter: isMuted cannot be true if ongoingCalls is zero.");

        if (ongoingCalls == 0 && IsOnHold)
            throw new SdkUsageException("Invalid parameter: isOnHold cannot be true if ongoingCalls is zero.");
    }
}
