namespace Torritix.TechHub.Common;

/// <summary>
/// A destination of transmissions, served by one transmitter plugin. Transmitters of one kind are equal.
/// </summary>
public abstract class Transmitter : IEquatable<Transmitter>
{
    /// <summary>
    /// The telemetry server; where data goes unless the routing names another transmitter.
    /// </summary>
    public static Transmitter Astra { get; } = new global::Torritix.TechHub.Common.Astra();

    /// <summary>
    /// The local audit of what is transmitted.
    /// </summary>
    public static Transmitter Audit { get; } = new global::Torritix.TechHub.Common.Audit();

    public bool Equals(Transmitter other) => other is not null && other.GetType() == GetType();

    public override bool Equals(object obj) => Equals(obj as Transmitter);

    public override int GetHashCode() => GetType().GetHashCode();

    public override string ToString() => GetType().Name;
}

public sealed class Astra : Transmitter;

public sealed class Audit : Transmitter;
