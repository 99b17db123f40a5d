/*
 * Adds the HID channel and a SetDevice setter, which changes the Device reported through
 * IConnection.
 */
using Fenlario.NET.Sdk.Comm;

namespace Fenlario.NET.Sdk.Core.Types
{
    internal interface IConnectionInternal : IConnection
    {
        IHidChannel HidChannel { get; }
        void SetDevice(IDevice device);
    }
}
