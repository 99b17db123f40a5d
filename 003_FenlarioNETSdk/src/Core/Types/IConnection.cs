/*
 * Describes a live link to a device that can report its disconnection, holds and enumerates its
 * communication channels, and can sit under a ParentConnection.
 */
using System.Collections.Generic;
using Fenlario.NET.Sdk.ToolsAndHelpers;

namespace Fenlario.NET.Sdk.Core.Types
{
    public interface IConnection : IDisconnectable, IChannelCollection,
        IEnumerable<ICommunicationChannel>
    {
        IConnectionId Id { get; }
        ConnectionType Type { get; }
        IDevice Device { get; }
        IConnection ParentConnection { get; }
        DeviceType DeviceType { get; }
    }
}
