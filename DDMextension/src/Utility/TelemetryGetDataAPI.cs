/*
 * Collects per-monitor and host details for telemetry from a monitor list read once from the
 * controller singleton when the object is built. The methods fall into three groups. GetAll*
 * methods return lists with one entry per monitor, in array order. Index lookups return "None"
 * when the index is not below the list length, or when a guarded read throws. Current-monitor
 * lookups follow the controller's CurrentMonitorIdx and return null when there is no list. The
 * scalar IC and supplier ID are derived from the current monitor's firmware string, and screen
 * time comes from registry values named by date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.Utility;


#nullable disable
namespace DDMextension.Utility
{
    public class TelemetryGetDataAPI
    {

        /// <summary>
        /// Monitor list captured in the constructor; every method reads this reference rather than
        /// asking the controller again.
        /// </summary>
        MonitorInfo[] mo;


        public TelemetryGetDataAPI()
        {
            // Read only once here, so the list stays whatever MonitorInfos held when this object
            // was built.
            mo = ClassMonitorControllerBase.GetInstance().MonitorInfos;
        }

        /// <summary>
        /// Tests only for null. An empty array passes, so the list methods then return empty lists.
        /// </summary>
        public bool checkMonitor()
        {
            if (mo == null)
                return false;

            return true;
        }

        /// <summary>
        /// Each monitor with a non-negative SDK index is reported as "SDK" and the rest as "Video".
        /// A monitor whose read throws still gets a "None" entry, so positions stay aligned with
        /// the monitor array.
        /// </summary>
        public List<string> GetAllCommunicationPath()
        {
            List<string> strings = new List<string>();
            if (checkMonitor())
            {
                for (int i = 0; i < mo.Length; i++)
                {
                    try
                    {
                        string value = "";
                        if (mo[i].sdk_Monitor_index > -1)
                            value = "SDK";
                        else
                            value = "Video";
                        strings.Add(value);
                    }
                    catch (Exception e)
                    {
                        strings.Add("None");
                    }
                }
            }
            return strings;
        }

        /// <summary>
        /// Unlike the other list methods this has no try, so a null name is added as is.
        /// </summary>
        public List<string> GetDisplayAllModelName()
        {
            List<string> strings = new List<string>();
            if (checkMonitor())
            {
                for (int i = 0; i < mo.Length; i++)
                {
                    strings.Add(mo[i].name);
                }
            }
            return strings;
        }

        public List<string> GetAllDisplayServiceTag()
        {

            List<string> strings = new List<string>();
            if (checkMonitor())
            {
                for (int i = 0; i < mo.Length; i++)
                {
                    try
                    {
                        // Keeps the second dot-separated segment: "A.B.C" yields "B". A DeviceID
                        // with no dot throws, and the catch records "None".
                        string value = mo[i].DeviceID.Split(".")[1];
                        strings.Add(value);
                    }
                    catch (Exception e)
                    {
                        strings.Add("None");
                    }
                }
            }
            return strings;
        }

        public List<string> GetAllFirmwareVersion()
        {
            List<string> strings = new List<string>();
            if (checkMonitor())
            {
                for (int i = 0; i < mo.Length; i++)
                {
                    try
                    {
                        // A new CLI is created for each monitor, and the loop index is passed as
                        // the monitor number.
                        string value = new CLI().ReadFirmwareVersion(i);
                        strings.Add(value);
                    }
                    catch (Exception e)
                    {
                        strings.Add("None");
                    }
                }
            }
            return strings;
        }

        public List<string> GetAllScreenSize()
        {
            List<string> strings = new List<string>();
            if (checkMonitor())
            {
                for (int i = 0; i < mo.Length; i++)
                {
                    try
                    {
                        // Keeps only the digits of the model name and takes the first two, so a
                        // name like "AB2721C" gives "2721" and then "27". Fewer than two digits
                        // makes Substring throw, and the entry becomes "None".
                        string value = new string(GetDisplayModelName(i).Where(char.IsDigit).ToArray());
                        string output = value.Substring(0, 2);
                        strings.Add(output);
                    }
                    catch (Exception e)
                    {
                        strings.Add("None");
                    }
                }
            }
            return strings;
        }

        public string GetCommunicationPath(int idx)
        {
            // Only an upper bound is checked; an index at or past the length falls through to
            // "None".
            if (checkMonitor() && mo.Length > idx)
            {
                try
                {
                    if (mo[idx].sdk_Monitor_index > -1)
                        return "SDK";
                    else
                        return "Video";
                }
                catch (Exception e)
                {
                    return "None";
                }
            }
            return "None";
        }

        /// <summary>
        /// No try here; the name is returned as stored, which can be null.
        /// </summary>
        public string GetDisplayModelName(int idx)
        {
            if (checkMonitor() && mo.Length > idx)
            {
                return mo[idx].name;
            }
            return "None";
        }

        public string GetDisplayServiceTag(int idx)
        {

            if (checkMonitor() && mo.Length > idx)
            {
                try
                {
                    // Same second-segment rule as GetAllDisplayServiceTag; a DeviceID with no dot
                    // ends in the catch.
                    return mo[idx].DeviceID.Split(".")[1];
                }
                catch (Exception e)
                {
                    return "None";
                }
            }
            return "None";
        }

        public string GetFirmwareVersion(int idx)
        {
            if (checkMonitor() && mo.Length > idx)
            {
                try
                {
                    return new CLI().ReadFirmwareVersion(idx);
                }
                catch (Exception e)
                {
                    return "None";
                }
            }
            return "None";

        }

        public string GetScreenSize(int idx)
        {
            if (checkMonitor() && mo.Length > idx)
            {
                try
                {
                    // Same two-digit rule as GetAllScreenSize, applied to one monitor through
                    // GetDisplayModelName(idx).
                    string value = new string(GetDisplayModelName(idx).Where(char.IsDigit).ToArray());
                    string output = value.Substring(0, 2);
                    // Return string.
                    return output;
                }
                catch (Exception e)
                {
                    return "None";
                }
            }
            return "None";

        }


        /// <summary>
        /// Uses the controller's current index on each call. Outside the array's bounds it throws,
        /// since there is no try.
        /// </summary>
        public string GetCommunicationPath()
        {
            if (checkMonitor())
            {
                if (mo[ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx].sdk_Monitor_index > -1)
                    return "SDK";
                else
                    return "Video";
            }
            return null;

        }

        /// <summary>
        /// Reports the number of monitors in the list, or 0 when the list is null.
        /// </summary>
        public int GetVideoPortInUsed()
        {
            int nVideoPort = 0;
            if (checkMonitor())
            {
                nVideoPort = mo.Length;
            }
            return nVideoPort;
        }

        /// <summary>
        /// Reads the current InputSelect VCP value of each monitor and maps its low byte to a
        /// default input name.
        /// </summary>
        public List<string> GetConnectedType()
        {
            int vcpType = -1;
            List<string> outputs = new List<string>();
            if (checkMonitor())
            {
                for (int i = 0; i < mo.Length; i++)
                {
                    try
                    {
                        // The input code sits in the low byte: a value of 0x0F11 gives 0x11, that
                        // is index 17 into InputSelectNameDefault.
                        int temp = mo[i].vcpValues.GetVCPValue(VcpTypes.InputSelect).Now;
                        int tempMaxValue = temp >> 8;
                        vcpType = temp & 0xff;
                        outputs.Add(InputSelectStructure.InputSelectNameDefault[vcpType]);
                    }
                    catch (Exception e)
                    {
                        // When the VCP read or the name lookup throws, the monitor's
                        // limited-software state decides the placeholder: DDC/CI failure, iMST, or
                        // "None".
                        switch (mo[i].bLimitedSW)
                        {
                            case LimitedSWType.DDCCIFail:
                                outputs.Add("DDCCI_OFF");
                                break;
                            case LimitedSWType.iMST:
                                outputs.Add("iMST");
                                break;
                            default:
                                outputs.Add("None");
                                break;
                        }

                    }
                }
            }
            return outputs;
        }

        public string GetDisplayModelName()
        {
            if (checkMonitor())
            {
                return mo[ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx].name;
            }
            return null;
        }

        /// <summary>
        /// Uses the same second dot-segment as the indexed version, but returns null instead of
        /// throwing when there is no dot.
        /// </summary>
        public string GetDisplayServiceTag()
        {
            if (checkMonitor())
            {
                string deviceID = mo[ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx].DeviceID;
                string[] splitDeviceID = deviceID.Split('.');
                if (splitDeviceID.Length > 1)
                    return splitDeviceID[1];
            }
            return null;

        }

        /// <summary>
        /// Returns whatever CLI reports for the current monitor index; later callers depend on this
        /// string.
        /// </summary>
        public string GetFirmwareVersion()
        {
            if (checkMonitor())
            {
                return new CLI().ReadFirmwareVersion(ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx);
            }
            return null;
        }

        public string GetScreenSize()
        {
            if (checkMonitor())
            {
                // Same first-two-digits rule, but with no try, so a short digit run throws to the
                // caller.
                string value = new string(GetDisplayModelName().Where(char.IsDigit).ToArray());
                string output = value.Substring(0, 2);
                // Return string.
                return output;
            }
            return null;
        }


        /// <summary>
        /// Passes the current monitor's firmware string to CLI to derive the scalar IC; an empty
        /// firmware string yields null.
        /// </summary>
        public string GetDCtrl()
        {
            if (checkMonitor())
            {
                string fw = GetFirmwareVersion();
                if (fw.Length > 0)
                {
                    return new CLI().GetScalarIC(fw);
                }
            }

            return null;
        }

        /// <summary>
        /// Same flow as GetDCtrl, but asks CLI for the supplier ID.
        /// </summary>
        public string GetSupplierID()
        {
            if (checkMonitor())
            {
                string fw = GetFirmwareVersion();
                if (fw.Length > 0)
                {
                    return new CLI().GetSupplierID(fw);
                }
            }

            return null;
        }

        /// <summary>
        /// Queries WMI's Win32_VideoController class and returns a single name.
        /// </summary>
        public string GetGraphicCardName()
        {
            string graphicsCard = null;
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_VideoController"))
                {
                    // Each pass overwrites the result, so with several adapters the last one
                    // enumerated wins, and with none the result stays null. The local mo hides the
                    // monitor field inside the loop.
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        graphicsCard = mo["Name"] as string;
                    }
                }
            }
            catch(Exception e)
            {
                // A WMI failure is logged and null is returned.
                Logger.LogLine(LogLevel.Official, "[GetGraphicCardName]" + e.ToString());
            }
            return graphicsCard;
        }

        public string GetMonitorName()
        {
            string result = null;

            if (checkMonitor())
            {
                MonitorInfo curMon = mo[ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx];
                if (curMon != null)
                {
                    result = curMon.name;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the part of DeviceID before the first underscore. A DeviceID with no underscore
        /// comes back whole, and a null DeviceID gives null.
        /// </summary>
        public string GetServiceTag()
        {
            if (checkMonitor())
            {
                string deviceID = mo[ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx].DeviceID;
                string[] splitDeviceID = deviceID?.Split("_");
                if (splitDeviceID != null && splitDeviceID?.Length > 0)
                {
                    return splitDeviceID[0];
                }
            }

            return null;
        }

        public string GetDisplayResolution()
        {
            string result = null;

            if (checkMonitor())
            {
                MonitorInfo curMon = mo[ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx];
                if (curMon != null)
                {
                    // Builds the resolution from the current monitor's DEVMODE pixel size: 2560
                    // and 1440 become "2560x1440".
                    DEVMODE devmode = curMon.devmode;
                    int width = devmode.dmPelsWidth;
                    int height = devmode.dmPelsHeight;
                    result = $"{width}x{height}";
                }
            }

            return result;
        }

        /// <summary>
        /// return screen time hours of current monitor.
        /// </summary>
        public string GetScreenTimeHours()
        {
            float result = 0;

            try
            {
                // Gets the most recent past day that has a stored value; today and later dates are
                // excluded by the helper.
                var dateStr = GetLatestScreenTimeDate();
                if (dateStr != null)
                {
                    // The registry value under DDMSettings named by that date holds minutes of
                    // screen time.
                    var minutesObj = RegistryHandler.ReadRegistry("DDMSettings\\", dateStr);
                    if (minutesObj != null)
                    {
                        // The cast throws if the stored value is not a boxed int, and the catch
                        // below then returns an empty string. For example, 90 minutes gives 1.5
                        // hours.
                        int minutes = (int)minutesObj;
                        result = (float)minutes / 60;
                        TelemetryLogger.LogLine(
                            $" GetScreenTimeHours(): get key = '{dateStr}', value = {result}(hours)");
                        return result.ToString();
                    }
                    else
                    {
                        TelemetryLogger.LogLine(" GetScreenTimeHours(): Can't find corresponding key name =" +
                                                dateStr + ",");
                    }
                }

                // An empty string, not null, signals that no usable date or value was found.
                return string.Empty;
            }
            catch (Exception e)
            {
                TelemetryLogger.LogLine($" GetScreenTimeHours(): {e}");
                return string.Empty;
            }
        }

        /// <summary>
        /// get latest date form Registry.
        /// </summary>
        private string GetLatestScreenTimeDate()
        {
            // Scans every value name under DDMSettings and keeps those that parse as en-US dates.
            try
            {
                List<DateTime> dateTimes = new List<DateTime>();

                var names =
                    RegistryHandler.GetAllValueNames("DDMSettings\\");
                // With no value names at all there is nothing to compare.
                if (names == null || names.Length == 0) return null;
                foreach (var item in names)
                {
                    // Names whose value reads back null are skipped, as are names that fail to
                    // parse as a date below.
                    var value = RegistryHandler.ReadRegistry("DDMSettings\\", item);
                    if (value != null)
                    {
                        try
                        {
                            // Parsing with en-US fixes month/day order regardless of the machine
                            // culture. Names that are not dates throw and are ignored by the empty
                            // catch.
                            dateTimes.Add(
                                Convert.ToDateTime(item, CultureInfo.GetCultureInfo("en-US")));
                        }
                        catch
                        {
                        }
                    }
                }

                if (dateTimes.Count > 0)
                {
                    // The loop walks a copy because removing from the list being enumerated would
                    // throw.
                    var tempSet = dateTimes.ToList();
                    foreach (var date in tempSet)
                    {
                        // Drops today and any future date, so only completed days remain.
                        if (date >= DateTime.Today) dateTimes.Remove(date);
                    }

                    // Formats the latest remaining date with en-US short format, so the result
                    // matches the value name that was parsed.
                    if (dateTimes.Count > 0)
                        return dateTimes.Max().ToString("d", CultureInfo.GetCultureInfo("en-US"));
                }

                return null;
            }
            catch (Exception e)
            {
                TelemetryLogger.LogLine($" GetLatestScreenTimeDate(): {e}");
                return null;
            }
        }
    }
}
