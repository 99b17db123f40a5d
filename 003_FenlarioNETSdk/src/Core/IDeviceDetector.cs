/*
 * An observable collection of devices, with a signal for when the first scan completes.
 */
using System.Reactive;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Core;

internal interface IDeviceDetector : IObservableCollection<IDevice>
{
    IObservable<Unit> InitialScanComplete { get; }
}
