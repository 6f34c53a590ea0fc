using System.Net;
using Google.Protobuf;
using Torritix.TechHub.Common;

namespace Torritix.TechHub.Transmission;

/// <summary>
/// Which network traffic the transmitters may cause.
/// </summary>
public enum NetworkTrafficRules
{
    None,
    TorritixCommunicationsOnly,
}

/// <summary>
/// The network settings that the transmitters follow: what they may send, and through which proxy.
/// </summary>
public abstract class NetworkSettings
{
    public abstract NetworkTrafficRules AllowedNetworkTraffic { get; }

    public abstract IWebProxy WebProxy { get; }
}

/// <summary>
/// What the transmitters tell the server about the machine they send from.
/// </summary>
public class SystemEnvelope(IMessage systemInformation, IMessage operatingSystemInformation)
{
    public IMessage SystemInformation { get; } = systemInformation;

    public IMessage OperatingSystemInformation { get; } = operatingSystemInformation;
}

/// <summary>
/// The outcome of one transmission attempt, and what the transmission manager does next.
/// </summary>
public interface ITransmissionResultAction
{
    TransmissionResult Result { get; }

    string Message { get; }
}

public enum TransmissionResult
{
    Success,
    Ignore,
    RetryImmediately,
    RetryLater,
}

public static class TransmissionAction
{
    public abstract record Action(TransmissionResult Result, string Message) : ITransmissionResultAction;

    /// <summary>
    /// The server took the data.
    /// </summary>
    public sealed record Success(string Message = null) : Action(TransmissionResult.Success, Message);

    /// <summary>
    /// The data can't be sent and is dropped.
    /// </summary>
    public sealed record Ignore(string Message = null) : Action(TransmissionResult.Ignore, Message);

    /// <summary>
    /// Try again at once, after refreshing the proxy where asked.
    /// </summary>
    public sealed record RetryImmediately(string Message = null) : Action(TransmissionResult.RetryImmediately, Message)
    {
        public bool RefreshProxy { get; init; }
    }

    /// <summary>
    /// Put the data back in the queue for at least the given time.
    /// </summary>
    public sealed record RetryLater(string Message = null) : Action(TransmissionResult.RetryLater, Message)
    {
        public TimeSpan MinimumWaitTime { get; init; }

        public bool RefreshProxy { get; init; }
    }
}

/// <summary>
/// A plugin that sends transmission data units to a server; the transmission manager hands it the units routed to
/// the transmitter it supports.
/// </summary>
public interface ITransmitter
{
    Transmitter TransmitterSupport { get; }

    void Initialize(SystemEnvelope systemEnvelope, NetworkSettings networkSettings);

    Task<ITransmissionResultAction> TransmitDataAsync(TransmissionDataUnit<TransmissionData> dataUnit, CancellationToken ct);

    Task<ITransmissionResultAction> TransmitDataAsync(TransmissionDataUnit<AggregateTransmissionData> dataUnit, CancellationToken ct);
}
