using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;
using System.Windows.Media;
using DorreTia.Monitor;

namespace DorreTia.Utility
{
    /// <summary>
    /// The helpers that the UI (071) calls on the core.
    /// </summary>
    public static partial class MISCLibrary
    {
        public static DisplayConfigStructure.StatusCode ChangeMonitorResolution(string devName, int modeNum) =>
            ClassMonitorControllerBase.GetInstance().ChangeMonitorResolution(devName, modeNum);

        /// <summary>
        /// The model's series: the letters before the model number (for example "P" of "P2422H").
        /// </summary>
        public static string ClassifyModelSeries(MonitorInfo info) =>
            new string((info?.name ?? "").TakeWhile(char.IsLetter).ToArray());

        private static readonly char[] SpecialCharacters = { '<', '>', ':', '"', '/', '\\', '|', '?', '*', '&', '%', '#', ';' };

        /// <summary>
        /// Drops the characters that a name may not hold; true when any was dropped.
        /// </summary>
        public static bool FilterSpecialCharacter(ref string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            var filtered = new string(text.Where(c => !char.IsControl(c) && Array.IndexOf(SpecialCharacters, c) < 0).ToArray());
            bool changed = filtered != text;
            text = filtered;
            return changed;
        }

        /// <summary>
        /// The first element of the type below the given one in the visual tree, depth first.
        /// </summary>
        public static T FindChild<T>(object parent) where T : class => FindVisualChild<T>(parent);

        // The WPF types stay inside this body, so the class loads where WPF doesn't run.
        private static T FindVisualChild<T>(object parent) where T : class
        {
            if (parent is not DependencyObject element)
                return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T found)
                    return found;
                var below = FindVisualChild<T>(child);
                if (below != null)
                    return below;
            }
            return null;
        }

        /// <summary>
        /// Whether the monitor offers HDR and has it switched on.
        /// </summary>
        public static bool GetMonitorHDRStatus(MonitorInfo info) => info != null && info.IsMonitorSupportHDR && info.ColorInfos.bHDROn;

        /// <summary>
        /// Switches Windows' advanced colour (HDR) of the monitor's display path.
        /// </summary>
        public static bool SetHDRStatus(MonitorInfo info, bool isOn)
        {
            var path = new DisplayConfigStructure.DisplayConfigPathInfo();
            if (info == null || !getDisplayConfigPathInfo(info, ref path))
                return false;
            var state = new NativeStructures.DISPLAYCONFIG_SET_ADVANCED_COLOR_STATE();
            state.header.type = NativeStructures.DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_SET_ADVANCED_COLOR_STATE;
            state.header.size = (uint)Marshal.SizeOf(state);
            state.header.adapterId = path.targetInfo.adapterId;
            state.header.id = path.targetInfo.id;
            state.value = isOn ? 1u : 0u;
            bool ok = NativeMethods.DisplayConfigSetDeviceInfo(ref state) == DisplayConfigStructure.StatusCode.Success;
            if (ok)
                info.ColorInfos.bHDROn = isOn;
            return ok;
        }

        /// <summary>
        /// The scale as the settings export stores it (unsigned).
        /// </summary>
        public static bool SetDisplayConfigSourceDpiScale(MonitorInfo info, uint dpiPercent) => SetDisplayConfigSourceDpiScale(info, (int)dpiPercent);

        public static bool IsAnyMonitorConnected() => Infos.Length > 0;

        /// <summary>
        /// Whether this process runs as the local system account (Windows only).
        /// </summary>
        public static bool IsSelfRunningWithSystemContext()
        {
            if (!OperatingSystem.IsWindows())
                return false;
            using var identity = WindowsIdentity.GetCurrent();
            return identity.IsSystem;
        }

        /// <summary>
        /// Opens a folder or an address with the Windows explorer.
        /// </summary>
        public static void OpenPathbyExplorer(string path)
        {
            try
            {
                Process.Start(new ProcessStartInfo("explorer.exe", $"\"{path}\"") { UseShellExecute = false });
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Debug, "OpenPathbyExplorer Exception:" + e.Message);
            }
        }

        /// <summary>
        /// After monitors change: the primary monitor of the brightness sync is kept, or else the
        /// first monitor whose ambient-light sensor is on becomes it, and its ambient-light value
        /// is written to every other monitor whose sensor is on.
        /// </summary>
        public static void SyncFirstPrimaryMonitorForSync2AllALSMonitors()
        {
            var infos = Infos;
            var primary = infos.FirstOrDefault(i => i != null && IsPrimaryMonitorForSync(i))
                ?? infos.FirstOrDefault(i => i != null && IsALSOn(i));
            if (primary == null)
                return;
            SetPrimaryMonitorForSync(primary, true);
            int now = 0, max = 0;
            if (!CLI.GetVCP(primary, VcpTypes.AmbientLightSensor, ref now, ref max))
                return;
            foreach (var info in infos.Where(i => i != null && i != primary && IsALSOn(i)))
                CLI.SetVCP(info, VcpTypes.AmbientLightSensor, now);
        }
    }
}
