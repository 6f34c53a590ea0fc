namespace Torritix.TechHub.Sdk.Enums;

/// <summary>
/// The process a provider runs in: the agent's own, or a worker in the user's session.
/// </summary>
public enum OperationMode
{
    Agent,
    Worker,
}
