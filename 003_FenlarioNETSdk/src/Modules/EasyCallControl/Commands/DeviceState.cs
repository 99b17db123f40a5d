using System.Reactive;
using System.Reactive.Subjects;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Helpers;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;
using Fenlario.NET.Sdk.ToolsAndHelpers;
using static System.Reactive.Linq.Observable;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Commands;

internal class DeviceState : StateSubscriber
{
    private readonly HookHandler hookHandler;
    private readonly HoldHandler holdHandler;
    private readonly MuteHandler muteHandler;

    public DeviceState(HookHandler hookHandler, HoldHandler holdHandler, MuteHandler muteHandler, BehaviorSubject<InternalState> stateHandler) : base(stateHandler)
    {
        this.hookHandler = hookHandler;
        this.holdHandler = holdHandler;
        this.muteHandler = muteHandler;
    }

    ///<summary>Starts, ends, and manages the initial call.</summary>
    ///<remarks>Should only ever be called upon plugging in of new device.</remarks>
    ///<param name= "ongoingCalls">Number of calls to start up with.</param>
    ///<param name= "muted">Whether the calls begin muted.</param>
    ///<param name= "onHold">Whether or not the calls begin on holds.</param>
    ///<returns>Nothing (void-ish). Sets the device, readying it for the call.</returns>
    public async Task SetInitialState(uint ongoingCalls, bool muted, bool onHold)
    {
        if (ongoingCalls == 0)
        {
            // start and stop a call to make device ready to accept incoming calls
            await hookHandler.QueueStartCall();
            do
            {
                try
                {
                    await hookHandler.QueueEndCall(fromDevice: false, endAll: false);
                }
                catch (Exception)
                {
                    break;
                }
            } while (state.OngoingCalls > 0);
            return;
        }

        // start ongoingCalls of calls and set up call state
        for (var i = 0; i < ongoingCalls; i++)
            await hookHandler.QueueStartCall();

        var isMuted = muted ? MuteState.Muted : MuteState.Unmuted;
        await muteHandler.QueueSetMute(isMuted);

        var isOnHold = onHold ? HoldState.OnHold : HoldState.NotOnHold;
        await holdHandler.QueueSetHold(isOnHold);
    }
}
