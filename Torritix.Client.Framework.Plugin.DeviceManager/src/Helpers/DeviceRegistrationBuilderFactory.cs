using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Plugin.Communication.Interfaces;
using Torritix.Client.Framework.Plugin.DeviceManager.Common;
using Torritix.Client.Framework.Plugin.DeviceManager.Interfaces;
using Torritix.Client.Framework.Plugin.SecureStorage.Interfaces;
using Torritix.Client.Framework.Security.Interfaces;
using Tpm2Lib;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Helpers
{
    /// <summary>
    /// Makes the builder of a server's registration, bound to its paths and the TPM.
    /// </summary>
    public interface IDeviceRegistrationBuilderFactory
    {
        IDeviceRegistrationBuilder Create(string server, EnhancedRegistrationResourcePaths resourcePaths, Tpm2Device tpm2Device);
    }

    public class DeviceRegistrationBuilderFactory : IDeviceRegistrationBuilderFactory
    {
        public IDeviceRegistrationBuilder Create(string server, EnhancedRegistrationResourcePaths resourcePaths, Tpm2Device tpm2Device)
        {
            return new EnhancedDeviceRegistrationBuilder(server, resourcePaths, tpm2Device);
        }

        private sealed class EnhancedDeviceRegistrationBuilder(string server, EnhancedRegistrationResourcePaths resourcePaths, Tpm2Device tpm2Device) : IDeviceRegistrationBuilder
        {
            public IDeviceRegistration Build(string serviceTag, bool? isTorritixManufactured, ISecureDataStorageAsync secureStorage, ICertificateStore certificateStore, IDeviceProperties deviceProperties, ICommunicationProvider communicationProvider, IAgent agent, ILog log)
            {
                return new EnhancedDeviceRegistration(server, resourcePaths, tpm2Device, serviceTag, isTorritixManufactured, secureStorage, certificateStore, communicationProvider, log);
            }
        }
    }
}
