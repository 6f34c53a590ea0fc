/*
 * Declares charging-state bit flags, where FullCharged (0x60) is Charging (0x20) and Discharging
 * (0x40) combined.
 */
namespace JalraRix.DPeM.Broker;

[Flags]
internal enum ChargingStateMask
{
    ChargingStateMaskUnknown    = 0,
    ChargingStateMaskCharging   = 0x20,
    ChargingStateMaskDischarging = 0x40,
    ChargingStateMaskFullCharged = 0x60,
    ChargingStateMaskIdle       = 0x100
}
