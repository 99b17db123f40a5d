/*
 * Starts and ends calls by queuing work on the shared CommandQueue, keeping the ongoing-call
 * count, hold and mute fields of the inherited state in step with ICallControl hook, hold and mute
 * commands. Starting the first call takes the call lock from CallLockHandler, and ending all calls
 * releases it. Where a device signal is expected, an AwaitSignals listener is created before the
 * control calls and awaited after them. Each state change is pushed to subscribers through the
 * BehaviorSubject.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Modules.CallControl;
using Fenlario.NET.Sdk.Modules.CallControl.Signals;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Helpers;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Commands
{
    class HookHandler : StateSubscriber
    {
        readonly ICallControl callControl;
        readonly CallLockHandler callLockHandler;
        readonly BehaviorSubject<InternalState> stateHandler;
        readonly CommandQueue commandQueue;
        readonly AwaitSignals awaitSignals;

        public HookHandler(ICallControl callControl, CallLockHandler callLockHandler, BehaviorSubject<InternalState> stateHandler, CommandQueue commandQueue, AwaitSignals awaitSignals) : base(stateHandler) 
        {
            this.callControl = callControl;
            this.callLockHandler = callLockHandler;
            this.stateHandler = stateHandler;
            this.commandQueue = commandQueue;
            this.awaitSignals = awaitSignals;
        }
        
        public Task<Unit> QueueStartCall()
        {
            return commandQueue.PushToQueue(() => StartCall());
        }
        
        /// <summary>
        /// Passing endAll as true takes the same path as QueueEndAllCalls.
        /// </summary>
        public Task<Unit> QueueEndCall(bool fromDevice, bool endAll = false)
        {
            return commandQueue.PushToQueue(() => EndCall(fromDevice, endAll));
        }
        
        public Task<Unit> QueueEndAllCalls(bool fromDevice)
        {
            return commandQueue.PushToQueue(() => EndCall(fromDevice, true));
        }
        
        /// <summary>
        /// An incoming call awaiting a response blocks starting. Otherwise hold state is checked
        /// before the count: for example, 0 calls not on hold takes the lock and goes off-hook,
        /// while 2 calls not on hold only sends hold(true).
        /// </summary>
        public async Task StartCall(bool fromDevice = false)
        {
            if (state.IncomingCall == IncomingCallState.AwaitingResponse)
                throw new SdkUsageException("Cannot start a new call while another call is incoming. If you wish to answer/accept the incoming call, please use AcceptIncomingCall/RejectIncomingCall instead.");
            
            if (state.HoldState == HoldState.OnHold)
                StartNewCallWhileOnHold();
            else
                if (state.OngoingCalls == 0)
                    await StartFirstCall(fromDevice);
                else
                    StartSubsequentCalls();
            
            // The counter rises only after the chosen branch returns, so an exception thrown there
            // leaves the count unchanged.
            state.OngoingCalls += 1;
            stateHandler.OnNext(state);
        }
        
        public async Task EndCall(bool fromDevice = false, bool endAll = false)
        {
            if (state.IncomingCall == IncomingCallState.AwaitingResponse)
                throw new SdkUsageException("Cannot end a call while another call is incoming. If you wish to answer/accept the incoming call, please use AcceptIncomingCall/RejectIncomingCall instead.");

            if (state.OngoingCalls == 0)
                throw new SdkUsageException("Cannot end call as there are no calls in progress.");
        
            // With one call left, or with endAll set, every call is torn down. Otherwise, for
            // example with 3 calls not on hold, the current call ends and the next one resumes,
            // leaving 2.
            if (state.OngoingCalls == 1 | endAll)
                await EndAllCalls();
            else
                if (state.HoldState == HoldState.OnHold)
                    EndCallWhileOnHold();
                else
                    await EndCurrentCall(fromDevice);
        }

        private async Task StartFirstCall(bool fromDevice)
        {
            await callLockHandler.TakeCallLock();
            // With fromDevice true, no HookSwitch signal is listed for Listen.
            var signalTypes = fromDevice ? Array.Empty<(SignalType, bool)>() : new []{(SignalType.HookSwitch, true)};
            var offHookCompleted = awaitSignals.Listen(signalTypes).ShareLastHot();
            callControl.OffHook(true);
            await offHookCompleted;
            state.HoldState = HoldState.NotOnHold;
            // A first call always starts with hold state NotOnHold and mute state Unmuted.
            state.MuteState = MuteState.Unmuted;
            stateHandler.OnNext(state);
        }

        private void StartSubsequentCalls()
        {
            callControl.Hold(true);
        }

        private void StartNewCallWhileOnHold()
        {
            callControl.OffHook(true);
            callControl.Hold(true);
            state.HoldState = HoldState.NotOnHold;
            stateHandler.OnNext(state);
        }
        
        private async Task EndAllCalls()
        {
            // State is reset and published before the device is told to unmute, go on-hook and
            // clear hold. No signal is awaited, and the call lock is released last.
            state.HoldState = HoldState.NoOngoingCalls;
            state.MuteState = MuteState.NoOngoingCalls;
            state.OngoingCalls = 0;
            stateHandler.OnNext(state);
            callControl.Mute(false);
            callControl.OffHook(false);
            callControl.Hold(false);
            await callLockHandler.ReleaseCallLock();
        }
        
        private async Task EndCurrentCall(bool fromDevice)
        {            
            // The count is lowered before ResumeNextCall reads it. Going from 2 to 1, for example,
            // makes ResumeNextCall send Hold(false).
            state.OngoingCalls -= 1;
            stateHandler.OnNext(state);
            var holdCompleted = SendHoldCallSignalAndWaitForAck(fromDevice);
            await holdCompleted;
            var offHookCompleted = ResumeNextCall(fromDevice);
            stateHandler.OnNext(state);
            await offHookCompleted;
        }

        IObservable<Unit> SendHoldCallSignalAndWaitForAck(bool fromDevice)
        {
            // When the device started the end, a Flash signal is listed along with the on-hook
            // switch.
            var signalTypes = fromDevice
                ? new[] { (SignalType.HookSwitch, false), (SignalType.Flash, true) }
                : new[] { (SignalType.HookSwitch, false) };
            var holdCompleted = awaitSignals.Listen(signalTypes).ShareLastHot();

            callControl.Hold(true);
            callControl.OffHook(false);
            return holdCompleted;
        }

        IObservable<Unit> ResumeNextCall(bool fromDevice)
        {
            var signalTypes = fromDevice
                ? new[] { (SignalType.HookSwitch, true), (SignalType.Flash, true) }
                : new[] { (SignalType.HookSwitch, true) };
            var offHookCompleted = awaitSignals.Listen(signalTypes).ShareLastHot();

            callControl.OffHook(true);
            // Hold stays set while more than one call remains, so one remaining call gives
            // Hold(false) and two give Hold(true).
            callControl.Hold(state.OngoingCalls != 1);
            return offHookCompleted;
        }
        
        internal Task<Unit> QueueOffHook() { return commandQueue.PushToQueue(() => new Task(() => callControl.OffHook(false))); }

        /// <summary>
        /// Only the count changes and is published; no device command is sent.
        /// </summary>
        private void EndCallWhileOnHold()
        {
            state.OngoingCalls -= 1;
            stateHandler.OnNext(state);
        }
    }
}
