using Fenlario.NET.Sdk.Logging;

namespace Fenlario.NET.Sdk.Core.Types;

/// <summary>The SDK's log: what is written is published to its event stream.</summary>
internal interface ILogger : IApiLogger, ILogSource
{
}
