/*
 * Wraps a COM dongle object. Its pairing status, slot count and paired device count are read once
 * when it is built, then kept current from the COM object's change events, which are raised again
 * as .NET events with this dongle as sender. StartPairing, StopPairing and UnPair pass straight
 * through to the COM object. The constructor and each public method log a COMException and then
 * rethrow it.
 */
using System;
using System.Runtime.InteropServices;
using PelneVio.Common;
using PelneVio.Common.Enums;

namespace JalraRix.DPeM.Broker
{
  internal class PhysicalDeviceDongle : PhysicalDevice, IPhysicalDeviceDongle
  {
    public event Action<IPhysicalDeviceDongle, int, int, string> PairingStatusChanged;
    public event Action<IPhysicalDeviceDongle, int> PairedDeviceCountChanged;

    /// <summary>
    /// Set only by the constructor and the two change handlers below.
    /// </summary>
    public DonglePairingStatus PairingStatus { get; private set; }
    public int MaxPairingSlots { get; private set; }
    public int PairedDeviceCount { get; private set; }

    /*----------------------------------------------
	     *	PhysicalDeviceDongle
       *---------------------------------------------*/
    public PhysicalDeviceDongle(DeviceManager deviceManager, object comObject) : base(deviceManager, comObject)
    {
      Logger.LogDebug("Enter");
      try
      {
        // Get dongle-specific properties
        PairingStatus = (DonglePairingStatus)_comObject.pairingStatus;
        MaxPairingSlots = _comObject.maxPairingSlots;
        PairedDeviceCount = _comObject.pairedDeviceCount;

        // Subscribe to pairing status and paired device count change events
        _comObject.pairingStatusChanged += new Action<int, int, string>(OnPairingStatusChanged);
        _comObject.pairedDeviceCountChanged += new Action<int>(OnPairedDeviceCountChanged);
      }
      catch (COMException ex)
      {
        Logger.LogError($"COM call failed: {ex.Message}");
        // Rethrowing from the constructor means the caller never gets a dongle whose properties or
        // event subscriptions failed part-way.
        throw;
      }
      Logger.LogDebug("Exit");
    }

    /*----------------------------------------------
	     *	StartPairing
       *---------------------------------------------*/
    public void StartPairing()
    {
      Logger.LogInformation("Enter");
      try
      {
        _comObject.startPairing();
      }
      catch (COMException ex)
      {
        Logger.LogError($"COM call failed: {ex.Message}");
        throw;
      }
      Logger.LogInformation("Exit");
    }

    /*----------------------------------------------
	     *	StopPairing
       *---------------------------------------------*/
    public void StopPairing()
    {
      Logger.LogInformation("Enter");
      try
      {
        _comObject.stopPairing();
      }
      catch (COMException ex)
      {
        Logger.LogError($"COM call failed: {ex.Message}");
        throw;
      }
      Logger.LogInformation("Exit");
    }

    /*----------------------------------------------
	     *	UnPair
       *---------------------------------------------*/
    public bool UnPair(string logicalDeviceId)
    {
      Logger.LogInformation($"Enter logicalDeviceId: {logicalDeviceId}");
      bool result = false;
      try
      {
        // The COM result is nullable here, so a null reply counts as false, the same as a failed
        // unpair.
        result = _comObject.UnPair(logicalDeviceId) ?? false;
      }
      catch (COMException ex)
      {
        Logger.LogError($"COM call failed: {ex.Message}");
        throw;
      }
      Logger.LogInformation($"Exit result = {result}");
      return result;
    }

    private void OnPairedDeviceCountChanged(int newPairedDeviceCount)
    {
      // Events after disposal are dropped, and repeats are filtered out, so a count reported as 2
      // and then 2 again raises PairedDeviceCountChanged only once.
      if (_disposed || PairedDeviceCount == newPairedDeviceCount)
      {
        return;
      }
      PairedDeviceCount = newPairedDeviceCount;
      PairedDeviceCountChanged?.Invoke(this, newPairedDeviceCount);
    }

    private void OnPairingStatusChanged(int newPairingStatus, int dongleDeviceType, string requestDeviceName)
    {
      // The stored status is compared as an int, and the cast on the next line has no range check,
      // so an unknown status value is kept as it is.
      if (_disposed || (int)PairingStatus == newPairingStatus)
      {
        return;
      }
      PairingStatus = (DonglePairingStatus)newPairingStatus;
      // Subscribers get the raw int status rather than the enum, along with the device type and
      // requesting device name.
      PairingStatusChanged?.Invoke(this, newPairingStatus, dongleDeviceType, requestDeviceName);
    }
  }
}
