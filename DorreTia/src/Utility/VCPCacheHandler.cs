using DorreTia.Monitor;

namespace DorreTia.Utility
{
    /// <summary>
    /// Keeps the last VCP value read from or written to a physical monitor on that monitor's
    /// model, so pages can show it without another DDC/CI round trip.
    /// </summary>
    public class VCPCacheHandler
    {
        public void SetVCPCache(IntPtr physicalMonitor, VcpTypes vcp, int now, int max = int.MinValue)
        {
            var infos = ClassMonitorControllerBase.GetInstance()?.MonitorInfos;
            SetVCPCache(infos?.FirstOrDefault(i => i != null && i.PhysicalMonitor == physicalMonitor), vcp, now, max);
        }

        /// <summary>
        /// For the selected monitor, when the caller has no handle (the SDK path).
        /// </summary>
        public void SetVCPCache(int vcp, int now, int max = int.MinValue)
        {
            var controller = ClassMonitorControllerBase.GetInstance();
            SetVCPCache(controller?.GetCurrMonitorInfo(), (VcpTypes)vcp, now, max);
        }

        /// <summary>
        /// For the given monitor (a host's monitor has no handle); max stays where none is given.
        /// </summary>
        public void SetVCPCache(MonitorInfo info, VcpTypes vcp, int now, int max = int.MinValue)
        {
            if (info == null)
                return;
            if (max == int.MinValue)
                max = info.vcpValues.GetVCPValue(vcp).Max;
            info.vcpValues.SetVCPValue(vcp, now, max);
        }
    }
}
