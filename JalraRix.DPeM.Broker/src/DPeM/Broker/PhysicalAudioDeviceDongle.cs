using PelneVio.Common;
using PelneVio.Common.Enums;
using System;
using System.Runtime.InteropServices;

namespace JalraRix.DPeM.Broker;

/// <summary>
/// Manages association and disassociation of a physical audio device dongle with an audio device.
/// </summary>
internal class PhysicalAudioDeviceDongle : PhysicalDevice, IPhysicalAudioDeviceDongle
{
    /// <inheritdoc />
    public event Action<IPhysicalAudioDeviceDongle, AudioDonglePairingStatus>? PairingStatusChanged;

    /// <inheritdoc />
    public event Action<IPhysicalAudioDeviceDongle, int>? PairedDeviceCountChanged;

    /// <inheritdoc />
    public event Action<IPhysicalAudioDeviceDongle, bool>? IsDongleMgmtSupportedChanged;

    /// <inheritdoc />
    public event Action<IPhysicalAudioDeviceDongle, Guid>? ActiveDeviceIdChanged;

    /// <inheritdoc />
    public AudioDonglePairingStatus PairingStatus { get; private set; }

    /// <inheritdoc />
    public int MaxPairingSlots { get; private set; }

    /// <inheritdoc />
    public int PairedDeviceCount { get; private set; }

    /// <inheritdoc />
    public bool IsDongleMgmtSupported { get; private set; }

    /// <inheritdoc />
    public Guid ActiveDeviceId { get; private set; } = Guid.Empty;

    /// <summary>
    /// Initializes a new instance of the PhysicalAudioDeviceDongle class.
    /// </summary>
    /// <param name="deviceManager">The device manager instance.</param>
    /// <param name="comObject">The COM object representing the physical device dongle.</param>
    public PhysicalAudioDeviceDongle(DeviceManager deviceManager, dynamic comObject) : base(deviceManager, (object)comObject)
    {
        Logger.LogDebug("Enter");
        try
        {
            // Handlers are attached before the initial values are read, so a change that arrives
            // between the two steps is not lost. A handler that fires first is then overwritten by
            // the snapshot read below.
            _comObject.pairingStatusChanged += new Action<int, int, string>(OnPairingStatusChanged);

            _comObject.pairedDeviceCountChanged += new Action<int>(OnPairedDeviceCountChanged);

            _comObject.isDongleMgmtSupportedChanged += new Action<bool>(OnIsDongleMgmtSupportedChanged);

            _comObject.activeRemoteDeviceIdChanged += new Action<string>(OnActiveRemoteDeviceIdChanged);

            // The raw int is cast without range checking. A value with no matching enum member is
            // kept as an unnamed AudioDonglePairingStatus.
            PairingStatus = (AudioDonglePairingStatus)_comObject.pairingStatus;
            MaxPairingSlots = _comObject.maxPairingSlots;
            PairedDeviceCount = _comObject.pairedDeviceCount;
            IsDongleMgmtSupported = _comObject.isDongleMgmtSupported;
            // Goes through the handler rather than a plain assignment, so a parsable id also
            // raises ActiveDeviceIdChanged during construction. No subscriber can be attached yet,
            // so only the property is set.
            OnActiveRemoteDeviceIdChanged(_comObject.activeRemoteDeviceId);
        }
        catch (COMException ex)
        {
            Logger.LogError($"COM call failed: {ex.Message}");
            // Rethrows after logging, so a failed COM call leaves no partly built instance for the
            // caller.
            throw;
        }

        Logger.LogDebug("Exit");
    }

