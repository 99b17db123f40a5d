/*
 * Builds single and multi call control objects for a device on top of the lower-level call control
 * factory. Each create call first gathers a fresh bundle of dependencies and then constructs the
 * wrapper from it. When an initial state is given, it is applied before the object is returned, so
 * a failure there surfaces from the create call itself.
 */
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Modules.CallControl;
using Fenlario.NET.Sdk.Modules.CallControl.Signals;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;
using Fenlario.NET.Sdk.ToolsAndHelpers;
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl;

/// <inheritdoc cref="IEasyCallControlFactory"/>
public class EasyCallControlFactory : IEasyCallControlFactory
{
    private readonly CallControlFactory callControlFactory;
    private readonly ILogger logger;


    public EasyCallControlFactory(IApi coreApi)
    {
        callControlFactory = new(coreApi);
        // The cast throws InvalidCastException if the supplied API does not also implement
        // IApiInternal.
        logger = ((IApiInternal)coreApi).Logger;
    }

    /// <summary>
    /// Plain holder that carries the objects one wrapper needs from GetSharedDependencies to the
    /// wrapper constructors.
    /// </summary>
    private sealed class SharedEccInstance
    {
        public SetupCommandHandler commands;
        public SetupStateHandler stateHandler;
        public IObservable<ICallControlSignal> deviceSignals;
        public IConnection connectionToUse;
        public IObservable<Unit> onDisconnect;
    }

    #region Factory surface ----------------------------------------------------

    public virtual async Task<ISingleCallControl> CreateSingleCallControl(IDevice device, SingleInitialState? initialState = null)
    {
        var shared = await GetSharedDependencies(device);

        SingleCallControl singleCallControl = new SingleCallControl(shared.connectionToUse, shared.onDisconnect, shared.deviceSignals, shared.commands, shared.stateHandler, logger);

        if (initialState != null)
        {
            // Single call control maps CallActive to 0 or 1 ongoing calls and never requests hold;
            // for example CallActive true with IsMuted true becomes SetInitialState(1, true,
            // false).
            var ongoingCalls = initialState.CallActive ? 1u : 0;
            await singleCallControl.SetInitialState(ongoingCalls, initialState.IsMuted, false);
        }

        return singleCallControl;
    }

    /// <inheritdoc />
    public virtual async Task<IMultiCallControl> CreateMultiCallControl(IDevice device, MultiInitialState? initialState = null)
    {
        var shared = await GetSharedDependencies(device);

        var multiCallControl = new MultiCallControl(shared.connectionToUse, shared.onDisconnect, shared.deviceSignals, shared.commands, shared.stateHandler, logger);

        if (initialState != null)
        {
            await multiCallControl.SetInitialState(initialState.OngoingCalls, initialState.IsMuted, initialState.IsOnHold);
        }

        return multiCallControl;
    }

    public virtual bool SupportsEasyCallControl(IDevice potentialDevice) => callControlFactory.SupportsCallControl(potentialDevice);

    #endregion

    /// <summary>
    /// Each call creates a new call control, state handler and command handler, so two wrappers
    /// made for the same device share no state.
    /// </summary>
    private async Task<SharedEccInstance> GetSharedDependencies(IDevice device)
    {
        var callControl = await callControlFactory.CreateCallControl(device);

        var stateHandler = new SetupStateHandler();
        // Share puts the device signals behind one ref-counted subscription, so the command
        // handler built here and the signal router built later read the same stream without
        // subscribing the source twice.
        var deviceSignals = callControl.DeviceSignals.Share();
        var commands = new SetupCommandHandler(callControl, deviceSignals, stateHandler, logger);

        return new()
        {
            commands = commands,
            stateHandler = stateHandler,
            deviceSignals = deviceSignals,
            connectionToUse = callControl.Connection,
            onDisconnect = callControl.OnDisconnect
        };
    }
}
