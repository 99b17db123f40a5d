using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Commands
{
    internal interface ITeardownHandler
    {
        /// <summary>
        /// Is run in order to teardown async streams when needed.
        /// </summary>
        IObservable<Unit> OnTeardown { get; }
        Task Teardown(bool tryReleaseCallLock = true);
        void CheckActive();
    }
}
