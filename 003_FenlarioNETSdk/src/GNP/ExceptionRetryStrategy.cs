/*
 * Runs an asynchronous operation again after exceptions that a subclass judges retryable, waiting
 * longer before each new attempt. Both Retry overloads share one loop. Subclasses set the attempt
 * limit and base delay through the constructor and may override RetryAfter to choose which
 * exceptions qualify.
 */
using System.Threading.Tasks;
using Fenlario.NET.Sdk.GnProtocol;
using Fenlario.NET.Sdk.Utilities;
using System;

namespace Fenlario.NET.Sdk.GNP
{

    public abstract class ExceptionRetryStrategy : IRetryStrategy
    {
        private readonly int maxRetryAttempts;
        private readonly TimeSpan initialTimeout;

        protected ExceptionRetryStrategy(int maxRetryAttempts, TimeSpan initialTimeout)
        {
            this.maxRetryAttempts = maxRetryAttempts;
            this.initialTimeout = initialTimeout;
        }

        public Task Retry(Func<Task> task)
        {
            // Wraps the non-generic task as a Task<int> whose result is discarded, so both
            // overloads share one retry loop.
            return Retry(async () =>
            {
                await task.Invoke();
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
                    return await task.Invoke();
                }

                catch (Exception ex)
                {
                    retries++;
                    // retries counts failures so far, so with maxRetryAttempts 3 the fourth
                    // failure is rethrown and there are at most four calls in total. A limit of
                    // zero or less rethrows the first failure.
                    if (!RetryAfter(ex) || retries > maxRetryAttempts)
                    {
                        throw;
                    }


                    // The delay grows with the square of the failure count: with a 100 ms
                    // initialTimeout the waits are 100, 400 and 900 ms.
                    await Task.Delay(TimeSpan.FromMilliseconds(retries*retries*initialTimeout.TotalMilliseconds));
                }
            }
        }

        protected virtual bool RetryAfter(Exception ex)
        {
            switch (ex)
            {
                case ReplyTimeoutException _:
                    return true;
                case NackException nackException when nackException.Nack == NackSubcommand.TransmitFailed:
                    return true;
                default:
                    return false;
            }
        }

        internal static readonly NoReplyRetryStrategy Default = NoReplyRetryStrategy.Default;
    }
}
