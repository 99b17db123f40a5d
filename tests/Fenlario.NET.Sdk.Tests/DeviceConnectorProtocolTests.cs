/*
 * Feeds newline-separated JSON to StreamProtocolPort through a StringReader and checks how Read
 * turns each line into an event. The "event" tag selects the type, and an unknown tag is kept as
 * EventUnknown. A missing tag raises MissingMessageTagException holding the raw line, and end of
 * input raises OtherEndClosedStreamException.
 */
using Fenlario.NET.Sdk.DeviceConnector.Protocol;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Port;

namespace Fenlario.NET.Sdk.Tests;

public class DeviceConnectorProtocolTests
{
    private static StreamProtocolPort<EventBase, ActionBase> PortReading(string lines) =>
        new(new StringReader(lines), new StringWriter());

    [Fact]
    public async Task EventsAreReadByTagAndAnUnknownTagBecomesEventUnknown()
    {
        // The empty line between the two messages yields no event, so the second Read returns the
        // unknown one.
        var port = PortReading("{\"event\":\"detach\",\"id\":\"usb-1\"}\n\n{\"event\":\"somethingNew\"}\n");

        Assert.Equal("usb-1", Assert.IsType<EventDetach>(await port.Read(default)).Id);
        Assert.Equal("somethingNew", Assert.IsType<EventUnknown>(await port.Read(default)).Event);
    }

    [Fact]
    public async Task MessageWithoutTagThrows()
    {
        var ex = await Assert.ThrowsAsync<MissingMessageTagException>(() => PortReading("{\"id\":\"usb-1\"}\n").Read(default));

        Assert.Equal("{\"id\":\"usb-1\"}", ex.JsonString);
    }

    [Fact]
    public async Task EndOfStreamThrows()
    {
        await Assert.ThrowsAsync<OtherEndClosedStreamException>(() => PortReading("").Read(default));
    }
}
