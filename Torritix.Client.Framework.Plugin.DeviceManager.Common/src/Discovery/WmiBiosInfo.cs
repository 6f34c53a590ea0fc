/*
 * Holds XML-serializable BIOS details (name, manufacturer, serial, version, SMBIOS version) and
 * exposes static Discover calls that forward to a swappable IWmiBiosInfo provider. The provider
 * sits in a lock-guarded static field and is created lazily as WmiBiosInfoWindows on first use, so
 * callers can set Instance to substitute another implementation before discovering.
 */
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Windows;
using System.Xml.Serialization;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery
{
    [XmlRoot("BiosInfo")]
    public class WmiBiosInfo
    {
        [XmlIgnore]
        static readonly object InstanceLock = new();

        [XmlIgnore]
        static IWmiBiosInfo? _instance = default;

        [XmlIgnore]
        public static IWmiBiosInfo Instance
        {
            get
            {
                lock (InstanceLock)
                {
                    // Checking and creating inside the lock means concurrent first reads create
                    // only one provider.
                    if (_instance == null)
                    {
                        _instance = new WmiBiosInfoWindows();
                    }
                    return _instance;
                }
            }
            // Setting null makes the next read create a fresh WmiBiosInfoWindows again.
            set
            {
                lock (InstanceLock)
                {
                    _instance = value;
                }
            }
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Manufacturer { get; set; }

        [XmlAttribute]
        public string SerialNumber { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string SMBiosVersion { get; set; }

        /// <summary>
        /// Every string property starts as empty rather than null.
        /// </summary>
        public WmiBiosInfo()
        {
            Name = string.Empty;
            Manufacturer = string.Empty;
            SerialNumber = string.Empty;
            Version = string.Empty;
            SMBiosVersion = string.Empty;
        }

        public static WmiBiosInfo? Discover()
        {
            return Instance.Discover();
        }

        public static WmiBiosInfo? Discover(string computerName)
        {
            return Instance.Discover(computerName);
        }
    }
}
