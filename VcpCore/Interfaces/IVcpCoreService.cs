using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;
using VcpCore.Common;

namespace VcpCore.Interfaces
{
    /// <summary>
    /// The monitor-control core: lists the monitors and reads and writes their VCP features over DDC/CI.
    /// </summary>
    public interface IVcpCoreService : IFrameworkPlugin
    {
        event EventHandler<VCPchangedEventArgs> VCPchanged;
        event EventHandler<DDCCIchangedEventArgs> DDCCIStatuschanged;
        event EventHandler<DisplaychangedEventArgs> Displaychanged;
        event EventHandler<MonitorinfoUpdateEventArgs> MonitorinfoUpdated;

        Task<List<MonitorInfo>> GetMonitors();
        Task<List<MonitorInfo>> Re_GetMonitors(CancellationToken token);
        Task<Dictionary<(string deviceNumber, string vcpCode), Dictionary<object, object>>> GetVCPCacheTable();
        Task<List<MultiCommandArch>> MultiCommandsRun(List<MultiCommandArch> multiCommands);
        Task<string> GetCapabilitiesString(MonitorInfo monitorInfo, Guid guid = default, Priority priority = Priority.Normal);
        Task<string> GetVCPCapabilities(MonitorInfo monitorInfo, Guid guid = default, Priority priority = Priority.Normal);
        Task<ObjGetVCP> GetVCPCapability(MonitorInfo monitorInfo, byte code, Guid guid = default, int opt = 0, Priority priority = Priority.Normal);
        Task<ObjGetVCP> GetVCPCapability(MonitorInfo monitorInfo, string functionName, Guid guid = default, int opt = 0, Priority priority = Priority.Normal);
        Task<bool> SetVCPCapability(MonitorInfo monitorInfo, byte code, uint value, Guid guid = default, Priority priority = Priority.Normal);
        Task<bool> SetVCPCapability(MonitorInfo monitorInfo, string functionName, string value, Guid guid = default, Priority priority = Priority.Normal);
        void Reset0x52TimerTick(int millisecond);
        void SetIsUserActive(bool isUserActive, bool isStopReceiveDisplaychanged = false);
        void CancelVcpTask(Guid userGuid);
    }
}
