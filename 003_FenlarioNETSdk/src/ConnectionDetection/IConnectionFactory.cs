/*
 * Creates connections: a root one from an attach event and HID descriptor, or a child one at a GNP
 * address behind a parent.
 */
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.ConnectionDetection;

internal interface IConnectionFactory
{
    Task<IConnectionInternal> CreateConnection(EventAttach attach, HidDescriptor descriptor);
    Task<IConnectionInternal> CreateChildConnection(IConnectionInternal parentConnection, Address address);
}
