using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Modules.CallControl;
using Fenlario.NET.Sdk.Modules.CallControl.Signals;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Commands;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Helpers;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;
using System;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl;

// Separate command handler and setup state handler to avoid
// the state being accessible from the command handler - which
// after all should only know a command set and a state
internal class SetupCommandHandler : ISetupCommandHandler
{
    /// <summary>
    /// The hook handler - call start/end control
    /// </summary>
    public HookHandler HookHandler { get; }

    /// <summary>
    /// The mute state -  mute control
    /// </summary>
    public MuteHandler MuteHandler { get; }

    /// <summary>
    /// The incoming call handler
    /// </summary>
    public IncomingCallHandler IncomingCallHandler { get; }

    /// <summary>
    /// The hold handler
    /// </summary>
    public HoldHandler HoldHandler { get; }

    /// <summary>
    /// The swap handler
    /// </summary>
    public SwapHandler SwapHandler { get; }

    public DeviceState DeviceState { get; }

    public ITeardownHandler TeardownHandler { get; }

    public SetupCommandHandler(ICallControl callControl, IObservable<ICallControlSignal> deviceSignals, SetupStateHandler stateHandler, ILogger logger)
    {
        var callLockHandler = new CallLockHandler(callControl, stateHandler.InternalState, logger);
        TeardownHandler = new TeardownHandler(stateHandler, callLockHandler, logger);

        var awaitSignals = new AwaitSignals(deviceSignals, stateHandler.InternalState, logger);

        var commandQueue = new CommandQueue(TeardownHandler);
        HookHandler = new HookHandler(
            callControl,
            callLockHandler,
            stateHandler.InternalState,
            commandQueue,
            awaitSignals);
        MuteHandler = new MuteHandler(
            callControl,
            stateHandler.InternalState,
            commandQueue);
        HoldHandler = new HoldHandler(
            callControl,
            stateHandler.InternalState,
            commandQueue,
            awaitSignals);
        IncomingCallHandler = new IncomingCallHandler(
            callControl,
            callLockHandler,
            stateHandler.InternalState,
            HookHandler,
            commandQueue);
        SwapHandler = new SwapHandler(
            stateHandler.InternalState,
            commandQueue);
        DeviceState = new DeviceState(
            HookHandler,
            HoldHandler,
            MuteHandler,
            stateHandler.InternalState);
    }
}
