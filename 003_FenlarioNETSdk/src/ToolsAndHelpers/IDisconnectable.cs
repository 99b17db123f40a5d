/*
 * Anything that can disconnect. It exposes a disconnect stream, current connection status and
 * IsEqual alongside IEquatable equality.
 */
using System;
using System.Reactive;

namespace Fenlario.NET.Sdk.ToolsAndHelpers
{
    public interface IDisconnectable : IEquatable<IDisconnectable>
    {
        IObservable<Unit> OnDisconnect { get; }
        bool IsEqual(IDisconnectable obj);
        bool IsConnected { get; }
    }
}
