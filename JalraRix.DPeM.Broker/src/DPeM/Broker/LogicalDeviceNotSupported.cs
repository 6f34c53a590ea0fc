/*
 * Represents a device of an unsupported type and records only the attached device type that its
 * COM object reports. The value is read once in the constructor and cast to the enum with no range
 * check. AttachedDeviceType then returns that stored value. A COMException during the read is
 * logged and rethrown, so construction fails.
 */
using JalraRix.DPeM.Broker.COM;
using PelneVio.Common;
using System.Runtime.InteropServices;

namespace JalraRix.DPeM.Broker
{
    /// <summary>
    /// LogicalDeviceNotSupported
    /// </summary>
    internal class LogicalDeviceNotSupported : LogicalDevice, ILogicalDeviceNotSupported
    {
        private PelneVio.Common.Enums.NotSupportedAttachedDeviceType _attachedDeviceType { get; set; }

        public PelneVio.Common.Enums.NotSupportedAttachedDeviceType AttachedDeviceType
        {
            get { return _attachedDeviceType; }
        }

        public LogicalDeviceNotSupported(DeviceManager deviceManager, PhysicalDevice physicalDevice, object comObject)
            : base(deviceManager, physicalDevice, comObject)
        {
            Logger.LogDebug("Enter");
            try
            {
                _attachedDeviceType = (PelneVio.Common.Enums.NotSupportedAttachedDeviceType)_comObject.attachedDeviceType;
            }
            catch (COMException e)
            {
                Logger.LogError("COM call failed: " + e.Message);
                throw;
            }
            Logger.LogDebug("Exit");
        }
    }
}
