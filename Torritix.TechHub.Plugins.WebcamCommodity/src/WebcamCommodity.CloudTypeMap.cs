using System;
using System.Collections.Generic;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using CloudDeviceType = Torritix.TechHub.Peripheral.Common.CloudDeviceType;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Webcam-commodity plugin.
    /// </summary>
    public partial class WebcamCommodity : BaseCommoditySupportPlugin
    {
        //Map the specific models to a device type
        private static readonly Dictionary<string, CloudDeviceType> ModelToCloudTypeMap = new (StringComparer.OrdinalIgnoreCase)
        {
            // Web cameras
            { "WB7022", CloudDeviceType.Webcams },
            { "WB5023", CloudDeviceType.Webcams },
            { "WB3023", CloudDeviceType.Webcams },

            // Monitors
            { "P2424HEB", CloudDeviceType.Monitors },
            { "P2724DEB", CloudDeviceType.Monitors },
            { "P3424WEB", CloudDeviceType.Monitors },
            { "P2426HEB", CloudDeviceType.Monitors },
            { "P2726DEB", CloudDeviceType.Monitors },
            { "P3426WEB", CloudDeviceType.Monitors },
            { "P2426HEV", CloudDeviceType.Monitors },
            { "P2726DEV", CloudDeviceType.Monitors },
            { "P3426WEV", CloudDeviceType.Monitors },
            { "U3223QZ", CloudDeviceType.Monitors },
            { "U3224KB", CloudDeviceType.Monitors }
        };
    }
}
