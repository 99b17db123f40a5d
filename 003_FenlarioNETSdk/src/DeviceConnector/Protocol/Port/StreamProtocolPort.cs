namespace Fenlario.NET.Sdk.DeviceConnector.Protocol.Port;

/// <summary>
/// Reads messages of one kind from a stream and writes messages of the other kind to another, a line each.
/// </summary>
public class StreamProtocolPort<TIn, TOut>
{
    private readonly TextReader reader;
    private readonly TextWriter writer;
    private readonly SemaphoreSlim writeLock = new(1, 1);

    public StreamProtocolPort(TextReader reader, TextWriter writer)
    {
        this.reader = reader;
        this.writer = writer;
    }

    /// <summary>The next message; <see cref="OtherEndClosedStreamException"/> at the end of the stream.</summary>
    public async Task<TIn> Read(CancellationToken cancellationToken)
    {
        string line;
        do
        {
            cancellationToken.ThrowIfCancellationRequested();
            line = await reader.ReadLineAsync() ?? throw new OtherEndClosedStreamException();
        } while (string.IsNullOrWhiteSpace(line));

        return ProtocolSerializer.Deserialize<TIn>(line);
    }

    public async Task Write(TOut message, CancellationToken cancellationToken)
    {
        var line = ProtocolSerializer.Serialize(message);
        await writeLock.WaitAsync(cancellationToken);
        try
        {
            await writer.WriteLineAsync(line);
            await writer.FlushAsync();
        }
        finally
        {
            writeLock.Release();
        }
    }
}
