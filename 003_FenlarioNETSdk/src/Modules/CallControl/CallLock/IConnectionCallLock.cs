/*
 * Call lock keyed by transport id. Taking it returns a stream of lock responses rather than one
 * result, and releasing it is awaitable.
 */
using System;
using System.Threading.Tasks;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

namespace Fenlario.NET.Sdk.Modules.CallControl.CallLock
{
    internal interface IConnectionCallLock
    {
        IObservable<EventResponseCallLock> TryTakeCallLock(string transportId);
        Task ReleaseCallLock(string transportId);
    }
}
