using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Sdk.Common.PluginInterfaces;

/// <summary>
/// Whether a plugin has finished its initialization. The callers spell the finished state three ways; they are one value.
/// </summary>
public enum InitializationState
{
    Uninitialized = 0,
    Initialized = 1,
    Running = Initialized,
    Complete = Initialized,
}

public class InitializationStateEventArgs(InitializationState currentState) : EventArgs
{
    public InitializationState CurrentState { get; } = currentState;
}

/// <summary>
/// A plugin that tells when it has finished initializing.
/// </summary>
public interface IInitializationNotificationSupport
{
    event EventHandler<InitializationStateEventArgs> InitializationStateNotification;

    ValueTask<InitializationState> GetCurrentInitializationStateAsync();
}

/// <summary>
/// A named condition of a plugin's initialization.
/// </summary>
public class InitializationNotificationCondition(string name, Func<bool> condition)
{
    public string Name { get; } = name;

    public Func<bool> Condition { get; } = condition;
}

/// <summary>
/// Keeps a plugin's initialization state: the plugin checks its conditions, signals once they are met, and its
/// requests wait for that signal.
/// </summary>
public class InitializationNotificationSupport : IInitializationNotificationSupport
{
    private readonly object _owner;
    private readonly IDtpLog _log;
    private readonly InitializationNotificationCondition[] _conditions;
    private readonly TaskCompletionSource _started = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public InitializationNotificationSupport(object owner, IDtpLog log)
        : this(owner, log, Array.Empty<InitializationNotificationCondition>())
    {
    }

    public InitializationNotificationSupport(object owner, IDtpLog log, params Func<bool>[] conditions)
        : this(owner, log, conditions.Select((c, i) => new InitializationNotificationCondition($"Condition {i + 1}", c)).ToArray())
    {
    }

    public InitializationNotificationSupport(object owner, IDtpLog log, params InitializationNotificationCondition[] conditions)
    {
        _owner = owner;
        _log = log;
        _conditions = conditions ?? [];
    }

    public event EventHandler<InitializationStateEventArgs> InitializationStateNotification;

    public bool IsInitialized => _started.Task.IsCompleted;

    /// <summary>
    /// True when every condition holds; the first that does not is logged.
    /// </summary>
    public bool InitializationConditionsMet()
    {
        foreach (var condition in _conditions)
        {
            if (!condition.Condition())
            {
                _log?.Trace($"{_owner?.GetType().Name} is not initialized yet: {condition.Name} is not met");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Marks the plugin initialized and raises the notification, once.
    /// </summary>
    public void SignalInitialization()
    {
        if (_started.TrySetResult())
        {
            _log?.Debug($"{_owner?.GetType().Name} is initialized");
            InitializationStateNotification?.Invoke(_owner, new InitializationStateEventArgs(InitializationState.Initialized));
        }
    }

    public Task WaitForStartAsync(CancellationToken ct = default) => _started.Task.WaitAsync(ct);

    public ValueTask<InitializationState> GetCurrentInitializationStateAsync()
        => ValueTask.FromResult(IsInitialized ? InitializationState.Initialized : InitializationState.Uninitialized);
}
