using System.Text.Json;
using System.Text.Json.Serialization;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Actions;
using Fenlario.NET.Sdk.DeviceConnector.Protocol.Events;

namespace Fenlario.NET.Sdk.DeviceConnector.Protocol;

/// <summary>
/// The device connector's messages: one JSON object a line, camelCase names, enums by name, byte arrays in base64.
/// Events carry their tag in "event", actions in "action"; the tag is the class name without its
/// "Event"/"Action" prefix, camelCased (EventDeviceScanComplete is "deviceScanComplete").
/// </summary>
public static class ProtocolSerializer
{
    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private static readonly Dictionary<string, Type> Events = TagsOf(typeof(EventBase), "Event");
    private static readonly Dictionary<string, Type> Actions = TagsOf(typeof(ActionBase), "Action");

    internal static string TagOf(Type type, string prefix)
    {
        var name = type.Name.Substring(prefix.Length);
        return char.ToLowerInvariant(name[0]) + name.Substring(1);
    }

    public static string Serialize(object message) => JsonSerializer.Serialize(message, message.GetType(), Options);

    /// <summary>
    /// Reads one message. A message with no tag throws <see cref="MissingMessageTagException"/>; an event with a tag
    /// nobody knows becomes <see cref="EventUnknown"/>, an action with one throws <see cref="JsonException"/>.
    /// </summary>
    public static T Deserialize<T>(string json)
    {
        var isEvent = typeof(T) == typeof(EventBase);
        string tag;
        using (var document = JsonDocument.Parse(json))
        {
            var root = document.RootElement;
            if (root.ValueKind != JsonValueKind.Object
                || !root.TryGetProperty(isEvent ? "event" : "action", out var tagElement)
                || tagElement.ValueKind != JsonValueKind.String)
                throw new MissingMessageTagException(json);
            tag = tagElement.GetString();
        }

        if ((isEvent ? Events : Actions).TryGetValue(tag, out var type))
            return (T)JsonSerializer.Deserialize(json, type, Options);

        if (isEvent)
            return (T)(object)new EventUnknown(tag);

        throw new JsonException("Unknown action: " + tag);
    }

    private static Dictionary<string, Type> TagsOf(Type baseType, string prefix) =>
        baseType.Assembly.GetTypes()
            .Where(type => !type.IsAbstract && baseType.IsAssignableFrom(type) && type != typeof(EventUnknown))
            .ToDictionary(type => TagOf(type, prefix));
}
