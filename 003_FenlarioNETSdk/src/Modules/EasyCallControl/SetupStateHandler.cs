using Fenlario.NET.Sdk.ToolsAndHelpers;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.ExceptionServices;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl;

/// <summary>
/// The purpose of this class at the point is to separate the state from the command conceptually
/// </summary>
internal class SetupStateHandler
{
    public BehaviorSubject<InternalState> InternalState { get; } = new(new InternalState());

    internal SetupStateHandler()
    {
        IObservable<InternalState> notUnsubscribed = InternalState
            .TakeUntil(OnUnsubscribe);

        OngoingCalls = notUnsubscribed
            .Select(s => s.OngoingCalls)
            .DistinctUntilChanged();

        CallActive = notUnsubscribed
            .Select(s => s.OngoingCalls != 0)
            .DistinctUntilChanged();

        MuteState = notUnsubscribed
            .Select(s => s.MuteState)
            .DistinctUntilChanged();

        RingState = notUnsubscribed
            .Select(s => s.IncomingCall is IncomingCallState.AwaitingResponse or IncomingCallState.ResolvingResponse)
            .DistinctUntilChanged();

        HoldState = notUnsubscribed
            .Select(s => s.HoldState)
            .DistinctUntilChanged();

        SwapEvents = notUnsubscribed
            .Select(s => s.SwapToggle)
            .DistinctUntilChanged()
            .Noop()
            .Skip(1);
    }

    public Subject<Unit> OnUnsubscribe { get; } = new();

    public void UnsubscribeState()
    {
        OnUnsubscribe.OnNext(Unit.Default);
        OnUnsubscribe.OnCompleted();
        InternalState.OnCompleted();
    }

    /// <summary>
    /// Would need refactoring if 100+ calls were to be support (and at that point refactoring would probably also be warranted for feel good talk's sake)
    /// </summary>
    public IObservable<int> OngoingCalls { get; }

    /// <summary>
    /// If the device has 1 or more ongoing calls.
    /// </summary>
    public IObservable<bool> CallActive { get; }

    /// <summary>
    /// If the device is signalling an incoming call, awaiting user response/resolution.
    /// </summary>
    public IObservable<bool> RingState { get; }

    public IObservable<MuteState> MuteState { get; }

    public IObservable<HoldState> HoldState { get; }

    public IObservable<Unit> SwapEvents { get; }
}
