/*
 * Keeps the old TimeoutAfter extension names callable: every overload passes its arguments
 * unchanged to the matching method of Utilities.TaskExtensions, so timeout behavior and the
 * onTimeout callbacks are defined entirely there.
 */
using System;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.ToolsAndHelpers;

/// <summary>
/// Obsolete stub - use Fenlario.NET.Sdk.Utilities.TaskExtensions from the Fenlario.NET.Sdk.Utilities package.
/// </summary>
[Obsolete("Task extensions have been moved to the Utilities library, please use that version instead")]
public static class TaskExtensions
{
    public static Task TimeoutAfter(this Task task, TimeSpan timeout) =>
        Utilities.TaskExtensions.TimeoutAfter(task, timeout);

    public static Task TimeoutAfter(this Task task, TimeSpan timeout, Action onTimeout) =>
        Utilities.TaskExtensions.TimeoutAfter(task, timeout, onTimeout);

    public static Task<T> TimeoutAfter<T>(this Task<T> task, TimeSpan timeout) =>
        Utilities.TaskExtensions.TimeoutAfter(task, timeout);

    public static Task<T> TimeoutAfter<T>(this Task<T> task, TimeSpan timeout, Func<T> onTimeout) =>
        Utilities.TaskExtensions.TimeoutAfter(task, timeout, onTimeout);
}
