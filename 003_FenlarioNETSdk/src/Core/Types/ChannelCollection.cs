using System.Collections;

namespace Fenlario.NET.Sdk.Core.Types;

internal class ChannelCollection : IChannelCollection
{
    private readonly Dictionary<Type, ICommunicationChannel> channels;

    public ChannelCollection(params ICommunicationChannel[] channels)
        : this(channels as IEnumerable<ICommunicationChannel>)
    {
    }

    public ChannelCollection(IEnumerable<ICommunicationChannel> channels)
    {
        var channelList =
            channels.ToDictionary(c => c.GetType(),
                c => c);

        this.channels = channelList;
    }

    public IEnumerator<ICommunicationChannel> GetEnumerator()
    {
        return channels.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public bool HasChannel<T>() 
        where T : ICommunicationChannel
    {
        return TryGetChannel<T>(out _);
    }

    public T GetChannel<T>() 
        where T : ICommunicationChannel
    {
        if (!TryGetChannel<T>(out var channel))
            throw new UnsupportedCommunicationChannelException(typeof(T));
        return channel;
    }
    
    public bool TryGetChannel<T>(out T channel)
        where T : ICommunicationChannel
    {
        var requestedChannelType = typeof(T);
        var channelType =
            channels.Where(a => requestedChannelType.IsAssignableFrom(a.Key))
                .Select(c => c.Value)
                .FirstOrDefault();

        if (channelType is not null)
        {
            channel = (T)channelType;
            return true;
        }

        channel = default;
        return false;
    }  
}
