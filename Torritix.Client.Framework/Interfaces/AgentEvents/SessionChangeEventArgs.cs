using Torritix.Client.Framework.Common;

namespace Torritix.Client.Framework.Interfaces.AgentEvents;

/// <summary>
/// Why a user session changed.
/// </summary>
public enum SessionChangeEventType
{
    SystemStart,
    SessionLogon,
    SessionLogoff,
    MachineLock,
    MachineUnlock,
    MachineStandby,
    MachineSuspend,
    MachineResume,
    RemoteConnect,
    RemoteDisconnect,
}

public record SessionChangeDescription(SessionChangeEventType Reason);

/// <summary>
/// Raised through the agent's session change event when a user session changes.
/// </summary>
public class SessionChangeEventArgs(SessionChangeDescription description) : EventManagerArgs(description)
{
    public SessionChangeDescription Description { get; } = description;
}
