using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

namespace Fenlario.NET.Sdk.Comm;

/// <summary>The events from and the actions to the device connector.</summary>
internal interface ITransport : IDisposable
{
    event EventHandler FatalError;
    IObservable<EventBase> DeviceConnectorEvents { get; }
    Task Start();
    void WriteAction(ActionBase action);
}
