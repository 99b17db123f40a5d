/*
 * Connector that also owns disposable process resources and exposes its error output.
 */
using System;
using System.Threading.Tasks;

namespace Fenlario.NET.Sdk.DeviceConnection
{
    internal interface IDeviceConnectorProcess : IDeviceConnector, IDisposable
    {
        bool StdErrIsDebug { get; }
        bool HasErrorLog { get; }
        Task<string> ReadErrorAsync();
    }
}
