using System;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;
using System.Diagnostics.CodeAnalysis;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Windows;
using System.Xml.Serialization;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery
{
    /// <summary>
    /// class that hold base board serial number information
    /// </summary>
    [XmlRoot("BaseBoardInfo")]
    public class WmiBaseBoardInfo
    {
        #region Fields
        /// <summary>
        /// backing field
        /// </summary>
        [XmlIgnore]
        private static IWmiBaseBoardInfo _instance;

        /// <summary>
        /// Lock Object used for instance creation
        /// </summary>
        [XmlIgnore]
        private static readonly object InstanceLock = new object();

        #endregion

        #region Properties
        /// <summary>
        /// device instance
        /// </summary>
        [XmlIgnore]
        public static IWmiBaseBoardInfo Instance
        {
            // Created lazily on first use under the lock, with a Windows WMI implementation as the
            // default.
            get
            {
                lock (InstanceLock)
                {
                    if (_instance != null)
                    {
                        return _instance;
                    }

                    _instance = new WmiBaseBoardInfoWindows();

                    return _instance;
                }
            }
            // Lets callers swap the implementation. Setting it to null makes the next get create
            // the default again.
            set
            {
                lock (InstanceLock)
                {
                    _instance = value;
                }
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Manufacturer name for base board
        /// </summary>
        [XmlAttribute]
        public string Manufacturer { get; set; }

        /// <summary>
        /// Serial number for base board
        /// </summary>
        [XmlAttribute]
        public string SerialNumber { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "There is no problem with string here. Using string.empty")]
        public WmiBaseBoardInfo()
        {
            Manufacturer = string.Empty;
            SerialNumber = string.Empty;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Discover BaseBoard information for current machine
        /// </summary>
        /// <returns><see cref="WmiBaseBoardInfo"/></returns>
        /// <exception cref="ArgumentException">
        /// Input parameter is not valid
        /// </exception>
        /// <exception cref="PlatformNotSupportedException">
        /// Host Operating System is not supported
        /// </exception>
        public static WmiBaseBoardInfo Discover()
        {
            // Forwards to whichever implementation Instance holds when the call is made.
            return Instance.Discover();
        }

        /// <summary>
        /// Discover BaseBoard information for specified machine
        /// </summary>
        /// <param name="computerName">name of the machine</param>
        /// <returns><see cref="WmiBaseBoardInfo"/></returns>
        /// <exception cref="ArgumentException">
        /// Input parameter is not valid
        /// </exception>
        /// <exception cref="PlatformNotSupportedException">
        /// Host Operating System is not supported
        /// </exception>
        public static WmiBaseBoardInfo Discover(string computerName)
        {
            return Instance.Discover(computerName);
        }

        #endregion
    }
}
