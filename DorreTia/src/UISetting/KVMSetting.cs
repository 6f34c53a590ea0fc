/*
 * Keeps each display's KVM configuration: mode, the PCs with their input IDs, the selected PC, PxP
 * mode and wizard flags. ClassKVMSetting caches one KVMSetting per DeviceID under a lock and sets
 * KVMMode to Network on every lookup. KVMSetting loads from DDMMonitorSettings and the per-monitor
 * store at construction, and SavePreference writes most of the same values back. Helper methods
 * resize the PC list, move the selected index and work out which inputs or USB ports are left for
 * a PC after the earlier PCs have taken theirs.
 */
using DorreTia.Monitor;
using System;
using System.Collections.Generic;
using DorreTia.Utility;
using DorreTia.Utility.KVM;

namespace DorreTia.UISetting
{
    public class ClassKVMSetting
    {
        private static ClassKVMSetting INSTANCE;

        public Dictionary<string, KVMSetting> KVMSettings { get; set; }

        /// <summary>
        /// Guards the lookup and insert into KVMSettings in GetKVMSetting.
        /// </summary>
        private object _lock = new object();

        public ClassKVMSetting()
        {
            lock (_lock)
            {
                if (KVMSettings == null)
                {
                    KVMSettings = new Dictionary<string, KVMSetting>();
                }
            }
        }

