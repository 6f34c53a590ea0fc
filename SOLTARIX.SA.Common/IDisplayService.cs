using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SOLTARIX.SA.Common.Method;
using SOLTARIX.SA.Common.MonitorAudio;
using SOLTARIX.SA.Common.Settings;
using Torritix.Client.Framework.Common;
using VcpCore.Common;

namespace SOLTARIX.SA.Common
{
    /// <summary>
    /// The display manager's published service: monitors, their VCP features, picture, gaming, audio,
    /// orientation, inputs, PIP/PBP, ambient light sync and Easy Arrange.
    /// </summary>
    public interface IDisplayService : IFrameworkPlugin
    {
        event EventHandler<String>? EAEditStarted;
        event EventHandler<EAArgs>? EAEditReturn;
        event EventHandler<EAArgs>? EASettingsChanged;
        event EventHandler<VcpCore.Common.VCPchangedEventArgs> VCPchanged;
        event EventHandler<VcpCore.Common.DDCCIchangedEventArgs> DDCCIStatuschanged;
        event EventHandler<VcpCore.Common.DisplaychangedEventArgs> Displaychanged;
        event EventHandler<VcpCore.Common.MonitorinfoUpdateEventArgs> MonitorinfoUpdated;
        event EventHandler<bool> HDRChangeEvent;
        event EventHandler<GamingDisplayPropertiesInfo> GamingChangeEvent;
        event EventHandler<MonitorAudio.MonitorAudioInfo> MonitorAudioChangeEvent;
        event EventHandler<MonitorAudio.MonitorAudioInfo> OSAudioChangeEvent;
        event EventHandler<bool> SetSkipInOutEvent;
        event EventHandler<SOLTARIX.SA.Common.DisplayPropertiesInfo> DisplayPropertiesChangeEvent;

        string EALastError { get; }

