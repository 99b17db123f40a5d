/*
 * Tracks whether an easy call control instance has been torn down and performs the teardown at
 * most once.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Commands
{
    class TeardownHandler : ITeardownHandler
    {
        public IObservable<Unit> OnTeardown { get; }

        private readonly BehaviorSubject<bool> teardownState = new BehaviorSubject<bool>(false);

        private readonly SetupStateHandler setupStateHandler;
        private readonly CallLockHandler callLockHandler;
        private readonly ILogger logger;

        public TeardownHandler(
            SetupStateHandler setupStateHandler, 
            CallLockHandler callLockHandler,
            ILogger logger
        )
        {
            this.setupStateHandler = setupStateHandler;
            this.callLockHandler = callLockHandler;
            this.logger = logger;
            // Skip(1) drops the BehaviorSubject's initial false, so OnTeardown subscribers are
            // notified only by the teardown itself.
            OnTeardown = teardownState.Skip(1).Noop();
        }

        public async Task Teardown(bool tryReleaseCallLock = true)
        {
            // A second Teardown throws, since teardownState never returns to false.
            if ( teardownState.Value )
            {
                throw new SdkUsageException("Easy Call Control instance already torn down.");
            }

            // The state subscription is dropped and teardown is published before the lock release,
            // so CheckActive already fails while the release is awaited.
            setupStateHandler.UnsubscribeState();
            teardownState.OnNext(true);
            if ( tryReleaseCallLock )
            {
                // Passing false skips the release and leaves the call lock as it is.
                await callLockHandler.ForceReleaseCallLock();
            }

            logger.Write("Teardown complete. Create new Easy Call Control instance to continue usage.");
        }

        /// <summary>
        /// Throws once teardownState is true; other operations call it to refuse work on a
        /// torn-down instance.
        /// </summary>
        public void CheckActive()
        {
            if ( teardownState.Value )
            {
                throw new SdkUsageException(
                    "Inactive instance. Either device disconnected or teardown was called. Create new EasyCallControl instance to continue usage."
                );
            }
        }
    }
}