    /// <summary>
    /// Handles the paired device count changed event.
    /// </summary>
    /// <param name="newPairedDeviceCount">The new paired device count.</param>
    private void OnPairedDeviceCountChanged(int newPairedDeviceCount)
    {
        Logger.LogDebug("Enter");
        // Returns before the "Exit" log entry, so an unchanged count or a disposed instance logs
        // only "Enter".
        if (_disposed || PairedDeviceCount == newPairedDeviceCount)
        {
            return;
        }
        Logger.LogInformation($"Pairing count updated to: {newPairedDeviceCount}");
        PairedDeviceCount = newPairedDeviceCount;
        PairedDeviceCountChanged?.Invoke(this, newPairedDeviceCount);
        Logger.LogDebug("Exit");
    }

    /// <summary>
    /// Handles the pairing status changed event.
    /// </summary>
    /// <param name="newPairingStatus">The new pairing status.</param>
    /// <param name="dongleDeviceType">The dongle type.</param>
    /// <param name="requestDeviceName">The remote device name which requests pairing.</param>
    private void OnPairingStatusChanged(int newPairingStatus, int dongleDeviceType, string requestDeviceName)
    {
        // Events are raised only on an actual change, and never after disposal. dongleDeviceType
        // and requestDeviceName are accepted to match the COM event signature but are not used.
        if (!_disposed && (int)PairingStatus != newPairingStatus)
        {
            Logger.LogInformation($"Pairing status updated to: {newPairingStatus}");
            PairingStatus = (AudioDonglePairingStatus)newPairingStatus;
            PairingStatusChanged?.Invoke(this, PairingStatus);
        }
    }

    /// <summary>
    /// Handles the pairing supported/unsupported event.
    /// </summary>
    /// <param name="newValue">The supported/unsupported info.</param>
    private void OnIsDongleMgmtSupportedChanged(bool newValue)
    {
        if (!_disposed && IsDongleMgmtSupported != newValue)
        {
            IsDongleMgmtSupported = newValue;
            IsDongleMgmtSupportedChanged?.Invoke(this, newValue);
        }
    }

    /// <summary>
    /// Handles the active remote device changed event.
    /// </summary>
    /// <param name="newValue">the new active remote device id.</param>
    private void OnActiveRemoteDeviceIdChanged(string newValue)
    {
        // Reads the COM object's current activeRemoteDeviceId instead of the newValue argument. An
        // id that does not parse as a Guid is ignored, so ActiveDeviceId keeps its previous value
        // and no event is raised. Unlike the other handlers, there is no equality check, so an
        // unchanged id still raises ActiveDeviceIdChanged.
        if (!_disposed && Guid.TryParse((string)_comObject.activeRemoteDeviceId, out Guid remoteDeviceId))
        {
            ActiveDeviceId = remoteDeviceId;
            ActiveDeviceIdChanged?.Invoke(this, remoteDeviceId);
        }
    }

    /// <summary>
    /// Starts the dongle pairing process.
    /// </summary>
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

    /// <summary>
    /// Stops the dongle pairing process.
    /// </summary>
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

    /// <summary>
    /// Unpairs the Remote Device from the Dongle..
    /// </summary>
    /// <param name="logicalDeviceId"></param>
    public void UnPair(string logicalDeviceId)
    {
        Logger.LogInformation($"Enter logicalDeviceId: {logicalDeviceId}");
        try
        {
            // The id is passed through as given, with no null or format check.
            _comObject.UnPair(logicalDeviceId);
        }
        catch (COMException ex)
        {
            Logger.LogError($"COM call failed: {ex.Message}");
            throw;
        }
        Logger.LogInformation("Exit");
    }

    /// <inheritdoc />
    public void SetActiveDeviceId(Guid id)
    {
        try
        {
            // Converted with Guid's default "D" format, for example
            // "00000000-0000-0000-0000-000000000000". ActiveDeviceId is not updated here; it
            // changes only when the COM object raises activeRemoteDeviceIdChanged.
            _comObject.activeRemoteDeviceId = id.ToString();
        }
        catch (COMException ex)
        {
            Logger.LogError($"COM call failed: {ex.Message}");
            throw;
        }
    }
}
