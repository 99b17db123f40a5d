namespace Fenlario.NET.Sdk.Core.Types;

/// <summary>Channels looked up by type: a channel is found under any type it can be assigned to.</summary>
public interface IChannelCollection : IEnumerable<ICommunicationChannel>
{
    bool HasChannel<T>() where T : ICommunicationChannel;
    T GetChannel<T>() where T : ICommunicationChannel;
    bool TryGetChannel<T>(out T channel) where T : ICommunicationChannel;
}
