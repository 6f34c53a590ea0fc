/*
 * Carries operating system details as an XML element named OperatingSystem, with every value
 * written as an attribute, and offers static Discover methods that delegate to the provider in
 * Instance. The provider defaults lazily to WmiOpSysInfoWindows; reads and writes of it go through
 * one lock, and an assigned provider stays in use until replaced.
 */
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Windows;
using System;
using System.Xml.Serialization;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery
{
    [XmlRoot("OperatingSystem")]
    public class WmiOpSysInfo
    {
        [XmlIgnore]
        static readonly object InstanceLock = new();

        [XmlIgnore]
        static IWmiOpSysInfo? _instance = default;

        [XmlIgnore]
        public static IWmiOpSysInfo Instance
        {
            get
            {
                lock (InstanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new WmiOpSysInfoWindows();
                    }
                    return _instance;
                }
            }
            // Assigning null resets the provider, so the next read recreates the Windows default.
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
        public string Version { get; set; }

        [XmlAttribute]
        public string Architecture { get; set; }

        [XmlAttribute]
        public string SerialNumber { get; set; }

        [XmlAttribute]
        public string Organization { get; set; }

        [XmlAttribute]
        public string RegisteredUser { get; set; }

        [XmlAttribute]
        public DateTime InstallDate { get; set; }

        [XmlAttribute]
        public DateTime LastBootTime { get; set; }

        public WmiOpSysInfo()
        {
            Name = string.Empty;
            Version = string.Empty;
            Architecture = string.Empty;
            SerialNumber = string.Empty;
            Organization = string.Empty;
            RegisteredUser = string.Empty;
            // new DateTime() is DateTime.MinValue, so an unset install or boot time serializes as
            // that minimum value rather than being left out.
            InstallDate = new DateTime();
            LastBootTime = new DateTime();
        }

        public static WmiOpSysInfo? Discover()
        {
            return Instance.Discover();
        }

        /// <summary>
        /// The result comes from whatever provider Instance holds at the moment of the call.
        /// </summary>
        public static WmiOpSysInfo? Discover(string computerName)
        {
            return Instance.Discover(computerName);
        }
    }
}
