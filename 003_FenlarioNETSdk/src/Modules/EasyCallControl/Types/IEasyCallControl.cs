/*
 * The base interface covers what both call modes share: ringing, mute, starting and ending calls,
 * signalling and rejecting incoming calls, and teardown. IMultiCallControl adds a count of ongoing
 * calls, hold state, swap requests and EndAll, and its AcceptIncomingCall ends the current call by
 * default. ISingleCallControl instead tracks only whether a call is active.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Types
{
    public interface IEasyCallControlBase
    {
        IConnection Connection { get; }
        IObservable<Unit> OnDisconnect { get; }
        IObservable<bool> RingState { get; }
        IObservable<MuteState> MuteState { get; }
        Task StartCall();
        Task EndCall();
        /// <summary>
        /// The returned bool reports the outcome of the incoming-call signal. ringTimeout defaults
        /// to 15000 when omitted.
        /// </summary>
        Task<bool> SignalIncomingCall(int ringTimeout = 15000);
        Task RejectIncomingCall();
        Task Mute();
        Task Unmute();
        /// <summary>
        /// Releasing the call lock is attempted by default; pass false to skip it.
        /// </summary>
        Task Teardown(bool tryReleaseCallLock = true);
    }

    public interface IMultiCallControl : IEasyCallControlBase
    {
        IObservable<int> OngoingCalls { get; }
        IObservable<HoldState> HoldState { get; }
        IObservable<Unit> SwapRequest { get; }
        Task AcceptIncomingCall(AcceptIncomingCallBehavior behavior = AcceptIncomingCallBehavior.EndCurrent);
        Task Hold();
        Task Resume();
        Task EndAll();
    }

    public interface ISingleCallControl : IEasyCallControlBase
    {
        IObservable<bool> CallActive { get; }
        Task AcceptIncomingCall();
    }
}
