/*
 * Tracks whether this application holds the device's call lock, taking it through the call control
 * interface and giving it back once calls are done. TakeCallLock does nothing while the lock is
 * already held. ReleaseCallLock reads the ongoing-call count from the shared state that the
 * StateSubscriber base keeps current.
 */
using System.Reactive;
using System.Reactive.Subjects;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Modules.CallControl;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Helpers;
using static System.Reactive.Linq.Observable;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Commands;

internal class CallLockHandler : StateSubscriber
{
    private readonly ICallControl callControl;
    private readonly ILogger logger;

    private bool hasLock;

    public CallLockHandler(ICallControl callControl, BehaviorSubject<InternalState> stateHandler, ILogger logger) : base(stateHandler)
    {
        this.callControl = callControl;
        this.logger = logger;
    }

    public async Task TakeCallLock()
    {
        // Skips the device round trip when an earlier call already got the lock.
        if (hasLock)
            return;

        try
        {
            hasLock = await callControl.TakeCallLock();
        }
        catch (Exception e)
        {
            // calls won't be able to see or stop each other
            hasLock = true;
            logger.Write(e.Message, LogLevel.Warning);
        }

        // Reached with false only when the device answered and refused the lock; an exception
        // above leaves hasLock true, so nothing is thrown then.
        if (!hasLock)
            throw new SdkUsageException("Device is used by another softphone. Only one application can use the device at a time.");
    }

    public async Task ReleaseCallLock()
    {
        // While one or more calls are ongoing the lock is kept and nothing happens.
        if (state.OngoingCalls == 0)
        {
            await callControl.ReleaseCallLock();
            hasLock = false;
        }
    }

    // to be used like a teardown of the connection to the device
    public async Task ForceReleaseCallLock()
    {
        // Unlike ReleaseCallLock, this ignores the ongoing call count.
        if (hasLock)
            await callControl.ReleaseCallLock();
    }
}
