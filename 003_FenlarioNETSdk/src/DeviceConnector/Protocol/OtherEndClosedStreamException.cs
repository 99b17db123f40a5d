namespace Fenlario.NET.Sdk.DeviceConnector.Protocol;

/// <summary>The other end closed the stream the messages come on.</summary>
public class OtherEndClosedStreamException : Exception
{
    public OtherEndClosedStreamException()
        : base("The other end closed the stream.")
    {
    }
}
