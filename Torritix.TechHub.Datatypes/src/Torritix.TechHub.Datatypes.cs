/*
 * Defines the enum types used as protobuf field values for hardware and system state: USB
 * versions, service types, touchpad sensitivity, thermal modes, events and locations, power
 * impact, suspend and resume events, RJ45 connectivity and security products. Each primary member
 * carries a protobuf OriginalName attribute, so the protobuf runtime can match names in its
 * descriptors to these C# values. There are no methods or shared state. Two enums also define
 * aliases that reuse existing numbers, so different names compare equal.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torritix.TechHub.Datatypes {

  #region Messages

  #region Enums
  /// <summary>
  /// Various USB Versions
  /// </summary>

  public enum USBVersion {
    /// <summary>
    /// Zero is the proto3 default, so a field that is never set reads back as UsbUnknown rather
    /// than a real version.
    /// </summary>
    [pbr::OriginalName("UsbUnknown")] UsbUnknown = 0,
    [pbr::OriginalName("Usb10")] Usb10 = 1,
    [pbr::OriginalName("Usb20")] Usb20 = 2,
    [pbr::OriginalName("Usb30")] Usb30 = 3,
  }

  /// <summary>
  /// List of Windows service types.
  /// </summary>

  public enum WindowsServiceType {
    /// <summary>
    /// The C# name is the short Unknown, while the attribute keeps the prefixed
    /// WindowsServiceTypeUnknown for name lookups by the protobuf runtime.
    /// </summary>
    [pbr::OriginalName("WindowsServiceTypeUnknown")] Unknown = 0,
    [pbr::OriginalName("KernelDriver")] KernelDriver = 1,
    [pbr::OriginalName("FileSystemDriver")] FileSystemDriver = 2,
    [pbr::OriginalName("Adapter")] Adapter = 3,
    [pbr::OriginalName("RecognizerDriver")] RecognizerDriver = 4,
    [pbr::OriginalName("OwnProcess")] OwnProcess = 5,
    [pbr::OriginalName("ShareProcess")] ShareProcess = 6,
    [pbr::OriginalName("InteractiveProcess")] InteractiveProcess = 7,
  }

  /// <summary>
  /// List of all possible Touchpad Sensitivity values
  /// </summary>

  public enum TouchpadSensitivity {
    /// <summary>
    /// Here zero is Most, not Unknown, so a sensitivity field left unset reads as the most
    /// sensitive setting.
    /// </summary>
    [pbr::OriginalName("TouchpadSensitivityMost")] Most = 0,
    [pbr::OriginalName("TouchpadSensitivityHigh")] High = 1,
    [pbr::OriginalName("TouchpadSensitivityMedium")] Medium = 2,
    [pbr::OriginalName("TouchpadSensitivityLow")] Low = 3,
    [pbr::OriginalName("TouchpadSensitivityLeast")] Least = 4,
    /// <summary>
    /// When the ODM mode for touchpad is not valid
    /// </summary>
    [pbr::OriginalName("TouchpadsensitivityUnknown")] Unknown = 12345,
  }

  /// <summary>
  /// List of various USTT Thermal Modes
  /// </summary>

  public enum USTTThermalMode {
    /// <summary>
    /// The original name is the uppercase UNKNOWN, unlike the other members, and name lookups must
    /// use that exact spelling.
    /// </summary>
    [pbr::OriginalName("UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("Optimized")] Optimized = 1,
    [pbr::OriginalName("Cool")] Cool = 2,
    [pbr::OriginalName("Quiet")] Quiet = 3,
    [pbr::OriginalName("Performance")] Performance = 4,
  }

  /// <summary>
  /// System trigger of SMI handler
  /// </summary>

  public enum SmiTrigger {
    [pbr::OriginalName("SmiTriggerUnknown")] Unknown = 0,
    [pbr::OriginalName("SmiTriggerWmi")] Wmi = 1,
    [pbr::OriginalName("SmiTriggerIoctl")] Ioctl = 2,
  }

  /// <summary>
  /// Analog and digital signal types
  /// </summary>

  public enum SignalType {
    [pbr::OriginalName("SignalTypeUnknown")] Unknown = 0,
    [pbr::OriginalName("Analog")] Analog = 1,
    [pbr::OriginalName("Digital")] Digital = 2,
  }

  /// <summary>
  /// System reaction that involves throttling
  /// </summary>

  public enum SystemImpact {
    [pbr::OriginalName("UnknownImpact")] UnknownImpact = 0,
    [pbr::OriginalName("NotEnoughPowerToRun")] NotEnoughPowerToRun = 1,
    [pbr::OriginalName("BatteryNoCharge")] BatteryNoCharge = 2,
    [pbr::OriginalName("SystemThrottled")] SystemThrottled = 3,
    [pbr::OriginalName("BatteryChargeSlow")] BatteryChargeSlow = 4,
    [pbr::OriginalName("NoExpressCharge")] NoExpressCharge = 5,
    /// <summary>
    /// These aliases reuse the values above and carry no OriginalName. For example, NoPower equals
    /// NotEnoughPowerToRun (1). A switch cannot have case labels for both an alias and its target,
    /// because they are the same constant.
    /// </summary>
    NoPower = NotEnoughPowerToRun,
    BattNocharge = BatteryNoCharge,
    SlowSysfs = SystemThrottled,
    SlowBatCharge = BatteryChargeSlow,
    NoExpCharge = NoExpressCharge,
  }

  /// <summary>
  ///Flag combination of events
  /// </summary>

  public enum ThermalEventCode {
    /// <summary>
    /// Each nonzero value is a distinct power of two, so several events can be combined with
    /// bitwise OR. For example, Fan1Stopped | Fan2Stopped gives 5, which matches no single member.
    /// Reserved (0) means no bits are set.
    /// </summary>
    [pbr::OriginalName("ThermalEventCodeReserved")] Reserved = 0,
    [pbr::OriginalName("ThermalEventCodeFan1Stopped")] Fan1Stopped = 1,
    [pbr::OriginalName("ThermalEventCodeCriticalTemperatureShutdown")] CriticalTemperatureShutdown = 2,
    [pbr::OriginalName("ThermalEventCodeFan2Stopped")] Fan2Stopped = 4,
    [pbr::OriginalName("ThermalEventCodeSystemBoardThermalTrip")] SystemBoardThermalTrip = 8,
    [pbr::OriginalName("ThermalEventCodeOpenCircuitToRemoteDiode")] OpenCircuitToRemoteDiode = 16,
    [pbr::OriginalName("ThermalEventCodeThermalSensorStuck")] ThermalSensorStuck = 32,
    [pbr::OriginalName("ThermalEventCodeCannotAccessSensor")] CannotAccessSensor = 64,
    [pbr::OriginalName("ThermalEventCodeCpuThermalTrip")] CpuThermalTrip = 128,
  }

  /// <summary>
  /// Thermal zone location enum
  /// </summary>

  public enum ThermalLocation {
    /// <summary>
    /// The numbers run 0 to 13 without gaps, but Memory1, Memory2 and Memory3 are 3, 8 and 12, so a
    /// memory bank's value cannot be computed from its index.
    /// </summary>
    [pbr::OriginalName("ThermalLocationUnknown")] Unknown = 0,
    [pbr::OriginalName("ThermalLocationCpuExternal")] CpuExternal = 1,
    [pbr::OriginalName("ThermalLocationVideo")] Video = 2,
    [pbr::OriginalName("ThermalLocationMemory1")] Memory1 = 3,
    [pbr::OriginalName("ThermalLocationPlatform")] Platform = 4,
    [pbr::OriginalName("ThermalLocationAmbient")] Ambient = 5,
    [pbr::OriginalName("ThermalLocationHarddrive")] Harddrive = 6,
    [pbr::OriginalName("ThermalLocationCpuInternal")] CpuInternal = 7,
    [pbr::OriginalName("ThermalLocationMemory2")] Memory2 = 8,
    [pbr::OriginalName("ThermalLocationChipset")] Chipset = 9,
    [pbr::OriginalName("ThermalLocationCharger")] Charger = 10,
    [pbr::OriginalName("ThermalLocationBackPanel")] BackPanel = 11,
    [pbr::OriginalName("ThermalLocationMemory3")] Memory3 = 12,
    [pbr::OriginalName("ThermalLocationLte")] Lte = 13,
  }

  /// <summary>
  /// List of System Suspend Resume events
  /// </summary>

  public enum SuspendResumeEventType {
    /// <summary>
    /// None (0) is what an unset field yields, distinct from any real suspend or resume event.
    /// </summary>
    [pbr::OriginalName("None")] None = 0,
    [pbr::OriginalName("Suspend")] Suspend = 1,
    [pbr::OriginalName("Resume")] Resume = 2,
    [pbr::OriginalName("ModernStandby")] ModernStandby = 3,
    [pbr::OriginalName("ResumeFromModernStandby")] ResumeFromModernStandby = 4,
    [pbr::OriginalName("Hibernate")] Hibernate = 5,
    [pbr::OriginalName("ResumeFromHibernate")] ResumeFromHibernate = 6,
    [pbr::OriginalName("WillSleep")] WillSleep = 7,
    [pbr::OriginalName("AbortedSleep")] AbortedSleep = 8,
    [pbr::OriginalName("SleepCanceled")] SleepCanceled = 9,
    [pbr::OriginalName("WillWake")] WillWake = 10,
    /// <summary>The orchestrator's (078) names of a resume and of modern standby's display going off and on.</summary>
    [pbr::OriginalName("Resume", PreferredAlias = false)] ResumeFromSuspend = Resume,
    [pbr::OriginalName("ModernStandby", PreferredAlias = false)] ModernStandbyDisplayOff = ModernStandby,
    [pbr::OriginalName("ResumeFromModernStandby", PreferredAlias = false)] ModernStandbyDisplayOn = ResumeFromModernStandby,
    /// <summary>The power management analyzer's (015) names of a modern standby and of entering and leaving a suspend, modern standby or hibernate.</summary>
    [pbr::OriginalName("ModernStandby", PreferredAlias = false)] Standby = ModernStandby,
    [pbr::OriginalName("Suspend", PreferredAlias = false)] SuspendCallEnterSuccess = Suspend,
    [pbr::OriginalName("Resume", PreferredAlias = false)] SuspendCallExitSuccess = Resume,
    [pbr::OriginalName("ModernStandby", PreferredAlias = false)] StandbyCallEnterSuccess = ModernStandby,
    [pbr::OriginalName("ResumeFromModernStandby", PreferredAlias = false)] StandbyCallExitSuccess = ResumeFromModernStandby,
    [pbr::OriginalName("Hibernate", PreferredAlias = false)] HibernateCallEnterSuccess = Hibernate,
    [pbr::OriginalName("ResumeFromHibernate", PreferredAlias = false)] HibernateCallExitSuccess = ResumeFromHibernate,
  }

  /// <summary>
  /// The RJ45 connectivity types.
  /// </summary>

  public enum Rj45ConnectivityType {
    /// <summary>
    /// UnknownConnectivity (0) is the unset default and is separate from ConnectivityDisconnected
    /// (1), which reports that no link is present.
    /// </summary>
    [pbr::OriginalName("UnknownConnectivity")] UnknownConnectivity = 0,
    [pbr::OriginalName("ConnectivityDisconnected")] ConnectivityDisconnected = 1,
    [pbr::OriginalName("ConnectedByBuiltIn")] ConnectedByBuiltIn = 2,
    [pbr::OriginalName("ConnectedByUsb")] ConnectedByUsb = 3,
    [pbr::OriginalName("ConnectedByDockingStation")] ConnectedByDockingStation = 4,
  }

  /// <summary>
  /// Unknown (0) is the default for an unset product type, and the other three values name distinct
  /// product categories.
  /// </summary>
  public enum SecurityProductType {
    [pbr::OriginalName("SecurityProductTypeUnknown")] Unknown = 0,
    [pbr::OriginalName("Firewall")] Firewall = 1,
    [pbr::OriginalName("AntiVirus")] AntiVirus = 2,
    [pbr::OriginalName("Spyware")] Spyware = 3,
  }

  #endregion

  #endregion

}

#endregion Designer generated code
