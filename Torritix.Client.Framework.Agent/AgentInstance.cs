using Torritix.Client.Framework.Interfaces;

namespace Torritix.Client.Framework.Agent;

/// <summary>
/// The agent running in this process, for code that is not handed it.
/// </summary>
public static class AgentInstance
{
    public static IAgent Current { get; internal set; }
}
