/*
 * Holds communication channels keyed by their concrete runtime type and finds them by any
 * interface or base type they implement. TryGetChannel returns the first entry whose key is
 * assignable to the requested type. HasChannel and GetChannel are built on it, and GetChannel
 * throws UnsupportedCommunicationChannelException when nothing matches.
 */
using System.Collections;

namespace Fenlario.NET.Sdk.Core.Types;

internal class ChannelCollection : IChannelCollection
{
    private readonly Dictionary<Type, ICommunicationChannel> channels;

    /// <summary>
    /// Casting the params array selects the enumerable constructor rather than recursing into this
    /// one.
    /// </summary>
    public ChannelCollection(params ICommunicationChannel[] channels)
        : this(channels as IEnumerable<ICommunicationChannel>)
    {
    }

    public ChannelCollection(IEnumerable<ICommunicationChannel> channels)
    {
        // ToDictionary throws on a duplicate key, so two channels with the same runtime type
        // cannot be stored together.
        this.channels =
            channels.ToDictionary(c => c.GetType(),
                c => c);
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
        // When several channels implement the requested type, the one returned depends on
        // dictionary enumeration order, not on a defined priority. Example: asking for
        // ICommunicationChannel matches every entry.
        var matchingChannel =
            channels.Where(a => requestedChannelType.IsAssignableFrom(a.Key))
                .Select(c => c.Value)
                .FirstOrDefault();

        if (matchingChannel is not null)
        {
            // The cast cannot fail, because the key type was just checked to be assignable to T.
            channel = (T)matchingChannel;
            return true;
        }

        channel = default;
        return false;
    }  
}
