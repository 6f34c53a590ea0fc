using Newtonsoft.Json;

namespace Torritix.TechHub.Sdk.Common.Identifiers;

/// <summary>
/// A typed string identifier. Two identifiers are equal when they are of the same type and their values match,
/// ignoring case (the values are mostly GUID strings, written in either case).
/// </summary>
[JsonConverter(typeof(IdentifierJsonConverter))]
public abstract class Identifier : IEquatable<Identifier>
{
    protected Identifier(string value)
    {
        ArgumentNullException.ThrowIfNull(value, nameof(value));
        Value = value;
    }

    public string Value { get; }

    public bool Equals(Identifier other) =>
        other is not null && other.GetType() == GetType() && string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);

    public override bool Equals(object obj) => Equals(obj as Identifier);

    public override int GetHashCode() => HashCode.Combine(GetType(), StringComparer.OrdinalIgnoreCase.GetHashCode(Value));

    public override string ToString() => Value;

    public static bool operator ==(Identifier left, Identifier right) => left is null ? right is null : left.Equals(right);

    public static bool operator !=(Identifier left, Identifier right) => !(left == right);
}

/// <summary>
/// An identifier whose new values are fresh GUIDs.
/// </summary>
public abstract class GuidIdentifier<T> : Identifier where T : Identifier
{
    protected GuidIdentifier(string value) : base(value) { }

    public Guid Guid => Guid.Parse(Value);

    public static T New() => (T)Activator.CreateInstance(typeof(T), Guid.NewGuid().ToString("B"));
}

/// <summary>
/// Writes an identifier as its string value and reads it back into the declared identifier type.
/// </summary>
public sealed class IdentifierJsonConverter : JsonConverter
{
    public override bool CanConvert(Type objectType) => typeof(Identifier).IsAssignableFrom(objectType);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
        reader.TokenType == JsonToken.Null ? null : Activator.CreateInstance(objectType, reader.Value?.ToString());

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
        writer.WriteValue(((Identifier)value).Value);
}
