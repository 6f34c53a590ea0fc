namespace Torritix.Client.Framework.Common.PluginConditions;

/// <summary>
/// The state a plugin reports to other plugins.
/// </summary>
public abstract class PluginCondition
{
    protected PluginCondition(string message)
    {
        Message = message;
    }

    public string Message { get; }

    public override string ToString() => Message;
}

/// <summary>Constructed, not yet started.</summary>
public class CreatedPluginCondition : PluginCondition
{
    public CreatedPluginCondition() : base("Created") { }
}

/// <summary>Started, still getting ready.</summary>
public class PluginStartedCondition : PluginCondition
{
    public PluginStartedCondition() : base("Started") { }
}

/// <summary>Ready for work.</summary>
public class PluginRunningCondition : PluginCondition
{
    public PluginRunningCondition() : base("Running") { }
}

/// <summary>Not usable.</summary>
public class PluginErrorCondition : PluginCondition
{
    public PluginErrorCondition() : base("Error") { }
}

/// <summary>Stopped by the agent.</summary>
public class PluginStoppedCondition : PluginCondition
{
    public PluginStoppedCondition() : base("Stopped") { }
}

/// <summary>
/// A plugin whose condition other plugins can query and follow.
/// </summary>
public interface IFrameworkPluginConditionNotification
{
    event EventHandler PluginConditionChangeHandler;

    Task<PluginCondition> CurrentConditionAsync();
}
