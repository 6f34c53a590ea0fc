using System;
using System.Collections.Generic;
using System.Text.Json;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Keyboard;
using SeamlessKVM.Utils;

namespace SeamlessKVM
{
    /// <summary>
    /// Display and monitor state, PIP/PBP control, hotkey mapping and localization for the system.
    /// </summary>
    public interface ISKvmSystemManager
    {
        event EventHandler UpdateAll;
        event EventHandler Disconnect;

        event EventHandler<NetworkItem> NetworkChanged;
        event EventHandler<DisplayChangedItem> DisplayChanged;
        void NetworkIsChanged(NetworkItem e);

        //SOLTARIX ready
        event EventHandler<bool> SOLTARIXConnectChanged;
        event EventHandler SOLTARIXMonitorInfoGot;
        event EventHandler SOLTARIXReady;

        string ModelName { get; }
        string SerialNumber { get; }
        string ServiceTag { get; }

        //clusterstate
        int PbpLayout { get; }//The PbpLayout is only meaningful for Single and pbp_clone state.
        int PbpLayoutCount { get; }//number of sources sharing the screen.
        int PbpWindow { get; }//used to set the source displayed in the window.
        int PcInputSource { get; }
        int PrimarySource { get; }//Primary input source VCP0x09
        int MonitorCt { get; }
        uint MonitorCountAll { get; }
        string DeviceName { get; } //same the primary source "USB-C Source1"
        uint SupportMoniterCount { get; }//number of monitors in the cluster
        string MonitorId { get; set; }//Unique Id of the monitor

        bool LimitedSW { get; }
        bool IsSOLTARIXConnected { get; }
        bool IsSOLTARIXMonitorInfoGot { get; }
        bool IsSOLTARIXReady { get; }

        /// <summary>
        /// Kept as declared; callers must use this spelling.
        /// </summary>
        void RefreshBoundarys();

        int[] GetPBPPosition(int Source);
        void Update();
        void StopScreenSaver();
        int[] GetInputSources(); //電腦識別顯示器的來源

        #region 顯示器分割(PBP/PIP/HybridPBP)

        bool GetPIPPBPSupported();

        int[] GetPipPbpSupportMode();

        void SetPipPbpMode(int pipPbpMode);

        void SetPipPbpSources(int[] pipPbpSources);

        void SwapSingleDisplayPositions(int X, int Y);

        void SetSingleDisplayPosition(int position, int source);

        void SetMainSource(int mainSource);

        void PipPbpSourcesIsChanged(int[] pipPbpSources);

        void PipPbpModeIsChanged(int pipPbpMode);//error mode

        bool GetHybridPBPSupported();

        void SetHybridPBP(bool on);
        #endregion

        #region hotkey maping
        Dictionary<string, int> GetEventHandlersSubscribeCount();
        bool HotkeyInfoToDDMHotkey(HotkeyInfo hotkeyInfo, out int hotkeyfunc, out DDMHotkey hotkey);
        bool JsonToDDMHotkey(object obj, int hotkeyfunc, out DDMHotkey hotkey);
        bool HotkeyWinformToDDMHotkey(object obj, int hotkeyfunc, out DDMHotkey hotkey);
        /// <summary>
        /// Returns the hotkeys that are not skipped as occupied.
        /// </summary>
        List<HotkeyInfo> SkipOcuppiedHotkeys(List<HotkeyInfo> hotkeyInfos);

        #endregion

        bool IsMstOn();
        bool IsHybridPBP();//true->Hybrid PBP state, false->non-Hybrid PBP state
        
        SKVMLanguages changeLanguage(SKVMLanguages language, bool save = true);

        string GetLocalizationString(string key, SKVMLanguages language);

        string FindResourceString(string key);

        void UpdateVCP();
    };

}
