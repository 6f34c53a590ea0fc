using Tpm2Lib;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Helpers
{
    /// <summary>
    /// Opens this machine's TPM.
    /// </summary>
    public interface ITpmDeviceFactory
    {
        /// <summary>
        /// The connected TPM, or null when there is none.
        /// </summary>
        Tpm2Device GetTpm2Device();
    }

    public class TpmDeviceFactory : ITpmDeviceFactory
    {
        public Tpm2Device GetTpm2Device()
        {
            var device = new TbsDevice();
            try
            {
                device.Connect();
                return device;
            }
            catch (Exception)
            {
                device.Dispose();
                return null;
            }
        }
    }
}
