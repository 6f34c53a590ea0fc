using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery;
using Torritix.Client.Framework.Plugin.DeviceManager.Interfaces;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common
{
    /// <summary>
    /// The device properties read from the machine: the BIOS serial number as service tag, the
    /// BIOS maker, and the machine's fingerprint.
    /// </summary>
    public class DefaultDeviceProperties : IDeviceProperties
    {
        private readonly ILog _log;

        public DefaultDeviceProperties(ILog log)
        {
            _log = log;
        }

        public string ServiceTag { get; set; }

        public bool? IsTorritixManufactured { get; set; }

        /// <summary>
        /// The fingerprint of the machine (DeterministicUniqueIdentifier).
        /// </summary>
        public string DeviceFingerprint { get; private set; }

        public void Gather()
        {
            WmiBiosInfo bios = WmiBiosInfo.Discover() ?? throw new InvalidOperationException("No BIOS information found");
            ServiceTag = bios.SerialNumber;
            IsTorritixManufactured = bios.Manufacturer.Contains("Torritix", StringComparison.Ordinal);
            DeviceFingerprint = new DeterministicUniqueIdentifier(_log).ToString();
        }
    }
}
