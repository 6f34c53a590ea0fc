/*
 * Serves as the abstract base for a monitor manager. Subclasses supply device properties, input
 * sources, PIP/PBP and MST state, localisation and change events. The base derives a hashed
 * MonitorId and gives defaults for optional features: PIP/PBP and hybrid PBP are reported as
 * unsupported, no modes are returned and the setters do nothing. The hotkey conversions pass
 * straight to HotkeyFormatUtils.
 */
using System;
using System.Collections.Generic;
using App.Kvm;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Keyboard;
using SeamlessKVM.Utils;

namespace SeamlessKVM
{
    public abstract class SKvmSystemManager : ISKvmSystemManager
    {
        public abstract void RefreshBoundarys();


        /// <summary>
        /// Recomputed from ModelName and ServiceTag on each read; the setter discards its value, so
        /// the id cannot be assigned.
        /// </summary>
        public string MonitorId
        {
            get
            {
                string modelName = ModelName;
                // Drops only the first four characters of a model name that starts with this
                // prefix.
                if (modelName.Length > 4 && modelName.StartsWith("torritix", StringComparison.OrdinalIgnoreCase))
                    modelName = modelName.Substring(4);

                string serviceTag = ServiceTag;
                // Keeps at most the first seven characters of the service tag; trimming happens
                // afterwards, so spaces count toward the seven.
                if (serviceTag.Length > 7)
                    serviceTag = serviceTag.Substring(0, 7);

                // If either part is empty, the id is an empty string rather than a hash of a
                // partial value.
                if (string.IsNullOrEmpty(modelName) || string.IsNullOrEmpty(serviceTag))
                    return string.Empty;

                string xid = modelName.Trim() + serviceTag.Trim();
                // The two trimmed parts are joined, and the result is hashed with SHA-256 and
                // returned as hex text.
                return HashUtils.ComputeSha256Hex(xid);
            }
            set
            {
            }
        }

        public abstract string ModelName { get; }
        public abstract string SerialNumber { get; }

        public abstract string ServiceTag { get; }

        public abstract int PbpLayout { get; }

        public abstract int PbpLayoutCount { get; }

        public abstract int PbpWindow { get; }
        public abstract int PcInputSource { get; }
        /// <summary>
        /// The SOLTARIX flags default to true, so subclasses without that channel are treated as always
        /// connected and ready.
        /// </summary>
        public virtual bool IsSOLTARIXConnected => true;
        public virtual bool IsSOLTARIXMonitorInfoGot => true;
        public virtual bool IsSOLTARIXReady => true;
        public abstract int PrimarySource { get; }

        public virtual bool GetPIPPBPSupported()
        {
            return false;
        }

        public virtual int[] GetPipPbpSupportMode()
        {
            // An empty array means no PIP/PBP modes are supported.
            return new int[0];
        }

        public virtual void SetSingleDisplayPosition(int position, int source)
        {
        }

        public virtual bool GetHybridPBPSupported()
        {
            return false;
        }

        public virtual void SetHybridPBP(bool on)
        {
        }

        public abstract int[] GetPBPPosition(int Source);

        /// <summary>
        /// Copies the Control, Alt and Shift flags and converts the virtual key to a WinForms key;
        /// returns true only if the result is empty or has a non-special main key.
        /// </summary>
        public virtual bool HotkeyInfoToDDMHotkey(HotkeyInfo hotkeyInfo, out int hotkeyfunc, out DDMHotkey hotkey)
        {
            return HotkeyFormatUtils.ToDDMHotkey(hotkeyInfo, out hotkeyfunc, out hotkey);
        }

        /// <summary>
        /// The hotkeyfunc argument is not used; obj is read as a JSON hotkey registration, and only
        /// a successful, usable registration returns true.
        /// </summary>
        public virtual bool JsonToDDMHotkey(object obj, int hotkeyfunc, out DDMHotkey hotkey)
        {
            return HotkeyFormatUtils.ToDDMHotkey(obj, out hotkey);
        }

        /// <summary>
        /// Default for subclasses without this conversion: an empty hotkey and false.
        /// </summary>
        public virtual bool HotkeyWinformToDDMHotkey(object obj, int hotkeyfunc, out DDMHotkey hotkey)
        {
            hotkey = new DDMHotkey();
            return false;
        }

        public abstract void Update();
        public abstract void StopScreenSaver();
        public abstract int[] GetInputSources();
        public abstract SKVMLanguages changeLanguage(SKVMLanguages language, bool save = true);
        public abstract string GetLocalizationString(string key, SKVMLanguages language);
        public abstract string FindResourceString(string key);

        public abstract int MonitorCt { get; }
        public abstract uint MonitorCountAll { get; }

        public abstract string DeviceName { get; }
        public abstract uint SupportMoniterCount { get; }

        public abstract bool LimitedSW { get; }
        public abstract void SetPipPbpMode(int pipPbpMode);
        public abstract void SetPipPbpSources(int[] pipPbpSources);
        public abstract void SwapSingleDisplayPositions(int X, int Y);
        public abstract void SetMainSource(int mainSource);

        public abstract void PipPbpSourcesIsChanged(int[] pipPbpSources);
        public abstract void PipPbpModeIsChanged(int pipPbpMode);

        public abstract Dictionary<string, int> GetEventHandlersSubscribeCount();
        public abstract List<HotkeyInfo> SkipOcuppiedHotkeys(List<HotkeyInfo> hotkeyInfos);

        public abstract bool IsMstOn();
        public abstract bool IsHybridPBP();

        public abstract void NetworkIsChanged(NetworkItem e);

        public abstract event EventHandler DDMOnline;
        public abstract event EventHandler DDMOffline;
        public abstract event EventHandler Disconnect;
        public abstract event EventHandler<NetworkItem> NetworkChanged;

        public abstract event EventHandler<DisplayChangedItem> DisplayChanged;
        public abstract event EventHandler<bool> SOLTARIXConnectChanged;
        public abstract event EventHandler SOLTARIXMonitorInfoGot;
        public abstract event EventHandler SOLTARIXReady;
        public abstract event EventHandler UpdateAll;
        public abstract void UpdateVCP();
    }
}
