/*
 * Changes the hold state of the current call by queuing work on a shared CommandQueue, so hold
 * commands run one after another with the other queued commands. Each queued action checks and
 * updates the inherited state and publishes it through the BehaviorSubject. It then sends hold and
 * off-hook commands to ICallControl and waits on AwaitSignals for a hook-switch signal before it
 * completes. When more than one call is ongoing, a resume takes a separate path that sends a
 * hold(false) then hold(true) pair while off-hook.
 */
using System;
using System.Collections.Generic;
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
    class HoldHandler : StateSubscriber
    {
        readonly ICallControl callControl;
        readonly BehaviorSubject<InternalState> stateHandler;
        readonly CommandQueue commandQueue;
        readonly AwaitSignals awaitSignals;

        public HoldHandler(ICallControl callControl, BehaviorSubject<InternalState> stateHandler, CommandQueue commandQueue, AwaitSignals awaitSignals) : base(stateHandler)
        {
            this.callControl = callControl;
            this.stateHandler = stateHandler;
            this.commandQueue = commandQueue;
            this.awaitSignals = awaitSignals;
        }

        public Task<Unit> QueueSetHold(HoldState newHoldState)
        {
            return commandQueue.PushToQueue(() => SetHold(newHoldState));
        }
        /// <summary>
        /// The new state is worked out inside the queued lambda, so it reads the hold state when
        /// the command runs, after earlier queued commands, not when the toggle is requested. Any
        /// state other than OnHold, including NoOngoingCalls, toggles to OnHold.
        /// </summary>
        public Task<Unit> QueueToggleHold()
        {
            return commandQueue.PushToQueue(() =>
            {
                var newHoldState = state.HoldState == HoldState.OnHold ? HoldState.NotOnHold : HoldState.OnHold;
                return SetHold(newHoldState);
            });
        }

        private async Task SetHold(HoldState newHoldState)
        {
            // Holding or resuming with zero ongoing calls is a usage error, and the message names
            // the requested action: NotOnHold gives "Cannot resume call as there are no calls in
            // progress."
            if (state.OngoingCalls == 0)
            {
                var holdOrResume ="hold";
                if (newHoldState != HoldState.OnHold) {
                    holdOrResume = "resume";
                }
                throw new SdkUsageException("Cannot "+holdOrResume+" call as there are no calls in progress.");
            }

            
            if (state.OngoingCalls > 1 && newHoldState == HoldState.NotOnHold)
            { 
                await ResumeWhileMultiple();
                /*
                This comes from the following business rule:
                -"Resume a call, while a call is on hold" -> goes offhook & hold(false), which signals the UPA (and the bud) to toggle which call is on hold
                */
            }
            else 
            {
                // State is published before the device acknowledges, so subscribers see the new
                // hold state while the signal wait below is still pending.
                state.HoldState = newHoldState;
                stateHandler.OnNext(state);

                var isOffHook = newHoldState == HoldState.NotOnHold;
                var shouldHold = newHoldState == HoldState.OnHold;

                var signalTypes = new List<(SignalType, bool)>()
                {
                    (SignalType.HookSwitch, isOffHook),
                };

                // The listener is created before any control call is sent. It expects the hook
                // switch to report off-hook when resuming and on-hook when holding.
                var holdCompleted = awaitSignals.Listen(signalTypes.ToArray()).ShareLastHot();

                // The order depends on direction: holding sets hold and then goes on-hook, while
                // resuming goes off-hook first and then clears hold.
                if (shouldHold)
                {
                    callControl.Hold(shouldHold);
                    callControl.OffHook(isOffHook);
                }
                else
                {
                    callControl.OffHook(isOffHook);
                    callControl.Hold(shouldHold); 
                }
            
            
                await holdCompleted;
            }
        }
        
        /// <summary>
        /// Unlike the single-call path in SetHold, the state here is updated only after the
        /// off-hook signal arrives.
        /// </summary>
        private async Task ResumeWhileMultiple() {
            var holdResumeCompleted = awaitSignals.Listen(new[] { (SignalType.HookSwitch, true) }).ShareLastHot();
            callControl.OffHook(true);
            callControl.Hold(false);
            callControl.Hold(true);

            await holdResumeCompleted;
            state.HoldState = HoldState.NotOnHold;
            stateHandler.OnNext(state);
        }
    }
}
