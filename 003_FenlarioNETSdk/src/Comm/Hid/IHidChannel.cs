using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.Comm.Hid;

/// <summary>The HID input reports of a connection.</summary>
public interface IHidChannel : ICommunicationChannel
{
    IObservable<Report> InputReports { get; }
}
