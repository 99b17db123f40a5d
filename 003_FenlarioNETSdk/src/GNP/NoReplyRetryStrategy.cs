/*
 * Retries GNP operations whose failure may not repeat: reply timeouts, TransmitFailed NACKs,
 * disconnects caused by either of these, and anything matched by the extra predicates supplied.
 * The same rule comes in two forms: an awaited retry loop for tasks, and a handler for observables
 * that maps each failure to a delay or an error. In both forms the delay grows with the square of
 * the attempt number.
 */
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.GNP
{
    internal class NoReplyRetryStrategy : IRetryStrategy
    {
        private int maxRetryAttempts;
        private TimeSpan initialTimeout;
        private readonly IReadOnlyCollection<Func<Exception, bool>> additions;

        public NoReplyRetryStrategy(int maxRetryAttempts, TimeSpan initialTimeout, IReadOnlyCollection<Func<Exception, bool>> additions)
        {
            this.maxRetryAttempts = maxRetryAttempts;
            this.initialTimeout = initialTimeout;
            this.additions = additions;
        }

        /// <summary>
        /// Three retries starting at 500 ms, with no extra conditions.
        /// </summary>
        internal static readonly NoReplyRetryStrategy Default =
            new NoReplyRetryStrategy(3, TimeSpan.FromMilliseconds(500), Array.Empty<Func<Exception, bool>>());

        /// <summary>
        /// The same limits as Default, but a NACK carrying the given subcommand is also retried.
        /// </summary>
        internal static NoReplyRetryStrategy RetryAfter(NackSubcommand nack) =>
            new NoReplyRetryStrategy(3, TimeSpan.FromMilliseconds(500), new[]
            {
                new Func<Exception, bool>(ex => ex is NackException nackEx && nackEx.Nack == nack)
            });

        public Task Retry(Func<Task> task)
        {
            // Wraps the untyped task so it can reuse the typed loop; the returned 0 is discarded.
            return Retry<int>(async () =>
            {
                await task();
                return 0;
            });
        }

        public async Task<T> Retry<T>(Func<Task<T>> task)
        {
            var retries = 0;

            while (true)
            {
                try
                {
                    return await task();
                }
                catch (Exception ex)
                {
                    retries++;

                    // retries counts failures, so with maxRetryAttempts 3 the task runs up to four
                    // times and the fourth failure is rethrown. A non-retryable exception is
                    // rethrown at once.
                    if (!RetryAfter(ex) || retries > maxRetryAttempts)
                    {
                        throw;
                    }

                    // The delay is retries squared times initialTimeout; with 500 ms that gives
                    // 500, 2000 and 4500 ms before the second, third and fourth runs.
                    await Task.Delay(TimeSpan.FromMilliseconds(retries * retries * initialTimeout.TotalMilliseconds));
                }
            }
        }

        public Func<System.IObservable<System.Exception>, System.IObservable<long>> Strategy()
        {
            // counter is the zero-based index of the failure, so retryAttempt matches the loop's
            // retries and yields the same limit and delays; the timer's single value marks when to
            // retry.
            return attempts => attempts.SelectMany((ex, counter) =>
            {
                if (!RetryAfter(ex)) return System.Reactive.Linq.Observable.Throw<long>(ex);

                var retryAttempt = counter + 1;
                if (retryAttempt > maxRetryAttempts)
                {
                    return System.Reactive.Linq.Observable.Throw<long>(ex);
                }

                return System.Reactive.Linq.Observable.Timer(TimeSpan.FromMilliseconds(retryAttempt * retryAttempt * initialTimeout.TotalMilliseconds));
            });
        }

        private bool RetryAfter(Exception ex)
        {
            return StandardRetryAfter(ex) || additions.Any(a => a(ex));
        }

        private static bool StandardRetryAfter(Exception ex)
        {
            switch (ex)
            {
                case ReplyTimeoutException _:
                    return true;
                case NackException nackEx:
                    return nackEx.Nack == NackSubcommand.TransmitFailed;
                case DeviceDisconnectedException discEx:
                    // A disconnect is retried only when its inner exception would itself be
                    // retried, checked recursively.
                    return discEx.InnerException != null && StandardRetryAfter(discEx.InnerException);
                default:
                    return false;
            }
        }
    }
}
