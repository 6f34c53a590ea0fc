/*
 * Serializable record of the enclosure's SMBIOS asset tag and serial number, with static Discover
 * methods that hand off to the IWmiSystemEnclosureInfo in Instance. That provider is created
 * lazily as WmiSystemEnclosureInfoWindows under a lock and may be replaced through the setter.
 */
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Windows;
using System.Xml.Serialization;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery
{
    [XmlRoot("SystemEnclosureInfo")]
    public class WmiSystemEnclosureInfo
    {
        [XmlIgnore]
        static readonly object InstanceLock = new();

        [XmlIgnore]
        static IWmiSystemEnclosureInfo? _instance = default;

        [XmlIgnore]
        public static IWmiSystemEnclosureInfo Instance
        {
            get
            {
                lock (InstanceLock)
                {
                    // Done inside the lock so concurrent first reads share one provider.
                    if (_instance == null)
                    {
                        _instance = new WmiSystemEnclosureInfoWindows();
                    }
                    return _instance;
                }
            }
            set
            {
                lock (InstanceLock)
                {
                    _instance = value;
                }
            }
        }

        [XmlAttribute]
        public string SMBIOSAssetTag { get; set; }

        [XmlAttribute]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Both properties start empty so they are never null after construction.
        /// </summary>
        public WmiSystemEnclosureInfo()
        {
            SMBIOSAssetTag = string.Empty;
            SerialNumber = string.Empty;
        }

        public static WmiSystemEnclosureInfo? Discover()
        {
            return Instance.Discover();
        }

        public static WmiSystemEnclosureInfo? Discover(string computerName)
        {
            // A null result passes straight through from the provider.
            return Instance.Discover(computerName);
        }
     }
}