        Task<List<MonitorAssetReport>> GetMonitorAssetReport(List<MonitorInfo> monitorInfos);
        Task<GamingDisplayPropertiesInfo> GetGamingProperties_SupportedList(MonitorInfo monitorInfo);
        Task<Gaming_GameEnhancementMode> GetCurrentGame_EnhancementMode(MonitorInfo monitorInfo, bool reGet = false);
        Task<Gaming_ResponseTime> GetCurrentGaming_ResponseTime(MonitorInfo monitorInfo, bool reGet = false);
        Task<Gaming_DarkStabilizer> GetCurrentGaming_DarkStabilizer(MonitorInfo monitorInfo, bool reGet = false);
        Task<Gaming_HDRType> GetCurrentGaming_HDRType(MonitorInfo monitorInfo, bool reGet = false);
        Task<Gaming_DualResolutionType> GetCurrentGaming_DualResolutionType(MonitorInfo monitorInfo, bool reGet = false);
        Task<Gaming_VisionEngineType> GetCurrentGaming_VisionEngineType(MonitorInfo monitorInfo, bool reGet = false);
        Task<bool[]> GetCurrentGaming_VisionEngineEnableType(MonitorInfo monitorInfo, GamingDisplayPropertiesInfo gamingDisplayPropertiesInfo, bool reGet = false);
        Task<bool> SetGameEnhancementMode(MonitorInfo monitorInfo, Gaming_GameEnhancementMode GameEnhancementMode);
        Task<bool> SetGaming_ResponseTime(MonitorInfo monitorInfo, Gaming_ResponseTime ResponseTime);
        Task<bool> SetGaming_DarkStabilizer(MonitorInfo monitorInfo, Gaming_DarkStabilizer DarkStabilizer);
        Task<bool> SetGaming_HDRType(MonitorInfo monitorInfo, Gaming_HDRType HDRType);
        Task<bool> SetGaming_DualResolutionType(MonitorInfo monitorInfo, Gaming_DualResolutionType DualResolutionType);
        Task<bool> SetGaming_VisionEngineEnableType(MonitorInfo monitorInfo, bool[] VisionEngineEnableType);
        Task<bool> SwitchGaming_VisionEngineType(MonitorInfo monitorInfo, Gaming_VisionEngineType VisionEngineType);
        Task<DisplayUpdateHelper> GetDisplayFWUpdate(bool isSkipCA, ISettingsManagerDev settingsPlugin);
        Task TriggerUpdateDisplayMetadata(bool isSkipCA, ISettingsManagerDev? settingsPlugin);
        Task InitDisplayData(List<MonitorInfo> monitorInfos);
        Task SetVCPtoDisplayData(MonitorInfo monitorInfo, int vcpcode, int value);
        Task<bool> ResetDisplayData(MonitorInfo monitorInfo, string reset);
        Task<bool> SetInputSourcelist(Dictionary<string, InputInfo> inputlist);
        Task<List<string>> GetUSBUpstreamList(MonitorInfo monitorInfo);
        Task<string> GetUSBUpstream(MonitorInfo monitorInfo, string inputsource);
        Task<bool> GetAllUSBUpstream(MonitorInfo monitorInfo);
        Task<bool> SetUSBUpstream(MonitorInfo monitorInfo, string inputsource, string upstream);
        Task<bool> SetAllUSBUpstream(MonitorInfo monitorInfo, string input1, string usb1, string input2, string usb2, string input3, string usb3, string input4, string usb4);
        Task ChangeCurrentInput(Dictionary<string, InputInfo> inputSource, string input);
        Task<string> GetCurrentInput(MonitorInfo monitorInfo, System.Guid guid = default(System.Guid), Priority priority = Priority.High);
        Task<bool> USBSwitch(MonitorInfo monitorInfo, string inputsource1, string upstream1, string inputsource2, string upstream2);
        Task<bool> isScreenPartition(MonitorInfo monitorInfo, System.Guid guid = default(System.Guid), Priority priority = Priority.High);
        Task<bool> isHybridPBP(MonitorInfo monitorInfo, System.Guid guid = default(System.Guid), Priority priority = Priority.High);
        Task<ALSConfig> GetALSFeatureValue(MonitorInfo monitorInfos, ALSFeatureQueryType type, int value);
        Task<bool> SetALSFeatureValue(MonitorInfo monitorInfos, ref ALSConfig param, ALSFeatureQueryType type, string value);
        Task<bool> CheckisPrimaryMonitorSyncOnOff(MonitorInfo monitorInfoMain, ALSConfig value, string vcpcode);
        Task<bool> SyncPrimaryMonitorValueToOtherMonitor(MonitorInfo moMain, List<MonitorInfo> monitorAll, ref List<ALSConfig> exitAls, ALSConfig moMainvalue, string vcpcode);
        Task<bool> SyncPrimaryMonitorBrightnessAndColorTemp(MonitorInfo monitorInfoMain, MonitorInfo monitorvalue, string vcpcode, string eValue);
        Task<List<ALSConfig>> GetConnectedALSConfig();
        Task<List<ALSConfig>> GetAllExistAlsConfig();
        Task<bool> UpdateImportAlsValueAsync(MonitorInfo monitorInfos, uint value);
        Task<List<ALSConfig>> UpdateExistAlsConfig(List<MonitorInfo> monitorInfos);
        Task<bool> UpdateALSBriAndColorTempAsync(MonitorInfo monitorInfo, int bri, int contrast);
        Task<bool> SynchronizeALSFeatureValue(ALSConfig monitorALS);
        Task<bool> UpdateALSFeatureValue(MonitorInfo monitorInfos);
        Task<DisplaySupportedProperties> GetDisplaySupportedProperties(MonitorInfo monitorInfo);
        Task<DisplayPropertiesInfo> GetDisplayPropertiesInfo(MonitorInfo monitorInfos);
        Task<bool> GetHDRStatus(MonitorInfo monitorInfos, bool reGet = false);
        Task<(bool, bool)> GetDolbyStatus(MonitorInfo monitorInfos, bool reGet = false);
        Task<DisplayCurrentPropertiesInfo> GetCurrentDisplayProperties(MonitorInfo monitorInfo);
        Task<bool> SetDisplayPropertiest(MonitorInfo monitorInfos, Properties properties, DisplayOrientation orientation);
        Task<bool> SetResolutions(MonitorInfo monitorInfos, Properties properties);
        Task<bool> SetOrientation(MonitorInfo monitorInfos, DisplayOrientation orientation);
        Task<bool> CallWindowsDisplaySetting();
        Task<bool> IsSupportDolbyVision(MonitorInfo monitorInfos);
        Task<string> GetDolbyVisionStatus(MonitorInfo monitorInfos);
        Task<bool> GetOSHDRStatus(MonitorInfo monitorInfos);
        Task<string> GetOSDHDRStatus(MonitorInfo monitorInfos);
        Task<bool> SetDolbyStatus(MonitorInfo monitorInfos, bool onoff);
        Task<bool> SetHDRStatus(MonitorInfo monitorInfos, bool onoff);
        Task<bool> SetUSBCPrioritizationType(MonitorInfo monitorInfos, USBCPrioritizationType type);
        void SetEnableLockOrientation(bool isLock);
        Task<List<bool>> SetDisplayOrientation(List<MonitorInfo> monitorInfos, CancellationToken cancellationToken);
        Task<string> GetOSDOrientation(MonitorInfo monitorInfos);
        Task<bool?> SetOSDOrientation(MonitorInfo monitorInfos, string Orientation);
        Task<bool> SetAutoRotation(MonitorInfo monitorInfos, bool OnOff);
        Task<bool> GetAutoRotation(MonitorInfo monitorInfos);
        Task<USBCPrioritizationType> GetUSBCPrioritization(MonitorInfo monitorInfo);
        Task<string> GetMonitorCurrentResolution(MonitorInfo monitor);
        Task<string> GetMonitorMaxResolution(MonitorInfo monitor);
        Task<string> GetMonitorRefreshRate(MonitorInfo monitor);
        Task<DisplayOrientation> GetCurrentDisplayOrientation(string DisplayName);
        Task GetSettingsPlugin(ISettingsManagerDev SettingsPlugin);
        Task<ushort[]> GetPipPbpCapabilitiesWords(MonitorInfo monitorInfo);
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
        Task<bool> UsbSwitch(MonitorInfo monitorInfo, ushort target = default(ushort));
        Task<Dictionary<string, PCsInfo>> GetUSBKVMPCsList(MonitorInfo monitorInfo, Dictionary<string, InputInfo?> inputList, List<InputSourceObj> subInputList);
        Task<bool> SetEAWrokSplit(MonitorInfo monitorInfo, int cellCount, char splitKey, List<Double> settings);
        Task<bool> NotifyEASelectedLayoutChanged(MonitorInfo monitorInfo, SplitJson? spJson);
        Task<bool> EAEditCommand(MonitorInfo monitorInfo, EAArgs args);
        Task<bool> ReloadEzSettings();
        Task<bool> SetEASelectedLayout(MonitorInfo monitorInfo, SplitJson spJson);
        Task<bool> SetEASelectedLayout(MonitorInfo monitorInfo, int eaId);
        Task<bool> GetIsSpanEnabled();
        Task<bool> NotifyEAMessage(EAArgs eaArgs);
        Task<bool> LaunchAndArrangeAppsWithEzArrange(Dictionary<string, Bind_AddFullPage_AppCollectionData> sortApps, MonitorInfo moInfo, int eAid);
        Task<Dictionary<(string deviceNumber, string vcpCode), Dictionary<object, object>>> GetVCPCacheTable();
        Task<bool> GetIsSOLTARIXLaunchNow();
        Task<bool> GetIsSOLTARIXLaunchEarly();
        Task<bool> LauncSOLTARIX(string UserId, string soltarixExePath);
        Task Reset0x52TimerTick(int millisecond, int processID = -255);
        Task SetIsUserActive(bool IsUserActive, bool IsStopReceiveDisplaychanged = false);
        Task CancelVcpTask(Guid user_guid);
        Task<List<VcpCore.Common.MonitorInfo>> GetMonitors();
        Task<List<MonitorInfo>> Re_GetMonitors(CancellationToken Token);
        Task<List<VcpCore.Common.MultiCommandArch>> MultiCommandsRun(List<VcpCore.Common.MultiCommandArch> _multiCommands);
        Task<string> GetCapabilitiesString(VcpCore.Common.MonitorInfo monitorInfo, Guid guid = default(Guid), VcpCore.Common.Priority priority = VcpCore.Common.Priority.Normal);
        Task<string> GetVCPCapabilities(VcpCore.Common.MonitorInfo monitorInfo, Guid guid = default(Guid), VcpCore.Common.Priority priority = VcpCore.Common.Priority.Normal);
        Task<ObjGetVCP> GetVCPCapability(VcpCore.Common.MonitorInfo monitorInfo, byte code, Guid guid = default(Guid), int opt = 0, VcpCore.Common.Priority priority = VcpCore.Common.Priority.Normal, bool isVCP = false);
        Task<VcpCore.Common.ObjGetVCP> GetVCPCapability(VcpCore.Common.MonitorInfo monitorInfo, string FunctionName, Guid guid = default(Guid), int opt = 0, VcpCore.Common.Priority priority = VcpCore.Common.Priority.Normal, bool isVCP = false);
        Task<bool> SetVCPCapability(VcpCore.Common.MonitorInfo monitorInfo, byte code, uint val, Guid guid = default(Guid), VcpCore.Common.Priority priority = VcpCore.Common.Priority.Normal);
        Task<bool> SetVCPCapability(VcpCore.Common.MonitorInfo monitorInfoX, string FunctionName, string val, Guid guid = default(Guid), VcpCore.Common.Priority priority = VcpCore.Common.Priority.Normal);
        Task<Dictionary<string, InputInfo>> GetInputSourcelist(VcpCore.Common.MonitorInfo monitorInfo);
        Task<MonitorAudioInfo> GetMonitoraAudio_SupportedList(MonitorInfo monitorInfo);
        Task<AudioProfiles?> GetCurrentAudioProfiles(MonitorInfo monitorInfo, bool reGet = false);
        Task<AudioVolumeInfo> GetCurrentSpeakerVolume(MonitorInfo monitorInfo, bool reGet = false);
        Task<AudioMicInfo> GetCurrentMicControl(MonitorInfo monitorInfo, bool reGet = false);
        Task<AudioSource?> GetCurrentAudioSource(MonitorInfo monitorInfo, bool reGet = false);
        Task<AudioProcessor?> GetCurrentAudioProcessor(MonitorInfo monitorInfo, bool reGet = false);
        Task<bool> SetAudioProfiles(MonitorInfo monitorInfo, AudioProfiles audioProfiles);
        Task<bool> SetSpeakerVolume(MonitorInfo monitorInfo, int speakerVolume);
        Task<bool> SetSpeakerVolume(MonitorInfo monitorInfo, bool speaker);
        Task<bool> SetDisplayMic(MonitorInfo monitorInfo, bool mic);
        Task<bool> SetDisplayMicNoiseCancellation(MonitorInfo monitorInfo, bool noiseCancellation);
        Task<bool> SetDisplayMicBeamForming(MonitorInfo monitorInfo, bool beamForming);
        Task<bool> SetAudioSource(MonitorInfo monitorInfo, AudioSource audioSource);
        Task<bool> SetAudioProcessor(MonitorInfo monitorInfo, AudioProcessor audioProcessor);
    }

    /// <summary>
    /// The settings manager as the display manager uses it: per-model monitor settings and the metadata hash list.
    /// </summary>
    public interface ISettingsManagerDev : IFrameworkPlugin
    {
        Task<List<SOLTARIXMonitorSettings>> ReloadMonitorSettings(string modelName);
        Task<bool> WriteMonitorSettings(string modelName, List<SOLTARIXMonitorSettings> monitorSettings);
        Task<List<string>> GetInfos();
        Task<bool> AddInfo(string info);
    }
}
