using PelneVio.Common.Enums;
using JalraRix.DPeM.Broker;
using System;

namespace Torritix.TechHub.Common.Peripheral;

/// <summary>
/// Snapshot of dongle details taken at construction. The pairing fields stay at their defaults when
/// the device is neither dongle kind.
/// </summary>
public class DongleModel
{
    public DongleModel(IDevice device) {
        _device = device;
        _firmwareVersion = device.FirmwareVersion;

        if (_device is IPhysicalDeviceDongle pd) {
            PairingStatus = new PairingStatusWrapper<DonglePairingStatus>(pd.PairingStatus).ToString();
            MaxPairingSlots = pd.MaxPairingSlots;
            PairedDeviceCount = pd.PairedDeviceCount;
        } else if (_device is IPhysicalAudioDeviceDongle aud) {
            PairingStatus = new PairingStatusWrapper<AudioDonglePairingStatus>(aud.PairingStatus).ToString();
            MaxPairingSlots = aud.MaxPairingSlots;
            PairedDeviceCount = aud.PairedDeviceCount;
            IsDongleMgmtSupported = aud.IsDongleMgmtSupported;
            ActiveDeviceId = aud.ActiveDeviceId.ToString();
        }
    }

    /// <summary>
    /// Returns the current Firmware Version of the device with a dot between each hex digit.
    /// </summary>
    public string FirmwareVersion => Format(_firmwareVersion.ToString("X4"));

    /// <summary>
    /// Maximum Pairing Slots a connected dongle can support.
    /// Zero if dongle does not support multipoint pairing.
    /// </summary>
    public Int32 MaxPairingSlots { get; }

    /// <summary>
    /// Paired Device Count provides number of devices currently paired.
    /// Must be smaller or equal to MaxPairingSlots.
    /// </summary>
    public Int32 PairedDeviceCount { get; }

    /// <summary>
    /// Flag to report if Dongle supports Mgmt Commands.
    /// </summary>
    public bool IsDongleMgmtSupported { get; }

    /// <summary>
    /// Device Id of the currently Active Device.
    /// </summary>
    public String? ActiveDeviceId { get; }

    /// <summary>
    /// Provides the current dongle status.
    /// </summary>
    public string PairingStatus { get; } = string.Empty;

    private string Format(string fwVersionString) =>
        System.Text.RegularExpressions.Regex.Replace(fwVersionString, ".{1}", "$0.").Substring(0, fwVersionString.Length * 2 - 1);

    private IDevice _device = null!;
    private uint _firmwareVersion;
}
