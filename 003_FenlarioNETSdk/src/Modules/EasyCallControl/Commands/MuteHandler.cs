/*
 * Sets or toggles device mute for easy call control through the shared command queue, keeping the
 * inherited mute state in step with the device.
 */
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Helpers;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Commands
{
    class MuteHandler : StateSubscriber
    {
        private readonly CallControl.ICallControl callControl;
        private readonly BehaviorSubject<InternalState> stateHandler;

        private readonly CommandQueue commandQueue;

        public MuteHandler(CallControl.ICallControl callControl, BehaviorSubject<InternalState> stateHandler,
            CommandQueue commandQueue)
            : base(stateHandler)
        {
            this.callControl = callControl;
            this.stateHandler = stateHandler;
            this.commandQueue = commandQueue;
        }

        public Task<Unit> QueueSetMute(MuteState muteState)
        {
            return commandQueue.PushToQueue(() => new Task(() => SetMute(muteState, false)));
        }

        public Task<Unit> QueueToggleMute(bool fromDevice)
        {
            return commandQueue.PushToQueue(() =>
            {
                // The current mute state is read when the queued delegate runs, not when the
                // toggle is requested; Unmuted becomes Muted, and any other state becomes Unmuted.
                var newMuteState = state.MuteState == MuteState.Unmuted ? MuteState.Muted : MuteState.Unmuted;
                return new Task(() => SetMute(newMuteState, fromDevice));
            });
        }

        private void SetMute(MuteState muteState, bool fromDevice)
        {
            // Changes coming from the device skip the in-call and hold checks; app requests need
            // at least one ongoing call and must not be on hold.
            if ( !fromDevice && state.OngoingCalls == 0 )
            {
                throw new SdkUsageException("You cannot change mute state outside of a call.");
            }

            if ( !fromDevice && state.HoldState == HoldState.OnHold )
            {
                throw new SdkUsageException("You cannot change mute state while on hold.");
            }

            // The device is updated before the state, so if Mute throws, the published state stays
            // unchanged.
            callControl.Mute(muteState == MuteState.Muted);
            state.MuteState = muteState;
            stateHandler.OnNext(state);
        }
    }
}
