/*
 * Exposes a headset's earbud, charging-case, auto power-off and gesture-control state by
 * forwarding each member straight to the wrapped _comObject. Every read queries it anew and every
 * write goes directly to it, with nothing cached or checked here.
 */
namespace JalraRix.DPeM.Broker.COM;

partial class LogicalDeviceHeadset : ILogicalDeviceHeadset
{
    public int BatteryLevelRight { get { return _comObject.batteryLevelRight; } }
    public int BatteryLevelCase { get { return _comObject.batteryLevelCase; } }

    /// <summary>
    /// Each charging status and state value comes back as one raw int that is not split or
    /// interpreted here.
    /// </summary>
    public int ChargingStatusAndStateLeft { get { return _comObject.chargingStatusAndStateLeft; } }
    public int ChargingStatusAndStateRight { get { return _comObject.chargingStatusAndStateRight; } }
    public int ChargingStatusAndStateCase { get { return _comObject.chargingStatusAndStateCase; } }


    public bool IsAutoPowerOffEnabled { get { return _comObject.isAutoPowerOffEnabled; } }
    public int AutoPowerOffInterval { get { return _comObject.autoPowerOffInterval; } }

    public bool IsConnectedLeft { get { return _comObject.isConnectedLeft; } }
    public bool IsConnectedRight { get { return _comObject.isConnectedRight; } }

    public bool IsAutoPowerOffSupported { get { return _comObject.isAutoPowerOffSupported; } }
    /// <summary>
    /// Byte arrays pass through unchanged in both directions, and this class does not parse their
    /// contents.
    /// </summary>
    public byte[] GetGestureControlAssignedActions() => _comObject.getGestureControlAssignedActions();
    public byte[] GetGestureControlSupportedActions() => _comObject.getGestureControlSupportedActions();

    public void SetGestureControlAssignedAction(byte[] data) => _comObject.setGestureControlAssignedAction(data);
    public void SetIsAutoPowerOffEnabled(bool value) { _comObject.isAutoPowerOffEnabled = value; }
    /// <summary>
    /// Minutes are assigned as given, with no range or sign check before reaching the COM object.
    /// </summary>
    public void SetAutoPowerOffInterval(int minutes) { _comObject.autoPowerOffInterval = minutes; }

    public bool IsGestureControlDirty { get { return _comObject.isGestureControlDirty; } }
    public bool IsGestureControlDirtyLeft { get { return _comObject.isGestureControlDirtyLeft; } }
}
