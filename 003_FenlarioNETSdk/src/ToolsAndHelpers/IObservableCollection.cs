/*
 * A disposable collection. Additions and removals are published as separate streams, the whole
 * list as a third stream, and GetValue returns a snapshot.
 */
using System;
using System.Collections.Generic;

namespace Fenlario.NET.Sdk.ToolsAndHelpers
{
    internal interface IObservableCollection<T> : IDisposable
    {
        IObservable<T> ItemAdded { get; }
        IObservable<T> ItemRemoved { get; }
        IObservable<List<T>> ItemList { get; }
        List<T> GetValue();
    }
}
