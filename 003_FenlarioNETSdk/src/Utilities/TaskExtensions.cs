namespace Fenlario.NET.Sdk.Utilities;

public static class TaskExtensions
{
    /// <summary>The task, or a <see cref="TimeoutException"/> when it doesn't complete within the time-out.</summary>
    public static Task TimeoutAfter(this Task task, TimeSpan timeout) =>
        task.TimeoutAfter(timeout, () => throw new TimeoutException());

    /// <summary>The task, or the time-out action when it doesn't complete within the time-out.</summary>
    public static async Task TimeoutAfter(this Task task, TimeSpan timeout, Action onTimeout)
    {
        if (await Task.WhenAny(task, Task.Delay(timeout)) == task)
            await task;
        else
            onTimeout();
    }

    public static Task<T> TimeoutAfter<T>(this Task<T> task, TimeSpan timeout) =>
        task.TimeoutAfter(timeout, () => throw new TimeoutException());

    public static async Task<T> TimeoutAfter<T>(this Task<T> task, TimeSpan timeout, Func<T> onTimeout) =>
        await Task.WhenAny(task, Task.Delay(timeout)) == task ? await task : onTimeout();
}
