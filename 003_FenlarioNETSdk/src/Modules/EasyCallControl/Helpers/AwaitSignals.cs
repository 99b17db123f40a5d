/*
 * Builds an observable that emits once the device has sent a given sequence of signals in order,
 * or when a second passes without the next expected one. While waiting, the expected signals are
 * written into the shared state's IgnoreSignals, so SignalRouter marks matching device signals as
 * not accepted. The list is emptied again when the wait ends by completion, timeout or
 * unsubscription.
 */
using System.Reactive;
using System.Reactive.Subjects;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.Modules.CallControl.Signals;
using static System.Reactive.Linq.Observable;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Helpers;

internal class AwaitSignals
{
    private readonly IObservable<ICallControlSignal> deviceSignals;
    private readonly BehaviorSubject<InternalState> stateHandler;
    private readonly ILogger logger;

    public AwaitSignals(IObservable<ICallControlSignal> deviceSignals, BehaviorSubject<InternalState> stateHandler, ILogger logger)
    {
        this.deviceSignals = deviceSignals;
        this.stateHandler = stateHandler;
        this.logger = logger;
    }

    public IObservable<Unit> Listen((SignalType Type, bool Value)[] signalList)
    {
        // An empty list has nothing to wait for, so one Unit is returned at once and the ignore
        // list is left untouched.
        if (signalList.Length == 0)
            return Return(Unit.Default);

        // By ignoring signal we don't have to wait to check for any changes, if we already got all the signals from the device
        // This also works if the signal changes in between calls to this method
        stateHandler.Value.IgnoreSignals = signalList;
        // The state object is edited in place, so it is pushed again to make subscribers see the
        // new ignore list.
        stateHandler.OnNext(stateHandler.Value);

        // Position of the next expected signal, so signals must arrive in list order; e.g. for
        // [(HookSwitch,true),(PhoneMute,false)] a PhoneMute arriving first is dropped, then
        // HookSwitch true moves the index to 1.
        var signalListIndex = 0;

        return deviceSignals
               .SelectMany(signal =>
                {
                    var (signalType, signalValue) = signalList[signalListIndex];
                    if (signal.Type == signalType && signal.Value == signalValue)
                    {
                        logger.Write($"Resolve awaited signal: {signalType} [{signalValue}]");
                        signalListIndex++;
                        return Return(Unit.Default); // continue
                    }

                    return Empty<Unit>();
                })
               .Take(signalList.Length) // only listen until we got enough signals
               .Timeout(TimeSpan.FromMilliseconds(1000))
               .Catch<Unit, Exception>(_ =>
                {
                    // On timeout or any other error the wait still yields one Unit after logging
                    // the expected list, so the caller carries on instead of faulting.
                    var awaitedSignals = string.Join(", ", signalList.Select(signal => $"{signal.Type}: {signal.Value}").ToArray());
                    logger.Write("Missing signals for " + awaitedSignals + ". State recovered.");
                    return Return(Unit.Default);
                })
               .Finally(() =>
                {
                    // Restores an empty ignore list and republishes it so signals are accepted
                    // again.
                    stateHandler.Value.IgnoreSignals = Array.Empty<(SignalType Type, bool Value)>();
                    stateHandler.OnNext(stateHandler.Value);
                });
    }
}
