/*
 * Swaps between the active and held call for easy call control by flipping a toggle in the shared
 * state and republishing it through the command queue.
 */
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Helpers;
using Fenlario.NET.Sdk.Modules.EasyCallControl.Types;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Commands
{
    class SwapHandler : StateSubscriber
    {
        private readonly BehaviorSubject<InternalState> stateHandler;

        private readonly CommandQueue commandQueue;

        public SwapHandler(BehaviorSubject<InternalState> stateHandler, CommandQueue commandQueue)
            : base(stateHandler)
        {
            this.stateHandler = stateHandler;
            this.commandQueue = commandQueue;
        }

        public Task<Unit> QueueSwapCalls()
        {
            return commandQueue.PushToQueue(() => new Task(SwapCalls));
        }

        private void SwapCalls()
        {
            // Swapping needs at least two ongoing calls; with 0 or 1 it throws.
            if ( state.OngoingCalls < 2 )
            {
                throw new SdkUsageException(
                    "No calls to swap between. There should be at least one current call and one call on hold.");
            }

            // SwapToggle alternates: 1 becomes 0, and 0 (or any other value) becomes 1.
            state.SwapToggle = state.SwapToggle == 1 ? 0 : 1;
            stateHandler.OnNext(state);
        }
    }
}
