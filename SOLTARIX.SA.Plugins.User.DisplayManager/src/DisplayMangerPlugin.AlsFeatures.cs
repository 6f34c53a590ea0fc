/*
 * Keeps an in-memory list, AllALSConfig, of per-monitor ALS settings and keeps it in step with VCP
 * feature 0x66, whose bits hold auto brightness, auto color temperature, primary-monitor sync and
 * a brightness range level. Public methods find an entry by Edid (by model name in
 * UpdateImportAlsValueAsync). On a miss they create the entry from the capability string with
 * GetALSupport and a read of 0x66 through GetALSAll; on a hit they update it in place. Whole-word
 * decodes go through ParseBitDefineToAlsObject, while the single-flag Get helpers apply the same
 * masks themselves. ParseMonitorInfo must stamp the identity fields, Edid included, before an
 * entry is added, because later lookups match on them. The private Get/Set helpers block on the
 * async VCP calls and report success through the result field of the ALSConfig they are given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Web;
using Microsoft;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.Logging;
using Torritix.Client.Framework.Interfaces;
using VcpCore.Common;
using VcpCore.Interfaces;


using SOLTARIX.SA.Common;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    // DisplayMangerPlugin
    public partial class DisplayMangerPlugin : BaseAgentPlugin, IDisposableObservable, IDisplayService
    {

        /// <summary>
        /// 更新ALS配置
        /// </summary>
        public Task<bool> UpdateImportAlsValueAsync(MonitorInfo monitorInfos, uint value)
        {
            // Any exception inside is logged and turned into a false result. Nothing here awaits,
            // so the returned Task is always already completed.
            try
            {
                _logs.DebugMsg("[DisplayMangerPlugin] UpdateImportAlsValueAsync ... in");

                var tempConfig = new List<ALSConfig>();
                // Unlike the other methods, which match on Edid, this lookup matches on model
                // name. Two monitors reporting the same modelName therefore share the first
                // matching entry.
                var tempmm = AllALSConfig.Find(x => x.ModelName.Equals(monitorInfos.modelName));

                // ALSConfig is a reference type (it is compared with null), so the ref helpers
                // below change the entry held in AllALSConfig directly and no write-back is
                // needed.
                if (tempmm != null)
                {
                    // The caller's raw value replaces AllValue and every decoded flag.
                    // ParseMonitorInfo then refreshes the identity fields, so Edid follows the
                    // latest MonitorInfo for this model.
                    ParseBitDefineToAlsObject(value, ref tempmm);
                    ParseMonitorInfo(monitorInfos, ref tempmm);
             
                }
                else
                {
                    // On a miss the value argument is not used. The new entry reflects the support
                    // level from the capability string and, when that level is nonzero, a live
                    // read of VCP 0x66.
                    _logs.DebugMsg("[DisplayMangerPlugin] UpdateImportAlsValueAsync can not find aconfig  monitor");
                    tempmm = new ALSConfig();
                    GetALSupport(monitorInfos, ref tempmm);
                    // A support level of 0 skips the hardware read and leaves the decoded flags at
                    // their ALSConfig defaults. The entry is added whatever GetALSAll reports in
                    // result.
                    if (tempmm.result && tempmm.isSupportALS != 0)
                    {
                        GetALSAll(monitorInfos, ref tempmm);
                    }
                    // GetALSAll already does this on success; the call is repeated so the identity
                    // fields are also set when the read was skipped or failed.
                    ParseMonitorInfo(monitorInfos, ref tempmm);
        
                    AllALSConfig.Add(tempmm);
                }
                _logs.DebugMsg("[DisplayMangerPlugin] UpdateImportAlsValueAsync       modelName = " + monitorInfos.modelName);
                _logs.DebugMsg("[DisplayMangerPlugin] UpdateImportAlsValueAsync           value = " + value.ToString());
                _logs.DebugMsg("[DisplayMangerPlugin] UpdateImportAlsValueAsync  AutoBrightness = " + tempmm.isAutoBrightness.ToString());
                _logs.DebugMsg("[DisplayMangerPlugin] UpdateImportAlsValueAsync  AutoColorTemp  = " + tempmm.isAutoColorTemp.ToString());
                // AutoBrightnessRangeLevel is filled only by ParseBitDefineToAlsObject or a
                // successful GetALSAll, so it can be null on the unsupported path.
                if (tempmm.AutoBrightnessRangeLevel != null)
                {
                    _logs.DebugMsg("[DisplayMangerPlugin] UpdateImportAlsValueAsync RangeLevelValue = " + tempmm.AutoBrightnessRangeLevel.level_value.ToString());
                }
                else
                {
                    _logs.DebugMsg("[DisplayMangerPlugin] UpdateImportAlsValueAsync RangeLevelValue is empty or null.");
                }
                _logs.DebugMsg("[DisplayMangerPlugin] UpdateImportAlsValueAsync RangeLevelValue = " + tempmm.AutoBrightnessRangeLevel?.level_value.ToString());
                _logs.DebugMsg("[DisplayMangerPlugin] UpdateImportAlsValueAsync  PrimaryMonitor = " + tempmm.isPrimaryMonitorSync.ToString());
                _logs.DebugMsg("[DisplayMangerPlugin] UpdateImportAlsValueAsync ... out");

                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                WriteLog("UpdateImportAlsValueAsync Exception " + ex.Message, log_type.error);
                return Task.FromResult(false);
            }
        }
        /// <summary>
        /// 更新获取MonitorInfos，并更新对应的ALScConfig配置
        /// </summary>
        public Task<List<ALSConfig>> UpdateExistAlsConfig(List<MonitorInfo> monitorInfos)
        {
            // Errors are logged and an empty list is returned. An exception thrown before the
            // reassignment leaves AllALSConfig as it was.
            try
            {
            _logs.DebugMsg("[DisplayMangerPlugin] UpdateExistAlsConfig ... in");
            // The rebuilt list keeps only entries whose Edid matches a listed monitor, in the
            // order of monitorInfos, so entries for monitors no longer listed are dropped.
            // Monitors without an entry are not created here.
            var tempAllConfig = new List<ALSConfig>();
            for (int i = 0; i < monitorInfos.Count; i++)
            {
                // Find returns the first match. The same monitor listed twice therefore puts the
                // same entry object into the new list twice.
                var tempmm = AllALSConfig.Find(x => x.Edid.Equals(monitorInfos[i].edid));
                if (tempmm != null)
                {
                        // If DisplayName or serialNumber is null, ToString throws, which reaches
                        // the catch and abandons the whole rebuild.
                        _logs.DebugMsg("[DisplayMangerPlugin]UpdateExistAlsConfig aconfig " + tempmm.DisplayName.ToString() + " || " + tempmm.serialNumber.ToString());
                  
                        tempAllConfig.Add(tempmm);
                }
            }
            // The field and the returned list are the same instance, so a caller that changes the
            // returned list changes AllALSConfig too.
            AllALSConfig = tempAllConfig;
            _logs.DebugMsg("[DisplayMangerPlugin] UpdateExistAlsConfig ... out");
            return Task.FromResult(tempAllConfig);
            }
            catch (Exception ex)
            {
                WriteLog("UpdateExistAlsConfig Exception " + ex.Message, log_type.error);
                return Task.FromResult(new List<ALSConfig>());
            }
        }
        /// <summary>
        /// 更新ALS BriAndColorTemp
        /// </summary>
        public Task<bool> UpdateALSBriAndColorTempAsync(MonitorInfo monitorInfo, int bri, int contrast)
        {
            try
            {
                _logs.DebugMsg("[DisplayMangerPlugin]UpdateALSBriAndColorTempAsync " + monitorInfo.DisplayName.ToString() + ", BrightnessValue = " + bri.ToString() + ", Contrast = " + contrast.ToString() + " ... in");
                Trace.WriteLine("[DisplayMangerPlugin]UpdateALSBriAndColorTempAsync " + monitorInfo.DisplayName.ToString() + ", BrightnessValue = " + bri.ToString() + ", Contrast = " + contrast.ToString() + " ... in");
                var tempAllConfig = new List<ALSConfig>();
                // Matching is by Edid. A monitor with no entry is skipped and the method still
                // returns true.
                var index = AllALSConfig.FindIndex(x => x.Edid.Equals(monitorInfo.edid));

                if (index != -1)
                {

                    _logs.DebugMsg("[DisplayMangerPlugin] UpdateALSBriAndColorTempAsync ... FindIndex " + index.ToString() + " ... in");
                    // Zero means "no change" for both arguments, so neither value can be stored as
                    // 0 through this method. Example: bri 0 and contrast 50 keep BrightnessValue
                    // and set ContrastValue to 50.
                    if (bri != 0)
		            {
                        AllALSConfig[index].BrightnessValue = bri;
                    }
                    if (contrast != 0)
                    {
                        // The second argument is stored in ContrastValue; this method sets no
                        // color temperature field.
                        AllALSConfig[index].ContrastValue = contrast;
                    }
                    _logs.DebugMsg("[DisplayMangerPlugin]UpdateALSBriAndColorTempAsync aconfig " + monitorInfo.DisplayName.ToString() + ", BrightnessValue = " + bri.ToString() + ", Contrast = " + contrast.ToString());
                    Trace.WriteLine("[DisplayMangerPlugin]UpdateALSBriAndColorTempAsync aconfig " + monitorInfo.DisplayName.ToString() + ", BrightnessValue = " + bri.ToString() + ", Contrast = " + contrast.ToString());
                }
                _logs.DebugMsg("[DisplayMangerPlugin] UpdateALSBriAndColorTempAsync ... out");
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                WriteLog("UpdateALSBriAndColorTempAsync Exception " + ex.Message, log_type.error);
                return Task.FromResult(false);
            }
        }

       
        
        /// <summary>
        /// ALS FEATURE
        /// </summary>
        

        public Task<bool> SynchronizeALSFeatureValue(ALSConfig monitorALS)
        {
            //需要同步的monitor
            var config_split = AllALSConfig.Find(x => x.Edid.Equals(monitorALS.Edid));

            //globalconfig  里面所有的monitorinfo
            for (int i = 0; i < AllALSConfig.Count; i++)
            {
                    // Every entry is overwritten with monitorALS's raw value,
                    // both auto flags and its range-level object. The range-level object is
                    // shared, not copied. Only isPrimaryMonitorSync differs per entry. It is true
                    // just for the entry whose DisplayName and serialNumber both match monitorALS.
                    AllALSConfig[i].AllValue = monitorALS.AllValue;
                    AllALSConfig[i].isAutoBrightness = monitorALS.isAutoBrightness;
                 AllALSConfig[i].isAutoColorTemp = monitorALS.isAutoColorTemp;
                AllALSConfig[i].AutoBrightnessRangeLevel = monitorALS.AutoBrightnessRangeLevel;
                // The primary entry is picked by DisplayName and serialNumber rather than by Edid.
                // Any entry that shares both values with monitorALS is marked true.
                if (AllALSConfig[i].DisplayName.Equals(monitorALS.DisplayName) && AllALSConfig[i].serialNumber.Equals(monitorALS.serialNumber))
                {
                    AllALSConfig[i].isPrimaryMonitorSync = true;
                }
                else
                {
                    AllALSConfig[i].isPrimaryMonitorSync = false;
                }
            }
            // Only memory changes here; no VCP write is made, and the result is always true.
            return Task.FromResult(true);
        }

        /// <summary>
        /// 更新ALS feature的值到AllALSConfig(这里的monitorInfos 为UI所选中的配置对象，更新的值，只不过最原始的VCP值。)
        /// </summary>
        /// <param name="monitorInfos"></param>
        /// <returns></returns>
        public Task<bool> UpdateALSFeatureValue(MonitorInfo monitorInfos)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] UpdateALSFeatureValue ... in");
            ALSConfig tempmm = null;
            // Existing entries are left untouched and true is returned. This method only fills in
            // monitors that are not yet in AllALSConfig.
            tempmm = AllALSConfig.Find(x => x.Edid.Equals(monitorInfos.edid));
            //------如果不存在则需要去获取feature值，为的就是把config填补起来，如果为已经有的，就不需要去获取了。
            if (tempmm == null)
            {
                tempmm = new ALSConfig();
                GetALSupport(monitorInfos, ref tempmm);
                if (!tempmm.result)
                {
                    _logs.DebugMsg("[DisplayMangerPlugin] UpdateALSFeatureValue GetALSupport False...");
                    return Task.FromResult(false);
                }
                // Only monitors with a nonzero support level are read. For level 0, result is
                // still true from GetALSupport, so the entry is added with identity fields and
                // default flags.
                if (tempmm.result && tempmm.isSupportALS != 0)
                {
                    GetALSAll(monitorInfos, ref tempmm);
                }
                // A failed 0x66 read returns false and adds nothing, so a later call tries the
                // read again.
                if (!tempmm.result)
                {
                    _logs.DebugMsg("[DisplayMangerPlugin] UpdateALSFeatureValue GetALSAll False...");
                    return Task.FromResult(false);
                }
                // Needed even after GetALSAll, because the unsupported path skips that call and
                // Edid must be set for the next Find to match.
                ParseMonitorInfo(monitorInfos, ref tempmm);
                AllALSConfig.Add(tempmm);

                _logs.DebugMsg("[DisplayMangerPlugin] UpdateALSFeatureValue ... out");
                return Task.FromResult(true);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Applies a raw 0x66 value reported for a monitor to its entry and returns that entry. The
        /// value is always decoded into a fresh ALSConfig first. On a miss that object gets its
        /// support level and is appended. On a hit, copyByType with QUERY_CP_SUPPORTSALS builds the
        /// replacement from it.
        /// </summary>
        private ALSConfig UpdateALSFeatureByValue(MonitorInfo monitorInfos, uint value)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] UpdateALSFeatureByValue ... in");
            // Holding _ALSVCPChangeLock keeps the lookup, the use of idx and the replacement
            // together for any caller that takes the same lock; idx is only meaningful while the
            // lock is held.
            lock (_ALSVCPChangeLock) //方案三需求，需要对AllALSConfig加锁
            {
                // The serial number goes to the log only as a hash from
                // CommonFunctions.SensitiveDataStringHash.
                _logs.DebugMsg("[DisplayMangerPlugin] UpdateALSFeatureByValue AllALSConfig " + monitorInfos.edid.ModelName + " HASH:" + CommonFunctions.SensitiveDataStringHash(monitorInfos.edid.SerialNumber));
                ALSConfig config = new ALSConfig();
                ALSConfig resultConfig = null;
                int idx;
                idx = AllALSConfig.FindIndex(x => x.Edid.Equals(monitorInfos.edid));
                if (idx >= 0) {
                    resultConfig = AllALSConfig[idx];
                }
                _logs.DebugMsg($"[DisplayMangerPlugin] UpdateALSFeatureByValue {monitorInfos.edid.ModelName} , idx = {idx.ToString()}, AllALSConfig.Count = {AllALSConfig.Count.ToString()}");
                // Both branches start from the same decoded flags. Example: 0x52 gives bits 0-1 =
                // 2 (auto brightness on), bit 4 set (auto color temp on) and bit 5 clear (primary
                // sync off).
                ParseBitDefineToAlsObject(value, ref config);
                ParseMonitorInfo(monitorInfos, ref config);
                _logs.DebugMsg($"[DisplayMangerPlugin] UpdateALSFeatureByValue {monitorInfos.edid.ModelName} , idx = {idx.ToString()}, AllALSConfig.Count = {AllALSConfig.Count.ToString()}");
                _logs.DebugMsg($"[DisplayMangerPlugin] UpdateALSFeatureByValue ModelName {config.Edid.ModelName}, AllValue {config.AllValue}, isAutoBrightness {config.isAutoBrightness}, isAutoColorTemp {config.isAutoColorTemp}, isPrimaryMonitorSync {config.isPrimaryMonitorSync}");
                if (resultConfig == null)
                {
                    // New entries get their support level from the capability string. At level 1,
                    // GetALSupport also clears the isPrimaryMonitorSync just decoded from the
                    // value.
                    GetALSupport(monitorInfos, ref config);
                    ParseMonitorInfo(monitorInfos, ref config);
                    AllALSConfig.Add(config);
                    _logs.DebugMsg("[DisplayMangerPlugin] UpdateALSFeatureValue " + monitorInfos.edid.ModelName + ",  alsConfig == null ... out");
                    resultConfig = config;
                }
                else
                {
                    // The support level detected when the entry was created is saved here and
                    // restored after copyByType. The replacement keeps it even though the fresh
                    // config never had isSupportALS set on this path.
                    int isSupportallValue = resultConfig.isSupportALS;
                    // resultConfig is overwritten through out, so the object stored at idx is
                    // whatever copyByType produces from config.
                    config.copyByType(ALSFeatureQueryType.QUERY_CP_SUPPORTSALS, config, out resultConfig);
                    resultConfig.isSupportALS = isSupportallValue;
                    AllALSConfig[idx] = resultConfig;
                    _logs.DebugMsg("[DisplayMangerPlugin] UpdateALSFeatureValue " + monitorInfos.edid.ModelName + ",  alsConfig != null ... out");
                }

                // Returns the list's entry for this monitor: either the appended config or the
                // object now stored at idx.
                return resultConfig;
            }
        }
         //获取是否支持ALS
        private void GetALSupport(MonitorInfo monitorInfos, ref ALSConfig param)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into GetALSupport ...");
            // These are plain substring tests on the whole capability string, so "66" found
            // anywhere passes. The first matching pair wins, so a string that holds both pairs
            // gets level 2. No VCP read happens here.
            if (monitorInfos.CapabilityString.Contains("66"))
            {
                if (monitorInfos.CapabilityString.Contains("00F2") || monitorInfos.CapabilityString.Contains("0F02"))
                {
                    param.isSupportALS = 2;
                }
                else if (monitorInfos.CapabilityString.Contains("00D2") || monitorInfos.CapabilityString.Contains("0D02"))
                {
                    // Level 1 also clears isPrimaryMonitorSync. This matters when the caller has
                    // already decoded flags into param, as UpdateALSFeatureByValue does.
                    param.isPrimaryMonitorSync = false;
                    param.isSupportALS = 1;
                }
                else
                {
                    param.isSupportALS = 0;
                }
            }
            else
            {
                param.isSupportALS = 0;
                _logs.DebugMsg("[DisplayMangerPlugin] not support ALS from " + monitorInfos.edid.ModelName);
            }
            // result is true on every path, so result alone cannot tell an unsupported monitor
            // apart; isSupportALS 0 carries that information.
            param.result = true;
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature leave GetALSupport ");
        }
        /// <summary>
        /// ALSMMS
        /// </summary>
        /// <param name="monitorInfos"></param>
        /// <param name="param"></param>
        private void GetALSMMS(MonitorInfo monitorInfos, ref ALSConfig param)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into GetALSMMS ...");
            var objgetvcp = new ObjGetVCP();
            // Reads VCP 0xEF and blocks on .Result until the read finishes. The ObjGetVCP created
            // just before is replaced at once.
            objgetvcp = GetVCPCapability(monitorInfos, 0xEF).Result;
            if (objgetvcp != null && objgetvcp.result)
            {
                // Convert.ToBoolean maps any nonzero number to true, so only 0 reads as off.
                param.isMMSEnable = Convert.ToBoolean(objgetvcp.value);
                param.result = objgetvcp.result;
            }
            else
            {
                param.result = false;
            }
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature leave GetALSMMS ");

        }
        private void SetALSMMS(MonitorInfo monitorInfos, ref ALSConfig param, string value)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into SetALSMMS ...");
            // Without an "EF" key in the capability dictionary nothing is written, and
            // param.result keeps the value it had before the call.
            if (monitorInfos.CapabilityDic.ContainsKey("EF"))
            {
                // StrConvertUint turns the string into the raw value written to 0xEF. The cached
                // flag changes only after the write reports success.
                if (SetVCPCapability(monitorInfos, 0xEF, StrConvertUint(value)).Result)
                {
                    param.isMMSEnable = StrConvertOnOff(value);
                    param.result = true;
                }
                else
                {
                    param.result = false;
                }
            }

            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature leave SetALSMMS ");
        }
        /// <summary>
        /// ALS Primary
        /// </summary>
        /// <param name="monitorInfos"></param>
        /// <param name="param"></param>
        private void GetALSPrimaryMS(MonitorInfo monitorInfos, ref ALSConfig param)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into GetALSPrimaryMS ...");
            var objgetvcp = new ObjGetVCP();
            // Feature 0x66 packs several ALS settings into one word. Only bit 5 (mask 0x20) is
            // read here: 0x52 gives false and 0x72 gives true.
            objgetvcp = GetVCPCapability(monitorInfos, 0x66).Result;
            if (objgetvcp != null && objgetvcp.result)
            {
                //判断 value
                param.isPrimaryMonitorSync = (((UInt32)objgetvcp.value & 1U << 5) != 0);
                param.result = objgetvcp.result;
            }
            else
            {
                param.result = false;
            }
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature leave GetSetALSFeatureMMS ");
        }
        /// <summary>
        /// 设置primary monitor sync vcp值
        /// </summary>
        private void SetALSPrimaryMS(MonitorInfo monitorInfos, ref ALSConfig param, string value)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into SetALPrimaryMS ...");

            Trace.WriteLine("[DisplayMangerPlugin] ALSFeature into SetALPrimaryMS ... " + monitorInfos.edid.ModelName + "...value = " + value);

            var objgetvcp = new ObjGetVCP();
            // The gate is the parsed capability dictionary, not the raw string that GetALSupport
            // searches. Without the key the method writes nothing and leaves result unchanged.
            if (monitorInfos.CapabilityDic.ContainsKey("66"))
            {
                // Read-modify-write: the current 0x66 word is read first so SetBitValue can change
                // bit 5 alone. The brightness, color temp and level bits are written back
                // unchanged.
                objgetvcp = GetVCPCapability(monitorInfos, 0x66).Result;

                if (objgetvcp != null && objgetvcp.result)
                {
                    //设置值
                    var vcpvaluenum = SetBitValue((UInt32)objgetvcp.value, 5, (int)StrConvertUint(value));
                    // param changes only after the monitor accepts the write. A failed read or
                    // write sets result to false and leaves the flag as it was.
                    if (SetVCPCapability(monitorInfos, 0x66, vcpvaluenum).Result)
                    {
                        param.isPrimaryMonitorSync = StrConvertOnOff(value);
                        param.result = true;

                    }
                    else
                    {
                        param.result = false;
                    }
                }
                else
                {
                    param.result = false;
                }
            }
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature leave SetALPrimaryMS ");

        }

        /// <summary>
        /// ALS AutoColorTemp vcp值
        /// </summary>
        private void GetALSAutoColorTemp(MonitorInfo monitorInfos, ref ALSConfig param)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into GetALSAutoColorTemp ...");
            var objgetvcp = new ObjGetVCP();
            // Only bit 4 (mask 0x10) of the 0x66 word decides auto color temp, so 0x52 gives true
            // and 0x22 gives false.
            objgetvcp = GetVCPCapability(monitorInfos, 0x66).Result;
            if (objgetvcp != null && objgetvcp.result)
            {
                //判断 value
                param.isAutoColorTemp = (((UInt32)objgetvcp.value & 1U << 4) != 0);

                param.result = objgetvcp.result;
            }
            else
            {
                param.result = false;
            }
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature leave GetALSAutoColorTemp ");
        }

        /// <summary>
        /// 设置AutoColorTemp vcp值
        /// </summary>
        private void SetALSAutoColorTemp(MonitorInfo monitorInfos, ref ALSConfig param, string value)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into SetALSAutoColorTemp ...");
            var objgetvcp = new ObjGetVCP();
            // Without a "66" key nothing is read or written, and param.result is left as it was.
            if (monitorInfos.CapabilityDic.ContainsKey("66"))
            {
                objgetvcp = GetVCPCapability(monitorInfos, 0x66).Result;

                if (objgetvcp != null && objgetvcp.result)
                {
                    //设置值
                    var vcpvaluenum = SetBitValue((UInt32)objgetvcp.value, 4, (int)StrConvertUint(value));
                    // The written word differs from the one just read only in bit 4, which
                    // SetBitValue sets from StrConvertUint(value).
                    if (SetVCPCapability(monitorInfos, 0x66, vcpvaluenum).Result)
                    {
                        param.isAutoColorTemp = StrConvertOnOff(value);
                        param.result = true;

                    }
                    else
                    {
                        param.result = false;
                    }
                }
                else
                {
                    param.result = false;
                }
            }
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature leave SetALSAutoColorTemp ");
        }
        /// <summary>
        /// ALS GetALSAutoBrightness vcp值
        /// </summary>
        private void GetALSAutoBrightness(MonitorInfo monitorInfos, ref ALSConfig param)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into GetALSAutoBrightness ...");
            var objgetvcp = new ObjGetVCP();
            objgetvcp = GetVCPCapability(monitorInfos, 0x66).Result;
            if (objgetvcp != null && objgetvcp.result)
            {
                uint vcp_code = GetBitsValue((UInt32)objgetvcp.value, 0);  // 获取低2位（b0-b1）
                // Only code 1 in bits 0-1 means off; 0, 2 and 3 all read as on. Example: the word
                // 0x51 has code 1, so auto brightness is off.
                param.isAutoBrightness = !(vcp_code == 1U);
                param.result = objgetvcp.result;
            }
            else
            {
                param.result = false;
            }
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature leave GetALSAutoBrightness ");
        }

        /// <summary>
        /// SetALSAutoBrightness vcp值
        /// </summary>
        private void SetALSAutoBrightness(MonitorInfo monitorInfos, ref ALSConfig param, string value)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into SetALSAutoBrightness ...");
            var objgetvcp = new ObjGetVCP();
            if (monitorInfos.CapabilityDic.ContainsKey("66"))//Auto Brightness
            {
                objgetvcp = GetVCPCapability(monitorInfos, 0x66).Result;

                if (objgetvcp != null && objgetvcp.result)
                {
                    UInt32 vcpvaluenum;
                    //设置值
                    if (string.Equals(value, "ON", StringComparison.OrdinalIgnoreCase))
                    {
                        // "ON", compared case-insensitively, writes code 2 into the field at bit
                        // 0. Any other string, not only "OFF", writes code 1, the one code that
                        // GetALSAutoBrightness reads as off.
                        vcpvaluenum = SetBitsValue((UInt32)objgetvcp.value, 0, 2);
                    }
                    else
                    {
                        vcpvaluenum = SetBitsValue((UInt32)objgetvcp.value, 0, 1);
                    }
                    if (SetVCPCapability(monitorInfos, 0x66, vcpvaluenum).Result)
                    {
                        // The cached flag comes from StrConvertOnOff(value), not from the bits
                        // that were written.
                        param.isAutoBrightness = StrConvertOnOff(value);
                        param.result = true;
                    }
                    else
                    {
                        param.result = false;
                    }
                }
                else
                {
                    param.result = false;
                }
            }
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature leave SetALSAutoBrightness ");
        }

        /// <summary>
        /// ALSAutoBrightness 桥柱(0-2)vcp值
        /// </summary>
        private void GetALSAutoBrightnessRangeLevel(MonitorInfo monitorInfos, ref ALSConfig param)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into GetALSAutoBrightness ...");
            var objgetvcp = new ObjGetVCP();
            var ALSWidgightList = new List<AutoBrightnessRangeLevel>();
            var tmepWidgights = new AutoBrightnessRangeLevel();
            objgetvcp = GetVCPCapability(monitorInfos, 0x66).Result;
            if (objgetvcp != null && objgetvcp.result)
            {
                // The level field starts at bit 6. Values 0, 1 and 2 get a name; any other value
                // keeps level_value but leaves level_name unset.
                tmepWidgights.level_value = GetBitsValue((UInt32)objgetvcp.value, 6);
                switch (tmepWidgights.level_value)
                {
                    case 0:
                        tmepWidgights.level_name = "Low";
                        break;
                    case 1:
                        tmepWidgights.level_name = "Mid";
                        break;
                    case 2:
                        tmepWidgights.level_name = "High";
                        break;
                }
                // Each call stores a new AutoBrightnessRangeLevel object. Entries that shared the
                // previous object, as SynchronizeALSFeatureValue makes them do, keep the old one.
                param.AutoBrightnessRangeLevel = tmepWidgights;
                param.result = objgetvcp.result;
            }
            else
            {
                param.result = false;
            }
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature leave GetALSAutoBrightness ");

        }

        private void SetALSAutoBrightnessRangeLevel(MonitorInfo monitorInfos, ref ALSConfig param, string value)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into SetALSAutoBrightnessRangeLevel ...");
            var objgetvcp = new ObjGetVCP();
            var ALSWidgightList = new List<AutoBrightnessRangeLevel>();

            var tmepWidgights = new AutoBrightnessRangeLevel();

            if (monitorInfos.CapabilityDic.ContainsKey("66"))//Auto Brightness
            {
                objgetvcp = GetVCPCapability(monitorInfos, 0x66).Result;

                // value must parse as an integer. int.Parse throws on anything else, and with no
                // catch here the exception reaches the caller after the read but before any write.
                if (objgetvcp != null && objgetvcp.result)
                {
                    //设置值
                    var vcpvaluenum = SetBitsValue((UInt32)objgetvcp.value, 6, int.Parse(value));
                    if (SetVCPCapability(monitorInfos, 0x66, vcpvaluenum).Result)
                    {
                        // After a successful write level_value and level_name are filled in. A
                        // value other than "0", "1" or "2" leaves the name unset.
                        tmepWidgights.level_value = GetBitsValue(vcpvaluenum, 6);
                        switch (value)
                        {
                            case "0":
                                tmepWidgights.level_name = "Low";
                                break;
                            case "1":
                                tmepWidgights.level_name = "Mid";
                                break;
                            case "2":
                                tmepWidgights.level_name = "High";
                                break;
                        }

                        param.AutoBrightnessRangeLevel = tmepWidgights;
                        param.result = true;
                    }
                    else
                    {
                        param.result = false;
                    }
                }
                else
                {
                    param.result = false;
                }
            }
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature leave SetALSAutoBrightnessRangeLevel ");

        }

        /// <summary>
        /// 获取所有Als Feature
        /// </summary>
        private void GetALSAll(MonitorInfo monitorInfos, ref ALSConfig param)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature into GetALSAll ...");
            var objgetvcp = new ObjGetVCP();

            // Without "66" in the capability string no read is made. The default-constructed
            // ObjGetVCP is tested below instead, so its result decides the outcome.
            if (monitorInfos.CapabilityString.Contains("66"))
            {
                objgetvcp = GetVCPCapability(monitorInfos, 0x66).Result;
            }

            if (objgetvcp != null && objgetvcp.result)
            {
                // On success param receives both the decoded flags and the identity fields, so
                // UpdateALSFeatureValue can add it to AllALSConfig directly.
                ParseBitDefineToAlsObject((UInt32)objgetvcp.value, param: ref param);
                ParseMonitorInfo(monitorInfos, param: ref param);

                param.result = objgetvcp.result;
            }
            else
            {
                param.result = false;
            }
            _logs.DebugMsg("[DisplayMangerPlugin] ALSFeature leave GetALSAll ");

        }

        /// <summary>
        /// Decodes a full 0x66 word into param. AllValue keeps the raw word. Bits 0-1 give auto
        /// brightness, off only for code 1. Bit 4 gives auto color temp, bit 5 primary monitor
        /// sync, and the field at bit 6 the range level. Example: 0x72 gives auto brightness on
        /// (code 2), color temp on and primary sync on. A new AutoBrightnessRangeLevel replaces any
        /// earlier one.
        /// </summary>
        private void ParseBitDefineToAlsObject(UInt32 vcp_value, ref ALSConfig param)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ParseBitDefineToAlsObject ... in ");
            var widget = new AutoBrightnessRangeLevel();
            
            UInt32 vcp_code = GetBitsValue(vcp_value, 0);  // 获取低2位（b0-b1）
            param.AllValue = vcp_value;
            param.isAutoBrightness = !(vcp_code == 1U);
            param.isAutoColorTemp = ((vcp_value & (1U << 4)) != 0);
            param.isPrimaryMonitorSync = ((vcp_value & (1U << 5)) != 0);
            
           

            widget.level_value = GetBitsValue(vcp_value, 6);

            // Uses the same names as GetALSAutoBrightnessRangeLevel. An out-of-range level leaves
            // level_name unset, both in param and in the log line below.
            switch (widget.level_value)
            {
                case 0:
                    widget.level_name = "Low";
                    break;
                case 1:
                    widget.level_name = "Mid";
                    break;
                case 2:
                    widget.level_name = "High";
                    break;
            }

            param.AutoBrightnessRangeLevel = widget;
            _logs.DebugMsg($"[DisplayMangerPlugin] ParseBitDefineToAlsObject param = vcp_value {vcp_value.ToString()}, isAutoBrightness {param.isAutoBrightness.ToString()}, isAutoColorTemp {param.isAutoColorTemp.ToString()}, isPrimaryMonitorSync {param.isPrimaryMonitorSync.ToString()}, level_name {widget.level_name}  ");

            _logs.DebugMsg("[DisplayMangerPlugin] ParseBitDefineToAlsObject ... out ");
        }

       /// <summary>
       /// Copies the identity fields from the MonitorInfo into param. Edid must be set before an
       /// entry is added, because every Edid-based lookup in this class matches on it, and
       /// ModelName feeds the lookup in UpdateImportAlsValueAsync. CapDict is what the setters'
       /// capability checks rely on through MoInfo's dictionary.
       /// </summary>
       private void ParseMonitorInfo(MonitorInfo moinfo, ref ALSConfig param)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] ParseMonitorInfo ... in ");
            param.MoInfo = moinfo;
            param.ModelName = moinfo.edid.ModelName;
            param.serialNumber = moinfo.edid.SerialNumber;
            param.CapDict = moinfo.CapabilityDic;
            param.Edid = moinfo.edid;
            param.DisplayName = moinfo.DisplayName;
            _logs.DebugMsg("[DisplayMangerPlugin] ParseMonitorInfo ... out ");
        }

    }

}
