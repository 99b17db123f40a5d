/*
 * Tracks a live list of disconnectable items that arrive from an observable. Each incoming item
 * goes through AddItem, which publishes a new list snapshot; an add that fails is logged and
 * dropped. The constructor then watches each added item's disconnect notification, removes the
 * item on the first one and announces it on ItemRemoved. When the source completes, both the list
 * stream and the removal stream complete.
 */
namespace Fenlario.NET.Sdk.ToolsAndHelpers;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Fenlario.NET.Sdk.Core;
using Fenlario.NET.Sdk.Core.Types;

/// <summary>
/// A collection that supports subscription and notification.
/// </summary>
/// <typeparam name="T">The type of items held by the collection.</typeparam>
internal sealed class ObservableCollection<T> : IObservableCollection<T>
    where T : class, IDisconnectable
{
    /// <summary>
    /// A subject that handles ItemRemoved events.
    /// </summary>
    private readonly Subject<T> remove = new Subject<T>();

    /// <summary>
    /// A behavior subject that handles ItemList and ItemAdded events.
    /// </summary>
    private readonly BehaviorSubject<List<T>> items = new BehaviorSubject<List<T>>(new List<T>());

    /// <summary>
    /// A subscription to ItemAdded.
    /// </summary>
    private readonly IDisposable addedSubscription;

    /// <summary>
    /// A subscription to ItemRemoved.
    /// </summary>
    private readonly IDisposable removedSubscription;

    /// <summary>
    /// The subscriptions to the added items' disconnect notifications.
    /// </summary>
    private readonly CompositeDisposable itemSubscriptions = new CompositeDisposable();

    /// <summary>
    /// Initializes a new instance of the <see cref="ObservableCollection{T}" /> class.
    /// </summary>
    /// <param name="newItems">A new list of items.</param>
    /// <param name="logger">A logger.</param>
    public ObservableCollection(IObservable<T> newItems, ILogger? logger = null)
    {
        // Share gives all subscribers one upstream subscription, so AddItem runs once per source
        // item. A late subscriber misses items already added and should read ItemList, which
        // replays the latest snapshot.
        ItemAdded = newItems
            .Select(t =>
            {
                try
                {
                    return this.AddItem(t);
                }
                catch (Exception ex)
                {
                    logger?.WriteException(ex, StackLayer.NetLib);
                    // Null marks the failure so that WhereNotNull drops it while the source keeps
                    // running.
                    return null;
                }
            })
            .WhereNotNull()
            .Share();

        // Subscribing here starts consuming the source at construction, so items are tracked even
        // when nothing outside has subscribed.
        this.addedSubscription = this.ItemAdded
            .Subscribe(
                newItem => this.itemSubscriptions.Add(newItem.OnDisconnect
                    .Take(1)
                    .Select(_ => this.RemoveItem(newItem))
                    .Catch((Exception ex) =>
                    {
                        logger?.WriteException(ex, StackLayer.NetLib);
                        // A failed removal, such as an item no longer in the list, is logged and
                        // emits nothing to ItemRemoved.
                        return Observable.Empty<T>();
                    })
                    .Subscribe(removed => this.remove.OnNext(removed))),
                Noop.Param,
                () =>
                {
                    this.items.OnCompleted();
                    this.remove.OnCompleted();
                });

        this.removedSubscription = this.ItemRemoved
            .Subscribe();
    }

    /// <inheritdoc/>
    public IObservable<T> ItemAdded { get; private set; }

    /// <inheritdoc/>
    public IObservable<T> ItemRemoved => this.remove;

    /// <inheritdoc/>
    public IObservable<List<T>> ItemList => this.items;

    public List<T> GetValue()
    {
        // Returns a copy, so callers and the add and remove paths can change it without altering a
        // snapshot that was already published.
        return this.items.Value.ToList();
    }

    private T AddItem(T toAdd)
    {
        if (toAdd == null)
        {
            throw new SdkUsageException("Cannot add null items to an ObservableCollection.");
        }

        var previousList = this.GetValue();
        // Duplicates are judged by IsEqual, not by reference. Both rejections here are caught and
        // logged by the constructor's Select.
        if (previousList.Any(item => item.IsEqual(toAdd)))
        {
            throw new UnexpectedException($"This item has already been added: {toAdd}");
        }

        previousList.Add(toAdd);
        this.items.OnNext(previousList);
        return toAdd;
    }

    private T RemoveItem(T itemToRemove)
    {
        var previousList = this.GetValue();
        var foundItem = previousList.Find(i => i.IsEqual(itemToRemove));
        if (foundItem == null)
        {
            throw new UnexpectedException($"Item not found and therefore cannot be removed: {itemToRemove}");
        }

        // Removes the stored instance, which may be a different object from the one passed in
        // while still IsEqual to it.
        previousList.Remove(foundItem);
        this.items.OnNext(previousList);
        return foundItem;
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        // The subscriptions are released before the subjects, so the pipeline stops feeding the
        // subjects before they are disposed.
        this.addedSubscription.Dispose();
        this.removedSubscription.Dispose();
        this.itemSubscriptions.Dispose();
        this.items.Dispose();
        this.remove.Dispose();
    }
}
