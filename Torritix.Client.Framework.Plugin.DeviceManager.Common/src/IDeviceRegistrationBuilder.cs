/*
 * Declares a single factory call that assembles an IDeviceRegistration from a service tag plus
 * storage, certificate, communication, agent and logging dependencies; several arguments are
 * nullable, and the result may be null.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.Plugin.Communication.Interfaces;
using Torritix.Client.Framework.Plugin.DeviceManager.Interfaces;
using Torritix.Client.Framework.Plugin.SecureStorage.Interfaces;
using Torritix.Client.Framework.Security.Interfaces;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common
{
    public interface IDeviceRegistrationBuilder
    {
        IDeviceRegistration? Build(string serviceTag, bool? isTorritixManufactured, ISecureDataStorageAsync? secureStorage, ICertificateStore certificateStore, IDeviceProperties? deviceProperties, ICommunicationProvider? communicationProvider, IAgent agent, ILog? log);
    }
}
