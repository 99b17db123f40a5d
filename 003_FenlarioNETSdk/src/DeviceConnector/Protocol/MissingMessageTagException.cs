namespace Fenlario.NET.Sdk.DeviceConnector.Protocol;

/// <summary>A message from the other end carried no tag saying what it is.</summary>
public class MissingMessageTagException : Exception
{
    public MissingMessageTagException(string jsonString)
        : base("The message has no tag: " + jsonString)
    {
        JsonString = jsonString;
    }

    public string JsonString { get; }
}
