using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;
using VcpCore.Common;

namespace SOLTARIX.SA.Common.Interfaces
{
    /// <summary>
    /// The display-properties plugin: the operating system's modes, orientation and HDR of each display.
    /// </summary>
    public interface IDisplayProperties : IFrameworkPlugin
    {
        event EventHandler<bool> HDRChangeEvent;

        Task<DisplayPropertiesInfo> GetDisplaySupportedProperties(MonitorInfo monitorInfo);
        Task<DisplayPropertiesInfo> GetDisplayPropertiesInfo(MonitorInfo monitorInfo, string capability, bool supportedHDR, bool supportedDolby, bool isHDREnable, bool isDolbyEnable, bool supportedUSBC, USBCPrioritizationType uSBCPrioritizationType);
        Task<DisplayCurrentPropertiesInfo> GetCurrentDisplayProperties(MonitorInfo monitorInfo);
        Task<DisplayOrientation> GetCurrentDisplayOrientation(string displayName);
        Task<bool> SetDisplayPropertiest(string displayName, Properties properties, DisplayOrientation orientation);
        Task<bool> SetResolutions(string displayName, Properties properties);
        Task<bool> SetOrientation_New(string displayName, DisplayOrientation orientation);
        Task<bool> SetExtendMode(MonitorInfo monitorInfo);
        Task<bool> GetHDRStatus(EDID edid);
        Task<bool> SetHDRStatus(EDID edid, bool onoff);
        Task<bool> CallWindowsDisplaySetting();
    }

    /// <summary>
    /// The picture-in-picture and picture-by-picture plugin.
    /// </summary>
    public interface IPipPbpService : IFrameworkPlugin
    {
        Task<ushort[]> GetCapabilitiesWords(MonitorInfo monitorInfo);
        Task<bool> SetPipModeOff(MonitorInfo monitorInfo);
        Task<bool> SetPipModeSmall(MonitorInfo monitorInfo);
        Task<bool> SetPipModeLarge(MonitorInfo monitorInfo);
        Task<bool> TogglePipSize(MonitorInfo monitorInfo);
        Task<bool> TogglePipPosition(MonitorInfo monitorInfo);
        Task<bool> SetPbpMode(MonitorInfo monitorInfo, ushort modeCode);
        Task<bool> VideoSwap(MonitorInfo monitorInfo, ushort x, ushort y);
        Task<ObjGetVCP> GetPxpMode(MonitorInfo monitorInfo);
        Task<List<ushort>> GetSubInputList(MonitorInfo monitorInfo);
        Task<List<InputSourceObj>> GetSubInputs(MonitorInfo monitorInfo);
        Task<bool> SetSubInputs(MonitorInfo monitorInfo, InputSourceObj sub1, InputSourceObj sub2, InputSourceObj sub3);
        Task<bool> UsbSwitch(MonitorInfo monitorInfo, ushort target = default);
    }

    /// <summary>
    /// The Easy Arrange plugin: window layouts on a monitor.
    /// </summary>
    public interface IEasyArrangeService : IFrameworkPlugin
    {
        string EALastError { get; }

        event EventHandler<string> EditStarted;
        event EventHandler<EAArgs> EditReturn;
        event EventHandler<EAArgs> EASettingsChanged;

        Task<bool> SetEAWrokSplit(MonitorInfo monitorInfo, int cellCount, char splitKey, List<double> settings);
        Task<bool> NotifyEASelectedLayoutChanged(MonitorInfo monitorInfo, SplitJson spJson);
        Task<bool> EditCommand(MonitorInfo monitorInfo, EAArgs args);
        Task<bool> ReloadEzSettings();
        Task<bool> SetEASelectedLayout(MonitorInfo monitorInfo, SplitJson spJson);
        Task<bool> SetEASelectedLayout(MonitorInfo monitorInfo, int eaId);
        Task<bool> GetIsSpanEnabled();
        Task<bool> NotifyEAMessage(EAArgs eaArgs);
        Task<bool> LaunchAndArrangeAppsWithEzArrange(Dictionary<string, Bind_AddFullPage_AppCollectionData> sortApps, MonitorInfo moInfo, int eAid);
    }
}
