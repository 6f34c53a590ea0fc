using Torritix.UnifiedAgent.Common;

namespace Torritix.Client.Framework.Interfaces;

/// <summary>
/// Gives access to the configuration that the agent's program started the agent with.
/// </summary>
public interface IAgentConfigExposer
{
    UnifiedAgentConfig AgentConfig { get; }
}
