/*
 * Turns a disconnect notification into a CancellationToken. Both public factories read the
 * source's disconnect observable and pass it to the private factory. That factory subscribes once
 * and cancels a token source on the first notification. The instance owns both the token source
 * and the subscription, and Dispose releases them together, so the token belongs to this object's
 * lifetime.
 */
namespace Fenlario.NET.Sdk.ToolsAndHelpers;

using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using Fenlario.NET.Sdk.ConnectionDetection;

/// <summary>
/// Creates a <see cref="CancellationToken"/> from
/// an object that supports a disconnect event.
/// </summary>
internal sealed class CancellationSubscription : IDisposable
{
    /// <summary>
    /// Cancelled at most once, by the first disconnect notification.
    /// </summary>
    private readonly CancellationTokenSource cancellationTokenSource;
    private readonly IDisposable disconnectSubscription;

    private CancellationSubscription(
        CancellationTokenSource cancellationTokenSource,
        IDisposable disconnectSubscription)
    {
        this.cancellationTokenSource = cancellationTokenSource;
        this.disconnectSubscription = disconnectSubscription;
    }

    /// <summary>
    /// Factory method that creates a <see cref="CancellationSubscription"/>
    /// from an <see cref="IDisconnectable"/> instance. The disconnectable
    /// instance emits an empty notification when it disconnects.
    /// </summary>
    public static CancellationSubscription From(
        IDisconnectable disconnectable)
    {
        return From(disconnectable.OnDisconnect);
    }

    /// <summary>
    /// Factory method that creates a <see cref="CancellationSubscription"/>
    /// from an <see cref="IDisconnectMonitor"/> instance. The disconnectable
    /// instance emits an empty notification when it disconnects.
    /// </summary>
    public static CancellationSubscription From(
        IDisconnectMonitor disconnectMonitor)
    {
        // Takes the same path as the IDisconnectable overload; only the property that exposes the
        // disconnect stream differs.
        return From(disconnectMonitor.Disconnect);
    }

    /// <summary>
    /// Factory method that creates a <see cref="CancellationSubscription"/>
    /// from a disconnect observable. The observable
    /// emits an empty notification when the source disconnects.
    /// </summary>
    private static CancellationSubscription From(IObservable<Unit> disconnect)
    {
        var cancellationTokenSource = new CancellationTokenSource();
        // Take(1) ends the subscription after the first notification, so later disconnects never
        // call Cancel again. If the observable emits during Subscribe, the token is already
        // cancelled when this returns.
        var subscription = disconnect
            .Take(1)
            .Subscribe(_ => cancellationTokenSource.Cancel());

        return new CancellationSubscription(cancellationTokenSource, subscription);
    }

    /// <summary>
    /// A <see cref="CancellationToken"/>that can subscribed to.
    /// The token is cancelled when the subscribed-to disconnects.
    /// </summary>
    public CancellationToken CancellationToken => this.cancellationTokenSource.Token;

    /// <summary>
    /// True if a cancel request has been made; false otherwise.
    /// </summary>
    public bool IsCancellationRequested => this.cancellationTokenSource.IsCancellationRequested;

    /// <inheritdoc/>
    public void Dispose()
    {
        // The subscription goes first so that a late disconnect cannot call Cancel on a token
        // source that is already disposed.
        this.disconnectSubscription.Dispose();
        this.cancellationTokenSource.Dispose();
    }
}
