/*
 * Contract for building MonitorInfo lists, either from local detection or from a
 * GET_MONITOR_INFO_RESPONSE whose monitors become IVCP objects through the supplied factory,
 * together with supported-model checks, device and handle listings, and events for display changes
 * and monitor plugging.
 */
using System;
using System.Collections.Generic;

namespace DdmCommon
{
    public interface IMonitorInfoHelper
    {
        List<MonitorInfo> GetSupportedMonitorInfo();
        List<MonitorInfo> GetSupportedMonitorInfoWithResponse(SoltarixJsonCommon.GET_MONITOR_INFO_RESPONSE response, Func<SoltarixJsonCommon.Monitor, IVCP> createVcpFunc);
        void UpdateSupportedMonitorList(List<string> monitors);
        List<string> GetAllSupportedDeviceID();
        List<IntPtr> GetAllLogicalMonitorHandles();
        bool IsSupportedModel(string modelName);
        bool IsNewPBPModeSupportedModel(string modelName);
        event EventHandler<IDdmNotification> DisplaySettingsChanged;
        event EventHandler<IDdmNotification> MonitorPlugDetected;
    }
}
