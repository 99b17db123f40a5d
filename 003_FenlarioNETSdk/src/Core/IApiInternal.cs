/*
 * The manual API, extended with the logger and the transport.
 */
using Fenlario.NET.Sdk.Comm;
using Fenlario.NET.Sdk.Core.Types;

namespace Fenlario.NET.Sdk.Core;

internal interface IApiInternal : IManualApi
{
    ILogger Logger { get; }
    ITransport Transport { get; }
}
