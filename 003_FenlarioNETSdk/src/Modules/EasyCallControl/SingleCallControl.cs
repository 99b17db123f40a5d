using System.Reactive;
using System.Reactive.Subjects;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Modules.CallControl.Signals;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl;

/// <summary>
///     The Single Call Control interface is intended for UC clients that supports a single active call at any given time.
///     In this case the non-active calls on other paired phones is not informed to the PC client. This also means that the
///     client cannot hold or swap calls. The call will simply toggle between hold and unhold.<br />
///     There <strong>will be</strong> callback and/or events exposed which will allows the client to interact with the
///     Fenlario Device and perform device specific actions like muting and offhook.
/// </summary>
internal class SingleCallControl : EasyCallControlBase, ISingleCallControl
{
    private readonly BehaviorSubject<InternalState> internalState;
    private readonly ISetupCommandHandler commands;

    /// <inheritdoc cref="ISingleCallControl.CallActive" />
    public IObservable<bool> CallActive { get; }


    public SingleCallControl(
        IConnection connection,
        IObservable<Unit> onDisconnect,
        IObservable<ICallControlSignal> deviceSignals,
        ISetupCommandHandler commands,
        SetupStateHandler stateHandler,
        ILogger logger
    )
        : base(connection, onDisconnect, deviceSignals, commands, stateHandler, logger, false)
    {
        this.commands = commands;

        CallActive = stateHandler.CallActive;
        internalState = stateHandler.InternalState;
    }

    public override async Task StartCall()
    {
        if (internalState.Value.OngoingCalls == 1)
            throw new SdkUsageException("Please end the call before starting a new one.");

        await commands.HookHandler.QueueStartCall();
    }

    /// <inheritdoc cref="ISingleCallControl.AcceptIncomingCall" />
    public Task AcceptIncomingCall()
    {
        return commands.IncomingCallHandler.QueueAcceptIncomingCall(AcceptIncomingCallBehavior.EndCurrent, isAcceptedFromDevice: false);
    }
}
