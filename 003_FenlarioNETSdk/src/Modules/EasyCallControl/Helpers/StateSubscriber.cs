/*
 * Gives derived handlers a state field holding the latest InternalState pushed through the shared
 * BehaviorSubject.
 */
using System.Reactive.Subjects;
using static System.Reactive.Linq.Observable;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Helpers;

internal class StateSubscriber
{
    protected InternalState state;

    public StateSubscriber(BehaviorSubject<InternalState> stateHandler)
    {
        state = stateHandler.Value;

        stateHandler.Subscribe(newState => state = newState);
    }
}
