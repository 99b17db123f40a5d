/*
 * Extension operators over System.Reactive used across the SDK for error shaping, filtering, retry
 * timing, timeouts and task bridging. They also provide several sharing strategies that differ in
 * when the source is connected and what late subscribers receive. Each helper is a thin
 * composition of standard Rx operators and keeps no state beyond what those operators hold.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.ToolsAndHelpers;

internal static class RxHelpers
{
    /// <summary>
    /// Each element becomes a one-item or an erroring inner sequence and Switch flattens them, so
    /// the first element matching the predicate ends the stream with error(x) instead of being
    /// emitted.
    /// </summary>
    public static IObservable<T> ThrowIf<T>(this IObservable<T> source, Predicate<T> predicate, Func<T, Exception> error)
    {
        return
            source
                .Select(x => predicate(x) ? Observable.Throw<T>(error(x)) : Observable.Return(x))
                .Switch();
    }

    /// <summary>
    /// Passes a source element only while the latest filterObservable value is true; elements
    /// arriving before filterObservable has emitted are dropped, and the stream continues after a
    /// false value.
    /// </summary>
    public static IObservable<T> TakeWhileObservable<T>(this IObservable<T> source, IObservable<bool> filterObservable)
    {
        return
            source
                .WithLatestFrom(filterObservable)
                .Where(combined => combined.Item2)
                .Select(combined => combined.Item1);
    }

    /// <summary>
    /// Every boolean resubscribes to ifTrue or ifFalse and drops the previous inner subscription,
    /// even when the same value repeats.
    /// </summary>
    public static IObservable<T> IifObservable<T>(this IObservable<bool> source, IObservable<T> ifTrue, IObservable<T> ifFalse)
    {
        return
            source
                .Select(x => x ? ifTrue : ifFalse)
                .Switch();
    }

    /// <summary>
    /// Only exceptions of type TException are replaced; other errors pass through unchanged.
    /// </summary>
    public static IObservable<T> RemapError<T, TException>(this IObservable<T> source, FenlarioException ex) where TException : Exception
    {
        return source.Catch<T, TException>(_ => Observable.Throw<T>(ex));
    }

    public static IObservable<T> RemapError<T, TException>(this IObservable<T> source, Func<TException, FenlarioException> exceptionFactory) where TException : Exception
    {
        return source.Catch<T, TException>(innerException => Observable.Throw<T>(exceptionFactory(innerException)));
    }

    /// <summary>
    /// Retry with a scaling delay,
    /// i.e. the timeout for the n'th attempt is n^2 *initialTimeout
    /// as default, 500ms, 2000ms, 4500ms, 8000ms, 12500ms, 18000ms, 24500ms, 32000ms,
    /// </summary>
    public static Func<IObservable<Exception>, IObservable<long>> ScalingRetryStrategy(int maxRetryAttempts = 3, int initialTimeout = 500)
    {
        // counter is zero-based, so with the defaults the first three failures wait 500, 2000 and
        // 4500 ms; the fourth failure gives nextAttempt 4, which exceeds 3 and rethrows that
        // exception.
        return attempts =>
            attempts
                .SelectMany((ex, counter) =>
                {
                    var nextAttempt = counter + 1;
                    if (nextAttempt > maxRetryAttempts) return Observable.Throw<long>(ex);
                    return Observable.Timer(TimeSpan.FromMilliseconds(nextAttempt * nextAttempt * initialTimeout));
                });
    }

    public static IObservable<TOut> SelectNotNull<TSource, TOut>(this IObservable<TSource> source, Func<TSource, TOut> selector)
    {
        return
            source
                .SelectMany(s =>
                {
                    var result = selector(s);
                    return result is null ? Observable.Empty<TOut>() : Observable.Return(result);
                });
    }

    /// <summary>
    /// Filters the source observable to only include non-null values.
    /// </summary>
    /// <typeparam name="T">The type of the elements in the source sequence.</typeparam>
    /// <param name="source">The source observable sequence.</param>
    /// <returns>An <see cref="IObservable{T}"/> that contains the non-null elements from the source sequence.</returns>
    public static IObservable<T> WhereNotNull<T>(this IObservable<T> source)
    {
        return source
            .Where(evt => evt != null)
            .Select(e => e!);
    }


    /// <summary>
    /// RefCount connects on the first subscriber and disconnects when the last one leaves; a later
    /// subscriber starts a new subscription to the source.
    /// </summary>
    public static IObservable<T> Share<T>(this IObservable<T> source)
    {
        return source.Publish().RefCount();
    }

    // The immediate connect with a persistent subject means the source is subscribed already when this function returns
    public static IObservable<T> StartShare<T>(this IObservable<T> source)
    {
        IConnectableObservable<T> hotSource = source.Publish();
        // Publish keeps no history, so elements emitted before a subscriber attaches are lost.
        hotSource.Connect();
        return hotSource;
    }

    /// <summary>
    /// Subscribers receive only the last element, emitted once the source completes.
    /// </summary>
    public static IObservable<T> ShareLast<T>(this IObservable<T> source)
    {
        return source.PublishLast().RefCount();
    }

    /// <summary>
    /// The source is connected immediately and the last itemsToReplay elements are buffered for
    /// later subscribers.
    /// </summary>
    public static IObservable<T> StartReplay<T>(this IObservable<T> source, int itemsToReplay)
    {
        return source.WithConnected(c => c.Replay(itemsToReplay));
    }

    public static IObservable<T> WithConnected<T>(this IObservable<T> source, Func<IObservable<T>, IConnectableObservable<T>> getConnectable)
    {
        var connectable = getConnectable(source);
        connectable.Connect();
        return connectable;
    }

    /// <summary>
    /// Shares the source observable sequence.
    /// </summary>
    /// <typeparam name="T">The type of the elements in the source sequence.</typeparam>
    /// <param name="source">The source observable sequence.</param>
    /// <param name="bufferSize">The size of buffer to use in the replay subject.</param>
    /// <returns>A <see cref="IObservable{T}"/>  that shares a single subscription to the underlying sequence.</returns>
    public static IObservable<T> ShareReplay<T>(this IObservable<T> source, int bufferSize = -1)
    {
        // -1 selects an unbounded replay buffer; any other value limits it to that many elements.
        if (bufferSize != -1)
            return source.Replay(bufferSize).RefCount();

        return source.Replay().RefCount();
    }

    public static IObservable<T> ShareHot<T>(this IObservable<T> source)
    {
        var sharedObs = source.Share();
        // This empty subscription keeps the ref count above zero, so the source stays connected
        // when all other subscribers leave; it is never disposed.
        sharedObs.Subscribe();

        return sharedObs;
    }

    public static IObservable<T> ShareLastHot<T>(this IObservable<T> source)
    {
        var sharedObs = source.ShareLast();
        sharedObs.Subscribe();

        return sharedObs;
    }

    public static IObservable<T> ShareReplayHot<T>(this IObservable<T> source, int bufferSize = -1)
    {
        var sharedObs = source.ShareReplay(bufferSize);
        sharedObs.Subscribe();

        return sharedObs;
    }

    public static IObservable<Unit> Noop<T>(this IObservable<T> source)
    {
        return source.Select(_ => Unit.Default);
    }

    /// <summary>
    /// Timeout measures the wait for each next element, not the whole sequence; on expiry the
    /// stream errors with ex.
    /// </summary>
    public static IObservable<T> ThrowOnTimeout<T>(this IObservable<T> source, TimeSpan timeout, FenlarioException ex)
    {
        return source.Timeout(timeout, Observable.Throw<T>(ex));
    }

    public static IObservable<T> ReturnOnTimeout<T>(this IObservable<T> source, TimeSpan timeout, T value)
    {
        // On timeout the stream emits value and completes instead of failing; a TimeoutException
        // raised by the source itself is converted the same way.
        return source.Timeout(timeout).Catch<T, TimeoutException>(ex => Observable.Return(value));
    }

    public static IObservable<T> FailAsync<T>(Func<IObservable<T>> exec)
    {
        // Turns a synchronous throw while building the observable into an error notification, so
        // callers handle both cases through onError.
        try
        {
            return exec();
        }
        catch (Exception ex)
        {
            return Observable.Throw<T>(ex);
        }
    }

    public static IObservable<TOut> SelectAsync<TIn, TOut>(this IObservable<TIn> observable, Func<TIn, Task<TOut>> selector)
    {
        // Selector tasks run concurrently and results arrive in completion order, not source
        // order.
        return observable
            .SelectMany(notification => selector(notification).ToObservable());
    }

    public static IObservable<T> WhereAsync<T>(this IObservable<T> observable, Func<T, Task<bool>> predicate)
    {
        return observable
            .SelectAsync(async e => (value: e, include: await predicate(e)))
            .Where(e => e.include)
            .Select(e => e.value);
    }

    public static (IObservable<T> BeforeMatch, IObservable<T> AfterMatch) SplitAt<T, TSplit>(this IObservable<T> source, IObservable<TSplit> splitter)
    {
        // FirstOrDefaultAsync fires on the splitter's first element, or when it completes empty;
        // Replay(1) lets both halves observe that single signal through one shared subscription.
        var notification = splitter
            .FirstOrDefaultAsync()
            .Noop()
            .Replay(1)
            .RefCount();

        var beforeMatch = source.TakeUntil(notification);

        // TakeUntil and SkipUntil subscribe to source separately, so a cold source runs once for
        // each half.
        var afterMatch = source.SkipUntil(notification);

        return (beforeMatch, afterMatch);
    }
}
