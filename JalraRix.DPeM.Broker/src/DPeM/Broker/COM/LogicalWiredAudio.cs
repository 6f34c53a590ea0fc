
/*
 * Exposes a COM object's mute state through ILogicalWiredAudio, forwarding each property read and
 * event subscription to it through late binding.
 */
namespace JalraRix.DPeM.Broker.COM;

class LogicalWiredAudio : ILogicalWiredAudio
{
    /// <summary>
    /// Members are resolved at runtime, so a COM member that doesn't exist fails only when it is
    /// first accessed.
    /// </summary>
    private readonly dynamic _comObject;

    public LogicalWiredAudio(object comObject)
    {
        _comObject = comObject;
    }

    public bool MuteStatus => _comObject.muteStatus;

    public event Action<bool> MuteStatusChanged
    {
        add => _comObject.muteStatusChanged += value;
        remove => _comObject.muteStatusChanged -= value;
    }
}
