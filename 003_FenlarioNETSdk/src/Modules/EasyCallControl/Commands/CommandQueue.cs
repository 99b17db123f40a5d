using System.Reactive;
using System.Reactive.Subjects;
using Fenlario.NET.Sdk.ToolsAndHelpers;
using static System.Reactive.Linq.Observable;

namespace Fenlario.NET.Sdk.Modules.EasyCallControl.Commands;

internal class CommandQueue
{
    private readonly ITeardownHandler teardownHandler;
    private readonly Subject<QueueItem> queue = new();

    public CommandQueue(ITeardownHandler teardownHandler)
    {
        this.teardownHandler = teardownHandler;

        queue.Select(item => FromAsync(async () =>
                     {
                         try
                         {
                             var t = item.Command();
                             // Start task and swallow "Task was already started" exceptions, which may occur if the command is incorrectly constructed.
                             // A responsible method should not return Task.FromResult(), but rather Task.Run(...)
                             // Also, the t.Status property must not be included in the condition as it may be changed by call to Start().
                             // t.Status is volatile (may be mutated by internal thread), thus using it in a conditional double access is not thread safe (race condition)
                             try
                             {
                                 t.Start();
                             }
                             catch (Exception)
                             {
                                 // empty
                             }

                             await t;
                             item.OnCommandComplete();
                         }
                         catch (Exception ex)
                         {
                             item.OnCommandFail(ex);
                         }
                     }))
             .Concat()
             .TakeUntil(this.teardownHandler.OnTeardown)
             .Subscribe();
    }

    public Task<Unit> PushToQueue(Func<Task> command)
    {
        var taskCompletion = new TaskCompletionSource<Unit>();

        try
        {
            teardownHandler.CheckActive();
        }
        catch (Exception ex)
        {
            taskCompletion.TrySetException(ex);
            return taskCompletion.Task;
        }

        var item = new QueueItem
        {
            Command = command,
            OnCommandComplete = () => taskCompletion.TrySetResult(Unit.Default),
            OnCommandFail = ex => taskCompletion.TrySetException(ex)
        };

        queue.OnNext(item);

        return taskCompletion.Task;
    }

    private sealed class QueueItem
    {
        public Func<Task> Command { get; init; } = default!;
        public Action OnCommandComplete { get; init; } = default!;
        public Action<Exception> OnCommandFail { get; init; } = default!;
    }
}
