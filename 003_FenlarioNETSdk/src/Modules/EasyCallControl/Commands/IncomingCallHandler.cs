/*
 * Runs the incoming-call flow for easy call control: signalling a call, accepting it and rejecting
 * it, each pushed through the shared command queue. All three mutate the inherited state object
 * and republish it through stateHandler, so other handlers observe each step. Signalling takes the
 * call lock, marks the call AwaitingResponse and starts the device ringer. It then waits on the
 * state stream until the call is accepted, rejected or cleared, or until the ring timeout elapses.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Helpers;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Commands
{
    class IncomingCallHandler : StateSubscriber
    {
        private readonly CallControl.ICallControl callControl;
        private readonly CallLockHandler callLockHandler;
        private readonly BehaviorSubject<InternalState> stateHandler;
        private readonly HookHandler hookHandler;

        private readonly CommandQueue commandQueue;

        public IncomingCallHandler(
            CallControl.ICallControl callControl,
            CallLockHandler callLockHandler,
            BehaviorSubject<InternalState> stateHandler,
            HookHandler hookHandler,
            CommandQueue commandQueue
        )
            : base(stateHandler)
        {
            this.callControl = callControl;
            this.callLockHandler = callLockHandler;
            this.stateHandler = stateHandler;
            this.hookHandler = hookHandler;
            this.commandQueue = commandQueue;
        }

        public Task<Unit> QueueAcceptIncomingCall(AcceptIncomingCallBehavior behavior, bool isAcceptedFromDevice)
        {
            return commandQueue.PushToQueue(() => AcceptIncomingCall(behavior, isAcceptedFromDevice));
        }

        public Task<Unit> QueueRejectIncomingCall()
        {
            return commandQueue.PushToQueue(RejectIncomingCall);
        }

        /// <summary>
        /// ringTimeout is in milliseconds; the default of 15000 gives 15 seconds to answer before
        /// the call is rejected.
        /// </summary>
        public Task<bool> QueueSignalIncomingCall(int ringTimeout = 15000)
        {
            // The returned task is completed from the answer stream, not by the queue task, so
            // callers wait for accept or reject rather than only for the ring to start.
            var promise = new TaskCompletionSource<bool>();
            var qTask = commandQueue.PushToQueue(async () =>
            {
                var observable = await SignalIncomingCall(ringTimeout);
                observable.Subscribe(
                    isAccepted =>
                    {
                        // Once the answer is delivered, the incoming state moves to NoIncoming.
                        promise.TrySetResult(isAccepted);
                        UpdateIncomingCallState(IncomingCallState.NoIncoming);
                    },
                    err => { promise.TrySetResult(false); },
                    () => { promise.TrySetResult(false); }
                );
            });
            // If the queued work itself faults, the promise fails with the aggregate's first inner
            // exception instead of getting a result.
            qTask.ContinueWith(t => promise.TrySetException(t.Exception.InnerException),
                TaskContinuationOptions.OnlyOnFaulted);

            return promise.Task;
        }

        private async Task<IObservable<bool>> SignalIncomingCall(int ringTimeout)
        {
            await callLockHandler.TakeCallLock();
            UpdateIncomingCallState(IncomingCallState.AwaitingResponse);
            callControl.Ring(true);
            // Only Accepted or Rejected pass through, and Take(1) keeps the first; TakeWhile
            // completes without a value if the state returns to NoIncoming, which the promise
            // reports as false. On timeout or any other error, Catch runs RejectIncomingCall and
            // emits the inherited state after it was set to Rejected, which maps to false.
            return stateHandler
                .TakeWhile(state => state.IncomingCall != IncomingCallState.NoIncoming)
                .Where(state => state.IncomingCall == IncomingCallState.Accepted ||
                                state.IncomingCall == IncomingCallState.Rejected
                )
                .Take(1)
                .Timeout(TimeSpan.FromMilliseconds(ringTimeout))
                .Catch<InternalState, Exception>(ex => RejectIncomingCall().ToObservable().Select(_ => state))
                .Select(newState => newState.IncomingCall == IncomingCallState.Accepted);
        }

        private async Task AcceptIncomingCall(AcceptIncomingCallBehavior behavior, bool isAcceptedFromDevice)
        {
            // Accepting is valid only while a signalled call is waiting; this also refuses a
            // second accept once the state has moved to ResolvingResponse.
            if ( state.IncomingCall != IncomingCallState.AwaitingResponse )
            {
                throw new SdkUsageException("Cannot accept as there are no incoming calls.");
            }

            // ResolvingResponse is set before any await, so a later accept or reject is refused
            // while the hook changes run.
            UpdateIncomingCallState(IncomingCallState.ResolvingResponse);
            callControl.Ring(false);

            // With no ongoing call, or with the current call on hold, the new call is started
            // directly.
            if ( state.HoldState == HoldState.OnHold || state.OngoingCalls == 0 ) // The current call is on hold or there is no call, proceed to accept the call.
            {
                await hookHandler.StartCall(isAcceptedFromDevice);
            }
            else if (
                behavior == AcceptIncomingCallBehavior
                    .EndCurrent // There is an active call that we wish to end, before accepting the incoming call.
            )
            {
                // EndCall runs before StartCall so the active call is ended first.
                await hookHandler.EndCall(isAcceptedFromDevice, false);
                await hookHandler.StartCall(isAcceptedFromDevice);
            }
            else if (
                behavior == AcceptIncomingCallBehavior
                    .HoldCurrent // There is an active call that we don't want to end.
            )
            {
                await hookHandler.StartCall(isAcceptedFromDevice);
            }

            // Accepted and the cleared hold state go out in one published update, which the
            // signalling stream turns into a true result.
            state.IncomingCall = IncomingCallState.Accepted;
            state.HoldState = HoldState.NotOnHold;
            stateHandler.OnNext(state);
        }

        private async Task RejectIncomingCall()
        {
            if ( state.IncomingCall != IncomingCallState.AwaitingResponse )
            {
                throw new SdkUsageException("Cannot reject as there are no incoming calls.");
            }

            // Ringing stops and the state becomes Rejected before the lock is released, so the
            // signalling stream resolves false without waiting for the release.
            callControl.Ring(false);
            UpdateIncomingCallState(IncomingCallState.Rejected);
            await callLockHandler.ReleaseCallLock();
        }

        /// <summary>
        /// Publishing the mutated object through the BehaviorSubject notifies subscribers and makes
        /// it the first value any new subscriber receives.
        /// </summary>
        private void UpdateIncomingCallState(IncomingCallState incomingCallState)
        {
            state.IncomingCall = incomingCallState;
            stateHandler.OnNext(state);
        }
    }
}
