namespace Fenlario.NET.Sdk.Core;

/// <summary>Runs for as long as the API lives; disposed with it.</summary>
internal interface IBackgroundService : IDisposable
{
}
