/*
 * Starts a function as a long-running task on the default scheduler, which hints that it should
 * get a dedicated thread rather than a pool thread.
 */
namespace Fenlario.NET.Sdk.ToolsAndHelpers;

using System;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Factory to create background task.
/// </summary>
internal class BackgroundTaskFactory
{
    public static Task Start<T>(Func<T> function, CancellationToken cancellationToken)
    {
        // The token can only stop the task before it starts; a function that is already running
        // must check the token itself.
        return Task.Factory.StartNew(
            function,
            cancellationToken,
            TaskCreationOptions.LongRunning,
            TaskScheduler.Default);
    }
}
