/*
 * Wraps a COM pen object: the constructor subscribes to its two notifications and reads the
 * initial driver and service versions, and each callback updates the cached properties before
 * re-raising an event with this device as sender. StartPairing sends the cached PenId, AesSn and
 * BatteryLevel, which the active-pen callback or a caller sets. COM failures are logged and
 * rethrown, and both callbacks do nothing once _disposed is set.
 */
using System;
using System.Runtime.InteropServices;
using PelneVio.Common;

#nullable enable

namespace JalraRix.DPeM.Broker
{
    class PhysicalPenDevice : PhysicalDevice, IPhysicalPenDevice
    {
        public event Action<IPhysicalPenDevice, string, string>? IsdVersionChanged;

        public event Action<IPhysicalPenDevice, string, string, string, bool, bool, bool, bool, int>? ActivePenInformationChanged;

        public string IsdDriverVersion { get; private set; } = string.Empty;

        public string IsdServiceVersion { get; private set; } = string.Empty;

        public string PenId { get; set; } = string.Empty;
        public string AesSn { get; set; } = string.Empty;

        public int PairedDeviceCount { get; private set; }

        public int BatteryLevel { get; set; }

        public bool IsPaired { get; set; }

        public PhysicalPenDevice(DeviceManager deviceManager, object comObject)
        : base(deviceManager, comObject)
        {
            Logger.LogDebug(@"Enter");
            try
            {
                // Subscribing before reading the versions means a change that arrives right after
                // the read is still delivered; in the reverse order it could be lost.
                _comObject.isdVersionChanged += new Action<string, string>(OnVersionChanged);

                _comObject.activePenInformationChanged += new Action<string, string, string, bool, bool, bool, bool, int>(OnActivePenInformationChanged);

                IsdDriverVersion = _comObject.isdDriverVersion; 
                IsdServiceVersion = _comObject.isdServiceVersion;

                Logger.LogInformation(@"IsdDriverVersion = " + IsdDriverVersion + ", IsdServiceVersion = " + IsdServiceVersion);
            }
            catch (COMException comEx)
            {
                Logger.LogError(@"COM call failed: " + comEx.Message);
                throw;
            }
            Logger.LogDebug(@"Exit");
        }

        public void StartPairing()
        {
            Logger.LogInformation(@"Enter");
            try
            {
                // PenId must be a decimal number that fits in 32 bits; otherwise Convert throws
                // FormatException, which the COMException handler does not catch.
                UInt32 u32 = Convert.ToUInt32(PenId, 10);
                // A Bluetooth pen has a nonzero top byte whose lowest bit is set: 0x01000005 gives
                // top byte 0x01, which is odd, so true; 0x02000000 gives 0x02, which is even, so
                // false.
                bool isBtPen = ((u32 >> 24) & 0xff) != 0 && ((((u32 >> 24) & 0xff) & 0x01) == 0x01);
                Logger.LogInformation($"IsBtPen = {isBtPen}, IsPaired = {IsPaired}");

                // Pens that are already paired and Bluetooth pens skip the COM call, and this
                // early return also skips the Exit log.
                if (IsPaired || isBtPen) return;

                _comObject.pairActivePen(PenId, AesSn, BatteryLevel);
            }
            catch (COMException comEx)
            {
                Logger.LogError(@"COM call failed: " + comEx.Message);
                throw;
            }
            Logger.LogInformation(@"Exit");
        }

        public void StopPairing()
        {
            Logger.LogInformation(@"Enter");
            try
            {
                _comObject.stopPairing();
            }
            catch (COMException comEx)
            {
                Logger.LogError(@"COM call failed: " + comEx.Message);
                throw;
            }
            Logger.LogInformation(@"Exit");
        }

        public void UnPair(string logicalDeviceId)
        {
            Logger.LogInformation(@"Enter logicalDeviceId: " + logicalDeviceId);
            try
            {
                _comObject.UnPair(logicalDeviceId);
            }
            catch (COMException comEx)
            {
                Logger.LogError(@"COM call failed: " + comEx.Message);
                throw;
            }
            Logger.LogInformation(@"Exit");
        }

        private void OnVersionChanged(string newDriverVersion, string newServiceVersion)
        {
            // Only the driver version is compared, so a notification that changes only the service
            // version is dropped and the cached service version stays stale.
            if (_disposed || IsdDriverVersion == newDriverVersion)
            {
                return;
            }

            Logger.LogInformation(@"newDriverVersion = " + newDriverVersion + ", newServiceVersion = " + newServiceVersion);

            IsdDriverVersion = newDriverVersion;
            IsdServiceVersion = newServiceVersion;

            IsdVersionChanged?.Invoke(this, newDriverVersion, newServiceVersion);
        }

        private void OnActivePenInformationChanged(string penId, string aesSn, string btId, bool isSupported, bool isPaired, bool isInProx, bool isBtPen, int batteryLevel)
        {
            if (_disposed)
            {
                return;
            }

            // These cached values are what the next StartPairing sends; btId, isSupported,
            // isInProx and isBtPen are only forwarded in the event, not stored.
            PenId = penId;
            AesSn = aesSn;
            BatteryLevel = batteryLevel;
            IsPaired = isPaired;

            Logger.LogInformation($"penId = {penId}, aesSn = {aesSn}, batteryLevel = {batteryLevel}, isPaired = {isPaired}, isBtPen = {isBtPen} ");
            ActivePenInformationChanged?.Invoke(this, penId, aesSn, btId, isSupported, isPaired, isInProx, isBtPen, batteryLevel);
        }
    }
}