        public static ClassKVMSetting GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new ClassKVMSetting();
            }
            return INSTANCE;
        }

        public KVMSetting GetKVMSetting(MonitorInfo info)
        {
            // A null info yields null rather than a setting.
            if (info == null) return null;

            KVMSetting r;
            lock (_lock)
            {
                if (!KVMSettings.TryGetValue(info.DeviceID, out r))
                {
                    r = new KVMSetting(info);
                    KVMSettings[info.DeviceID] = r;
                }
            }
            // This replaces the mode LoadPreference read from getLastUsedKVM, on cached objects as
            // well as new ones, and it runs outside the lock.
            r.KVMMode = KVMType.Network; // force to set type to network when config KVM

            return r;
        }

        public void ResetSettings(MonitorInfo info)
        {
            KVMSetting setting = GetKVMSetting(info);
            // KVMSetting.ResetSettings changes nothing, so this call writes the current values
            // back through SavePreference.
            setting.ResetSettings();
            setting.SavePreference();
        }
    }
    public class KVMSetting : ClassSetting
    {
        public HotkeySetting hotkeySetting { get; set; }

        public KVMType KVMMode { get; set; } = KVMType.Network;

        public List<KVMPCParam> PCList = new List<KVMPCParam>();

        /// <summary>
        /// Position of the selected PC in PCList. SetPCIndex and ChangePCCount keep it in range,
        /// while LoadPreference takes the stored value as is.
        /// </summary>
        public int iPCIndex = 0;

        /// <summary>
        /// -1 is both the initial value and the value loaded when nothing is stored.
        /// </summary>
        public int PxPMode { get; set; } = -1;


        /// <summary>
        /// 0 网络KVM配置，1 高级KVM配置
        /// </summary>
        public int KVMSetUpType = 0;
        /// <summary>
        /// bIsFinishUSBKVM is loaded and saved, while bIsFinishNetworkKVM is only loaded here.
        /// </summary>
        public bool bIsFinishUSBKVM;
        public bool bIsFinishNetworkKVM;
        public bool bIsSetupWizardPage;
        public bool bIsSelectPxPWizardPage;
        public bool bIsDownloadWizardPage;

        public KVMSetting(MonitorInfo info)
        {
            setMonitorInfo(info);
            // The HotkeySetting is taken from ClassHotkeySetting rather than built here, and
            // LoadPreference reloads it.
            hotkeySetting = ClassHotkeySetting.GetInstance().GetHotkeySetting(info);
            LoadPreference();
        }

        /// <summary>
        /// Wraps from the last PC back to 0. Example: with 3 PCs, 2 becomes 0. With an empty list
        /// or an index at or past the last PC, the index becomes 0.
        /// </summary>
        public int NextPCIndex()
        {
            if (iPCIndex >= PCList.Count - 1)
            {
                iPCIndex = 0;
            }
            else
            {
                iPCIndex++;
            }
            return iPCIndex;
        }

        public bool LoadPreference()
        {
            KVMMode = (KVMType)DDMMonitorSettings.getLastUsedKVM(dsp.model, dsp.serviceTag);
            KVMSetUpType = DDMMonitorSettings.getNetworkKVMLastSetupType(dsp.model, dsp.serviceTag);
            iPCIndex = Convert.ToInt32(GetValueWithDefault(monitorID, "KVM_iPCIndex", 0));
            PxPMode = Convert.ToInt32(GetValueWithDefault(monitorID, "KVM_PxPMode", -1));
            bIsFinishUSBKVM = DDMMonitorSettings.isUSBWizardRuned(dsp.model, dsp.serviceTag);
            bIsFinishNetworkKVM = DDMMonitorSettings.isNetworkWizardRuned(dsp.model, dsp.serviceTag);
            // PCList is rebuilt from the stored input IDs, with a missing list treated as empty.
            // Each entry gets only its inputId, and usbUpStreamPort stays at its default.
            PCList.Clear();
            List<int> inputList = DDMMonitorSettings.getUSBKVMPCs(dsp.model, dsp.serviceTag) ?? new List<int>();
            foreach (int value in inputList)
            {
                KVMPCParam p = new KVMPCParam();
                p.inputId = value;
                PCList.Add(p);
            }

            hotkeySetting.LoadPreference();
            return true;
        }

        /// <summary>
        /// Writes the mode, index, PxP mode, USB wizard flag and the PCs' input IDs in list order.
        /// KVMSetUpType, bIsFinishNetworkKVM and each PC's USB port are not written.
        /// </summary>
        public bool SavePreference()
        {
            DDMMonitorSettings.setLastUsedKVM(dsp.model, dsp.serviceTag, (int)KVMMode);
            SetValue(monitorID, "KVM_iPCIndex", iPCIndex);
            SetValue(monitorID, "KVM_PxPMode", PxPMode);
            DDMMonitorSettings.setUSBWizardRuned(dsp.model, dsp.serviceTag, bIsFinishUSBKVM);
            List<int> inputList = new List<int>();
            foreach (KVMPCParam value in PCList)
            {
                inputList.Add(value.inputId);
            }
            DDMMonitorSettings.setUSBKVMPCs(dsp.model, dsp.serviceTag, inputList);
            List<int> test = DDMMonitorSettings.getUSBKVMPCs(dsp.model, dsp.serviceTag);
            hotkeySetting.SavePreference();
            return true;
        }

        /// <summary>
        /// Empties the stored PC list, then rebuilds PCList from whatever the store now returns.
        /// iPCIndex is left unchanged.
        /// </summary>
        public void ClearUSBKVMPCs()
        {
            DDMMonitorSettings.setUSBKVMPCs(dsp.model, dsp.serviceTag, new List<int>());
            PCList.Clear();
            List<int> inputList = DDMMonitorSettings.getUSBKVMPCs(dsp.model, dsp.serviceTag);
            foreach (int value in inputList)
            {
                KVMPCParam p = new KVMPCParam();
                p.inputId = value;
                PCList.Add(p);
            }
        }

        /// <summary>
        /// PCList and hotkeySetting are copied by reference, so both objects share them afterwards.
        /// KVMSetUpType and bIsFinishNetworkKVM are not copied.
        /// </summary>
        public void Clone(KVMSetting obj)
        {
            this.KVMMode = obj.KVMMode;
            this.PCList = obj.PCList;
            this.iPCIndex = obj.iPCIndex;
            this.PxPMode = obj.PxPMode;
            this.hotkeySetting = obj.hotkeySetting;
            this.bIsFinishUSBKVM = obj.bIsFinishUSBKVM;
        }

        /// <summary>
        /// used to de-serialize KVMSetting from json.
        /// </summary>
        public void SetPCIndex(int selectedIndex)
        {
            // An out-of-range index is ignored and the current selection kept.
            if (selectedIndex >= 0 && selectedIndex < PCList.Count)
            {
                iPCIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Resizes PCList to count. Example: 3 PCs with count 2 keeps the first two, and count 5
        /// appends two empty entries. Trimming builds a new list instead of removing items, so a
        /// list reference taken earlier still holds the old entries.
        /// </summary>
        public void ChangePCCount(int count)
        {
            if (PCList.Count == 0)
            {
                for (int i = 0; i < count; i++)
                {
                    PCList.Add(new KVMPCParam());
                }
            }
            else
            {
                if (PCList.Count == count)
                {
                    // no change
                    return;
                }
                else if (PCList.Count > count)
                {
                    List<KVMPCParam> tempList = new List<KVMPCParam>();
                    for (int i = 0; i < count; i++)
                    {
                        tempList.Add(PCList[i]);
                    }
                    PCList = tempList;
                }
                else if (PCList.Count < count)
                {
                    int existedCount = PCList.Count;
                    for (int i = 0; i < count - existedCount; i++)
                    {
                        PCList.Add(new KVMPCParam());
                    }
                }
            }
            // Example: index 2 after trimming to 2 PCs becomes 0. With count 0 or less the list
            // stays empty and the index becomes 0.
            iPCIndex = (iPCIndex >= 0 && iPCIndex < PCList.Count) ? iPCIndex : 0;
        }

        public void ResetSettings()
        {
        }

        public void Clear()
        {
            // Only the list is cleared. iPCIndex keeps its value.
            PCList.Clear();
        }


        /// <summary>
        /// 获取剩余可用的inputlist
        /// </summary>
        /// <param name="iPCIndex">已被选中的</param>
        /// <param name="inputList">来源的Input List</param>
        /// <returns>剩余可用的inputlist</returns>
        public List<int> getUsableInputList(int iPCIndex, List<int> inputList)
        {
            // Works on a copy: the input IDs of PCs 0 to iPCIndex-1 are removed, one occurrence
            // each. Example: inputs [1,2,3] with PCs using 2 then 3 gives [1,3] for index 1 and
            // [1] for index 2. Zero or negative returns the full copy, and an index past
            // PCList.Count throws.
            List<int> ret = new List<int>(inputList);
            if (iPCIndex != 0)
            {
                for (int j = 0; j < iPCIndex; j++)
                {
                    ret.Remove(this.PCList[j].inputId);
                }
            }
            return ret;
        }

        /// <summary>
        /// 获取剩余可用的inputlist
        /// </summary>
        /// <param name="iPCIndex">已被选中的</param>
        /// <param name="lsIn">来源的Input List</param>
        /// <returns>剩余可用的inputlist</returns>
        public List<USBUpstreamPort> getUsableUSBUpStreamList(int iPCIndex, List<USBUpstreamPort> lsIn)
        {
            // Same as getUsableInputList, but removes the earlier PCs' usbUpStreamPort values from
            // a copy of lsIn.
            List<USBUpstreamPort> ret = new List<USBUpstreamPort>(lsIn);
            if (iPCIndex != 0)
            {
                for (int j = 0; j < iPCIndex; j++)
                {
                    ret.Remove(this.PCList[j].usbUpStreamPort);
                }
            }
            return ret;
        }
    }
}
