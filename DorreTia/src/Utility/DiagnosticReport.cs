/*
 * Builds a plain-text diagnostic report for an array of monitors and appends it to a file.
 * saveDiagnosticreport drives the flow: a header, then one block per monitor (screen areas, EDID,
 * capabilities, firmware string, opcodes, timing, VCP dump), then a Windows device enumeration,
 * then copies of SDK and DDM log files. The firmware string is built from the VCP values C9, C8
 * and FD through getFW, getFW2, checkSpecialCase, GetScalar, GetSIcode, GetFWStage and GetC9High.
 * Device lists, EDID strings, monitor rectangles and the form used for DPI all come from the
 * shared ClassMonitorControllerBase instance, and they are matched to monitors by position.
 */
using DorreTia.Data;
using DorreTia.Monitor;
using DorreTia.Utility.Securiry;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;

namespace DorreTia.Utility
{
  
    public class DiagnosticReport
    {   
        /// <summary>
        /// Formats the current local time as hour:minute:second without zero padding, so 9:05:07
        /// becomes "9:5:7". Each field comes from a separate DateTime.Now read. It prefixes most
        /// report lines.
        /// </summary>
        private string getTime()
        {
            return String.Format("{0}:{1}:{2}",
                DateTime.Now.Hour,
                DateTime.Now.Minute,
                DateTime.Now.Second);
        }
        /// <summary>
        /// Returns a scaling percentage for a display adapter. The base value comes from the
        /// horizontal DPI of the controller's form. For a non-primary device whose current mode
        /// width differs from its Screen bounds width, the value is recomputed from that width
        /// ratio. With no form, zoom stays 0 and the result is 0.
        /// </summary>
        private double getScaleFactor(string DeviceName, int width)
        {
            double a = 0;
            double zoom = 0;
            Form f = ClassMonitorControllerBase.GetInstance().form;
            if (f != null)
            {
                Graphics g = f.CreateGraphics();
                float dpi = g.DpiX;
                // DPI is relative to 96. For example, 144 DPI gives a = 150 and zoom = 1.5.
                a = (dpi / (96.0)) * 100;
                zoom = (double)a / 100;
            }
            // The primary screen's name is tested as a substring of DeviceName, so only names that
            // do not contain it reach the per-screen width check.
            if (!DeviceName.Contains(Screen.PrimaryScreen.DeviceName)) // not primary
            {
                foreach (var screen in Screen.AllScreens)
                {
                    if (DeviceName == screen.DeviceName)
                    {
                        int screenWidth = screen.Bounds.Size.Width;
                        if (width != screenWidth)
                        {
                            // Worked case: zoom 1.5, Bounds width 2560 and mode width 3840 give
                            // 3840 / (2560 / 1.5) = 2.25, so a becomes 225. Only the first
                            // matching screen with a differing width is used.
                            zoom = width / (double)(screenWidth / zoom);
                            a = Math.Round(zoom * 100);
                            break;
                        }
                    }
                }
            }
            return a;
        }
        /// <summary>
        /// Reads the input as hex and returns its decimal value, padded to at least two digits. For
        /// example, "12" becomes "18", "0A" becomes "10" and "05" becomes "05".
        /// </summary>
        public string HEX2BCD(string sBinCode)
        {
            try
            {
                int result = int.Parse(sBinCode, NumberStyles.HexNumber);
                return result.ToString().PadLeft(2, '0');
            }
            catch
            {
                Logger.LogLine(LogLevel.Debug, "[HEX2BCD] Fail convert :" + sBinCode );    
                // On a parse failure the input comes back unchanged, so callers keep the original
                // hex digits.
                return sBinCode;
            }

        }
        /// <summary>
        /// Reads the current values of three VCP codes from the monitor and builds the firmware
        /// string with logging turned off. A null monitor yields an empty string.
        /// </summary>
        public string getFW(MonitorInfo info)
        {
            if(info == null)
            {
                return "";
            }
            string modelName = info.name;
            int C9 = 0; int C8 = 0; int FD = 0;
            
            C9 = info.GetVCPValue(VcpTypes.Version).Now;
            FD = info.GetVCPValue(VcpTypes.FirmwareVersion).Now;
            C8 = info.GetVCPValue(VcpTypes.DisplayControllerID).Now;
            
            return getFW2(modelName, C9, C8, FD, false);
        }
        /// <summary>
        /// Builds the firmware string as stage, scalar, SI code, C9 high digit and C9 low byte, in
        /// that order. Any exception on the way, such as a parse failure in GetFWStage, makes it
        /// return an empty string.
        /// </summary>
        public string getFW2(string name = "", int C9 = -1, int C8 = -1, int FD = -1, bool log = true)
        {
            try
            {
                if (log)
                    Logger.LogLine(LogLevel.Official, String.Format("[getFW2] modelName:{0}, C9:{1}, C8:{2}, FD:{3}", name, C9, C8, FD));

                // A non-empty special-case result replaces the general decoding entirely.
                string fwResult = checkSpecialCase(name, C9, C8, FD);
                if (fwResult.Length > 0)
                {
                    return fwResult;
                }


                string model = name;
                string SIType = GetSIcode(FD);
                string scalarVersion = GetScalar(C8);
                int intC9 = C9;
                // On a little-endian machine the bytes of C9 appear low byte first as two-digit
                // hex strings. For example, 0x0102 gives ["02","01","00","00"], so test[0] is the
                // low byte and test[1] the next one.
                string[] test = BitConverter.ToString(BitConverter.GetBytes(intC9))
                                .Split("-");
                // Models in Case2_HEXHEX have both bytes turned into decimal, and models in
                // Case4_BCDHEX only the low byte. All other models keep the raw hex digits.
                if (FWVersionTable.Case2_HEXHEX.Contains(model))
                {
                    test[0] = HEX2BCD(test[0]);
                    test[1] = HEX2BCD(test[1]);
                    if (log) Logger.LogLine(LogLevel.Official, $"{model} C9 is Case2_HEXHEX");
                }
                else if (FWVersionTable.Case4_BCDHEX.Contains(model))
                {
                    test[0] = HEX2BCD(test[0]);
                    if (log) Logger.LogLine(LogLevel.Official, $"{model} C9 is Case4_BCDHEX");
                }
                else
                {
                    if (log) Logger.LogLine(LogLevel.Official, $"{model} C9 is Case1_BCDBCD");
                }

                // If the second character of test[1] is a hex letter, the whole byte is turned
                // into decimal. For example, "5A" becomes "90".
                if (test[1].Length > 1)
                {
                    if (test[1][1] >= 'A' && test[1][1] <= 'F')
                    {
                        int r = int.Parse(test[1], NumberStyles.HexNumber);
                        test[1] = r.ToString();
                    }
                }

                // The stage comes from the first character of test[1], the high digit from its
                // second character, and the low part is test[0] as it stands.
                var FWStage = GetFWStage(test[1], model);
                var C9High = GetC9High(test[1], name);
                var C9Low = test[0];
                // Example for the general case: C9 0x0101, C8 low byte 0x0D and SI code "AB" give
                // "M" + "1" + "AB" + "1" + "01", which is "M1AB101".
                string result = FWStage + scalarVersion + SIType + C9High + C9Low;
                return result;
            }
            catch
            {
                return "";
            }
        }
       
       
        /// <summary>
        /// Parses the first character of HH as a decimal digit, so a letter there throws. Digits 0
        /// and 4 map to "M", and 2 maps to "M" only for model years below 25. Digits 5, 6 and 9 map
        /// to letters. Any other digit, and 2 for later years, is returned unchanged.
        /// </summary>
        public string GetFWStage(string HH, string modelName)
        {
            string resultFW = HH[0].ToString();
            int stageVal = int.Parse(resultFW);
            int modelYear = MonitorCategoryTable.GetModelYear(modelName);

            switch (stageVal)
            {
                case 0:
                case 4:
                    resultFW = "M";
                    break;
                case 2:
                    if (modelYear < 25)
                        resultFW = "M";
                    break;
                case 12:
                    resultFW = "TM";
                    break;
                case 11:
                    resultFW = "T3";
                    break;
                case 9:
                    resultFW = "T1";
                    break;
                case 5:
                    resultFW = "T";
                    break;
                case 6:
                    resultFW = "S";
                    break;
            }
            return resultFW;
        }
        public string GetScalar(int C8)
        {
            // Only the low byte of C8 matters. 0x0D, 0x05, 0x09 and 0x12 map to "1" to "4", and
            // any other value gives an empty string.
            int C8_low = C8 & 0xFF;
            string result = "";
            switch (C8_low)
            {
                case 0x0D:
                    result = "1";
                    break;
                case 0x05:
                    result = "2";
                    break;
                case 0x09:
                    result = "3";
                    break;
                case 0x12:
                    result = "4";
                    break;
            }
            return result;
        }
        /// <summary>
        /// Turns the four bytes of FD, in memory order, into ASCII characters. It keeps only those
        /// with code 48 or higher, dropping NULs and lower symbols, and upper-cases the result. For
        /// example, 0x00006261 gives "ab", which becomes "AB".
        /// </summary>
        public string GetSIcode(int FD)
        {
            string result = "";
            string resultStr = Encoding.ASCII.GetString(BitConverter.GetBytes(FD));
            foreach (char ch in resultStr)
            {
                if (Convert.ToInt32(ch) >= 48)
                {
                    result += ch;
                }
            }
            result = result.ToUpper();
            return result;
        }
        public string GetC9High(string HH, string name)
        {
            // Uses the second character of HH. For model years below 24, a "9" is reported as "1".
            string resultC9High = HH[1].ToString();
            if (MonitorCategoryTable.GetModelYear(name) < 24)
            {
                switch (resultC9High)
                {
                    case "9":
                        resultC9High = "1";
                        break;
                }
            }
            return resultC9High;
        }
        /// <summary>
        /// Handles model "P2423" when its scalar code is "3" by rebuilding the two C9 bytes before
        /// formatting. Every other input returns an empty string, which lets getFW2 continue with
        /// the general decoding.
        /// </summary>
        public string checkSpecialCase(string name = "", int C9 = -1, int C8 = -1, int FD = -1)
        {
            string result = "";
            if (name == "P2423")
            {
                int C8_rev = C8;

                string scalar = GetScalar(C8_rev);

                if (scalar == "3")
                {
                    C8_rev = C9;
                    string[] test = BitConverter.ToString(BitConverter.GetBytes(C8_rev))
                                .Split("-");
                    // L is the second byte of C9 and H the low byte, both read as hex.
                    int L = int.Parse(test[1], NumberStyles.HexNumber);
                    int H = int.Parse(test[0], NumberStyles.HexNumber);
                    L |= 0x100;
                    // Trace for C9 0x0102: L = 1 | 0x100 = 257 and H = 2. LH = 25702 = 0x6466, so
                    // the split yields test[1] = "64" and test[0] = "66".
                    int LH = L * 100 + H;
                    test = BitConverter.ToString(BitConverter.GetBytes(LH)).Split("-");
                    // The hex byte strings are parsed as decimal and written back as hex.
                    // Continuing the trace, "64" becomes "40" and "66" becomes "42", so the stage
                    // digit is '4' (giving "M") and the result is "M3" + SI + "0" + "42".
                    string HH = int.Parse(test[1]).ToString("X2");
                    string LL = int.Parse(test[0]).ToString("X2");
                    string SIType = GetSIcode(FD);
                    string FWStage = GetFWStage(HH, name);
                    var C9High = GetC9High(HH, name);
                    var C9Low = LL;
                    result = FWStage + scalar + SIType + C9High + C9Low;
                }
            }
            return result;
        }
        /// <summary>
        /// Reads the pixel clock and the vertical refresh through the same val and maxVal
        /// variables. The second GetVCP call overwrites what the first one wrote.
        /// </summary>
        private string Timing(MonitorInfo info)
        {
            
            int val = 0;
            int maxVal = 0;
            CLI.GetVCP(info, VcpTypes.PixelClock,         ref val, ref maxVal);
            // maxVal supplies the upper 16 bits. For example, maxVal 2 and val 16960 give 148032 /
            // 1000 = 148.032, and a refresh val of 6000 gives 60.
            double PixelClock = ((maxVal << 16) + val)/1000d;
            CLI.GetVCP(info, VcpTypes.V_refreshRate, ref val, ref maxVal);
            double RefreshRate = val/100d;
           
            return PixelClock.ToString()+" kHz (+), " +RefreshRate.ToString() +" Hz (+)";
        }
        /// <summary>
        /// Joins the capability VCP code keys, each followed by a comma, so the result ends in a
        /// comma (for example "10,12,").
        /// </summary>
        private string getOPcode(MonitorInfo info)
        {
            string OPcode = "";
            foreach (var vcpCodeStr in info.CapsDataMap.Keys)
            {
                OPcode += vcpCodeStr + ",";
            }
            return OPcode;
        }
        /// <summary>
        /// Returns a timestamped text block listing the controller's device list, then every
        /// adapter and its attached monitors from EnumDisplayDevices, with resolution, scaling and
        /// EDID for each. If the controller has no device list, it returns an empty string.
        /// </summary>
        private string WindowsEnumDevice()
        {
            List<NativeStructures.DISPLAY_DEVICE> DeviceList = ClassMonitorControllerBase.GetInstance()?.DeviceList;
            if(DeviceList == null)
            {
                return "";
            }
            //Get DispIndex in windows
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DisplayConfiguration");
            string DispIndex = string.Empty;
            // The inner break stops at the first "Description" of a row, but the outer loop goes
            // on, so the value from the last WMI row is the one reported.
            foreach (ManagementObject row in searcher.Get())
            {
                foreach (PropertyData prop in row.Properties)
                {
                    if (prop.Name == "Description")
                    {
                        DispIndex = prop.Value.ToString();
                        break;
                    }
                }
            }
            string dmpline = getTime() + "...\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\n";
            dmpline += getTime() + "...Dump: Windows device enumeration\n";
            dmpline += getTime() + "...Display adapters:"+ DispIndex +"\n";
            for (int i = 0; i < DeviceList.Count; i++)
            {
                // Adapters are numbered from 1 in the order of the controller's DeviceList.
                dmpline += getTime() + "....." + (i + 1).ToString() + "." + DeviceList[i].DeviceString + " - " + DeviceList[i].DeviceID + "\n";
            }
            int numCards = DeviceList.Count;
            dmpline += getTime() + "...Visible monitors = " + numCards.ToString() + "\n";

            /* Show monitor details for each graphics adapter */
            NativeStructures.DISPLAY_DEVICE dd = new NativeStructures.DISPLAY_DEVICE();
            // The cb size field must be set before EnumDisplayDevices is called. Both structures
            // are reused across iterations.
            dd.cb = Marshal.SizeOf(dd);
            NativeStructures.DISPLAY_DEVICE ddMon = new NativeStructures.DISPLAY_DEVICE();
            ddMon.cb = Marshal.SizeOf(ddMon);
            int MonitorTotalCnt = 0;
            // Adapter indices are tried from 0 upward until EnumDisplayDevices returns false.
            for (uint id = 0; NativeMethods.EnumDisplayDevices(null, id, ref dd, 0); id++)
            {
                dmpline += getTime() + "..." + (id + 1).ToString() + ".DeviceName\t= " + dd.DeviceName + "\n";
                dmpline += getTime() + ".....DeviceFlags\t= " + dd.StateFlags.ToString() + "\n";
                dmpline += getTime() + ".....DeviceString\t= " + dd.DeviceString + "\n";
                dmpline += getTime() + ".....DeviceID\t= " + dd.DeviceID + "\n";
                dmpline += getTime() + ".....DeviceKey\t= " + dd.DeviceKey + "\n";
                DEVMODE dMode = new DEVMODE();
                // Reads the current display mode of the adapter. Its pixel width also feeds the
                // scaling calculation.
                NativeMethods.EnumDisplaySettings(dd.DeviceName, NativeConstants.ENUM_CURRENT_SETTINGS, ref dMode);
                dmpline += getTime() + ".....Resolution\t= " + dMode.dmPelsWidth.ToString() + "x" + dMode.dmPelsHeight.ToString() + "\n";
                dmpline += getTime() + " ......Monitor scaling factor = " + getScaleFactor(dd.DeviceName, dMode.dmPelsWidth).ToString() + "%\n";
                // Passing the adapter name instead of null enumerates the monitors attached to
                // that adapter.
                for (uint mon_id = 0; NativeMethods.EnumDisplayDevices(dd.DeviceName, mon_id, ref ddMon, 0); mon_id++)
                {
                    dmpline += getTime() + ".......MonitorName\t= " + ddMon.DeviceName + "\n";
                    dmpline += getTime() + ".......MonitorString\t= " + ddMon.DeviceString + "\n";
                    dmpline += getTime() + ".......MonitorID\t= " + ddMon.DeviceID + "\n";
                    dmpline += getTime() + ".......MonitorKey\t= " + ddMon.DeviceKey + "\n";
                    // MonitorTotalCnt runs across all adapters, so the Nth monitor found overall
                    // is paired with the Nth entry of MonitorsEdidList.
                    dmpline += getTime() + ".......Raw EDID\t= " + ClassMonitorControllerBase.GetInstance()?.MonitorsEdidList[MonitorTotalCnt] + "\n";
                    MonitorTotalCnt++;
                    
                }
            }
            dmpline += getTime() + "...Total number of monitors enumerated = " + MonitorTotalCnt.ToString() + "\n";
            dmpline += getTime() + "...\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\";
            return dmpline;
        }
        /// <summary>
        /// Writes one line per capability code that is also a defined VcpTypes value, giving its
        /// maximum and its current value as hex. Codes not in the enum are skipped.
        /// </summary>
        private string DumpingVCPtable(MonitorInfo info)
        {
            string dmpline = "";
            string temp = "......Current Status............\n";
            dmpline += temp;
            try
            {
                dmpline += "......Device Name:" + info.deviceName + "............\n";
                foreach (var vcpCodeStr in info.CapsDataMap.Keys)
                {
                    int vcpCodeInt = int.Parse(vcpCodeStr, NumberStyles.HexNumber);
                    if (Enum.IsDefined(typeof(VcpTypes), (byte)vcpCodeInt))
                    {
                        VcpTypes vcpCode = (VcpTypes)Enum.Parse(typeof(VcpTypes), vcpCodeInt.ToString());
                        int monV = 0, monM = 0;
                        CLI.GetVCP(info, vcpCode, ref monV, ref monM);
                        
                        // Takes the low two bytes, high byte first, as four hex digits. For
                        // example, current 100 gives "0064" and maximum 255 gives "00FF", so the
                        // line ends in "00FF0064".
                        string hex4valueMonV = BitConverter.ToString(BitConverter.GetBytes(monV)).Split("-")[1] + BitConverter.ToString(BitConverter.GetBytes(monV)).Split("-")[0];
                        string hex4valueMonM = BitConverter.ToString(BitConverter.GetBytes(monM)).Split("-")[1] + BitConverter.ToString(BitConverter.GetBytes(monM)).Split("-")[0];

                        dmpline += getTime() + "......VCP:" + vcpCode + " = " + hex4valueMonM + hex4valueMonV + "\n";
                    }   
                }
            }
            catch (System.Exception e)
            {
                // An exception ends the dump at that code. The lines already built, plus the
                // closing line, are still returned.
                Logger.LogLine(LogLevel.Debug, "DumpingVCPtable Exception: " + e.Message);
            }
            dmpline += getTime() + "......VCP table dumped";
            return dmpline;
        }
        /// <summary>
        /// Copies each of seven per-day SDK log files that exist under the user profile path into
        /// the report, between banner lines. Each file gets its own try, so a failure on one file
        /// is logged and the remaining days are still copied.
        /// </summary>
        private void ReadSDKlog(StreamWriter sw)
        {
            string[] DayOfWeek = { "MON", "TUE", "WED", "TRU", "FRI", "SAT", "SUN" };
            for(int i = 0;i < 7; i++)
            {
                string sdklog = ProgramDataHandler.UserProfilePth + @"\TorritixMonitorSdk-" + DayOfWeek[i] + ".log";
                if (File.Exists(sdklog))
                {
                    try
                    {
                        // Opening with FileShare.ReadWrite lets the file be read while another
                        // writer still holds it open.
                        using (FileStream fs = new FileStream(sdklog, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            sw.WriteLine("///////////////////SDK log " + DayOfWeek[i] + "/////////////////////");
                            string buffer = sr.ReadLine();
                            while (buffer != null)
                            {
                                sw.WriteLine(buffer);
                                buffer = sr.ReadLine();
                            }
                            sr.Close();
                            sw.WriteLine("///////////////////SDK log " + DayOfWeek[i] + "/////////////////////");
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogLine(LogLevel.Debug, "ReadSDKlog Exception: " + e.Message);
                    }
                    finally
                    {
                        Logger.LogLine(LogLevel.Debug, "ReadSDKlog : Executing finally block.");
                    }
                }
            }
            
        }
        /// <summary>
        /// Copies the DDM log whose name includes the executing assembly's version into the report,
        /// between banner lines. A missing file adds nothing, and a read failure is only logged.
        /// </summary>
        private void ReadDDMlog(StreamWriter sw)
        {
            string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string ddmlog = ProgramDataHandler.UserProfilePth + @"\Win_DDM_v" + version + ".txt";
            if (File.Exists(ddmlog))
            {
                try
                {
                    using (FileStream fs = new FileStream(ddmlog, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        sw.WriteLine("///////////////////DDM log/////////////////////");
                        string buffer = sr.ReadLine();
                        while (buffer != null)
                        {
                            sw.WriteLine(buffer);
                            buffer = sr.ReadLine();
                        }
                        sr.Close();
                        sw.WriteLine("///////////////////DDM log/////////////////////");
                    }
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.Debug, "ReadDDMlog Exception: " + e.Message);
                }
                finally
                {
                    Logger.LogLine(LogLevel.Debug, "ReadDDMlog : Executing finally block.");
                }
            }
        }
        /// <summary>
        /// Writes to path and truncates an existing report first if it is over 50 lines. It returns
        /// false for empty or null input, a bad path, or a failed step before the write starts.
        /// Once writing starts it returns res, which is true only if every step completes.
        /// </summary>
        public Boolean saveDiagnosticreport(MonitorInfo[] infos, string path, string cmd)
        {
            bool res = false;
            // A path with invalid characters, or no monitors, ends the call before any file is
            // touched.
            if (infos == null || infos.Length == 0 || FileUtils.IsFilePathContainsInvalidChar(path))
            { 
                return false;
            }
            //Create or Overwritten txt file---Start
            if (!File.Exists(path))
            {
                FileStream fs = null;
                try
                {
                    // File.Create is used only to make an empty file. The stream is disposed at
                    // once, and writing happens through AppendText below.
                    fs = File.Create(path);
                }
                catch
                {
                    return false;
                }
                finally
                {
                    fs?.Dispose();
                }
            }
            else
            {
                int linecount = 0;
                try
                {
                    // Counting lines reads the existing report once, and a read failure returns
                    // false without writing.
                    linecount =  File.ReadLines(path).Count();
                }
                catch
                {
                    return false;
                }
                // A report of up to 50 lines is kept, and the new report is appended after it. A
                // longer file is truncated to empty first.
                if(linecount > 50)
                {
                    FileStream fs = null;
                    try
                    {
                        fs = File.Create(path);
                    }
                    catch
                    {
                        return false;
                    }
                    finally
                    {
                        fs?.Dispose();
                    }

                }
            }
            //Create or Overwritten txt file---End
            StreamWriter outputFile = null;
            try
            {

                // Opens the file for appending, creating it if needed. Every return path after
                // this point closes the writer.
                outputFile = File.AppendText(path);
            }
            catch
            {
                return false;
            }
            try
            {
                //Get time
                string curTime = "Diagnostic Report, generated " + DateTime.Now.Year.ToString() + "/" + DateTime.Now.Month.ToString() + "/" + DateTime.Now.Day.ToString();

                outputFile.WriteLine(curTime);
                outputFile.WriteLine("Version = " + Environment.OSVersion);
                outputFile.WriteLine("Command line = " + cmd);
                
                outputFile.WriteLine("////////////////////////////////////////");
                outputFile.WriteLine("Configuration settings:");
                outputFile.WriteLine("////////////////////////////////////////");

                outputFile.WriteLine(getTime() + "...Log opened");
                outputFile.WriteLine(getTime() + "...WinOS = " + Environment.OSVersion);
                outputFile.WriteLine(getTime() + "...Starting enumeration");
               
                   // The early returns here leave the lines already written in the file.
                   List<NativeStructures.DISPLAY_DEVICE>  DeviceList = ClassMonitorControllerBase.GetInstance()?.DeviceList;
                    if(DeviceList == null)
                    {
                        outputFile.Close();
                        return false; 
                    }
                    // infos[id] is paired with DeviceList[id] and MonitorsEdidList[id] by
                    // position, so the lists must be in the same order and at least as long as
                    // infos.
                    for(int id = 0; id < infos.Length; id ++)
                    {                   
                        MonitorInfo mi = infos[id];
                        if(mi == null)
                        {
                            outputFile.Close();
                            return false; 
                        }
                        // Only monitors whose MVID contains "DEL" get the full block. Any other
                        // monitor gets a two-line skip entry.
                        if (mi.MVID.Contains("DEL"))
                        {
                            outputFile.WriteLine(getTime() + "......Monitor model = Torritix " + mi.name);
                            outputFile.WriteLine(getTime() + "......Adapter name = " + DeviceList[id].DeviceName);
                            outputFile.WriteLine(getTime() + "......Monitor name = " + DeviceList[id].DeviceString);

                            // The handle is cast to int, and its bytes are split in memory order.
                            string[] test = BitConverter.ToString(BitConverter.GetBytes((int)mi.PhysicalMonitor))
                                            .Split("-");
                            string hex4value=null;
 
                            // Walks the byte strings from index Length-1 down to 1, so the hex
                            // string runs from the highest byte downward. hex4value starts as
                            // null, and null concatenates as empty.
                            for(int i=test.Length-1;i > 0;i--) hex4value += test[i];
                            outputFile.WriteLine(getTime() + "......Monitor handle = " + hex4value);
                            List<ClassMonitorControllerBase.MonitorInfoEx> rectArray = ClassMonitorControllerBase.GetInstance()?.MonitorHandle_info;
                            if (rectArray == null ) { outputFile.Close(); return false; }

                            ClassMonitorControllerBase.MonitorInfoEx monInfo_tmp=null;
                            foreach (var info in rectArray)
                            {
                                // szDevice is a fixed char buffer, so trailing NULs are trimmed
                                // before the substring test. The first matching entry is used.
                                if (mi.deviceName.Contains(new string(info.szDevice).Trim('\0')))
                                {
                                    monInfo_tmp  = info;
                                    break;
                                }
                            }
                            if(monInfo_tmp == null) { outputFile.Close();return false; }
                            ClassMonitorControllerBase.Rect monitor_rect = monInfo_tmp.rcMonitor;
                            ClassMonitorControllerBase.Rect work_rect = monInfo_tmp.rcWork;
                            // Each area is given as its corners and then its size. For example,
                            // left 1920, top 0, right 3840 and bottom 1080 give 1920x1080.
                            outputFile.WriteLine(String.Format("{0}......Monitor screen area = {1},{2} x {3},{4} {5}x{6}", getTime(),
                                        monitor_rect.left, monitor_rect.top, monitor_rect.right, monitor_rect.bottom,
                                        monitor_rect.right - monitor_rect.left,
                                        monitor_rect.bottom - monitor_rect.top));
                            outputFile.WriteLine(String.Format("{0}......Monitor work area = {1},{2} x {3},{4} {5}x{6}", getTime(),
                                        work_rect.left, work_rect.top, work_rect.right, work_rect.bottom,
                                        work_rect.right - work_rect.left,
                                        work_rect.bottom - work_rect.top));                          
                            outputFile.WriteLine(getTime() + "......Raw EDID = " + ClassMonitorControllerBase.GetInstance()?.MonitorsEdidList[id]);
                            outputFile.WriteLine(getTime() + "......Capabilities string = " + mi.CapabilityString);
                            outputFile.WriteLine(getTime() + "......Firmware string = " + getFW(mi));
                            outputFile.WriteLine(getTime() + "......Opcodes supported = " + getOPcode(mi));
                            outputFile.WriteLine(getTime() + "......Timing = " + Timing(mi));

                            outputFile.WriteLine(DumpingVCPtable(mi));

                            outputFile.WriteLine(getTime() + "...Ending enumeration");
                        }
                        else
                        {
                            string unsupported = getTime() + "...Skipping unsupported device " + DeviceList[id].DeviceID;
                            outputFile.WriteLine(unsupported);
                            unsupported = getTime() + "......Status = 00000000";
                            outputFile.WriteLine(unsupported);
                        }
                    }
                    // After all monitors come the Windows enumeration and the two log copies, in
                    // this order.
                    outputFile.WriteLine(WindowsEnumDevice());
                    ReadSDKlog(outputFile);
                    ReadDDMlog(outputFile);
                    // res becomes true only when every step above finished. An exception is only
                    // logged, leaving res false.
                    res = true;
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "saveDiagnosticreport Exception: " + e.Message);
            }
            finally
            {
                // The writer is closed in every case that reaches this try, including after an
                // exception.
                outputFile.Close();
            }
            return res;
        }
    }
}
