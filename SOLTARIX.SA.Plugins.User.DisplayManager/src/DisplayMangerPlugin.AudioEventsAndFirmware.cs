/*
 * Reads monitor settings over VCP, reports audio setting changes and checks displays for firmware
 * updates. GetCurrentAudioParam fills a gaming properties object from several current-value
 * queries. While it reads, it raises MonitoraAudioChangeEventByPass, so
 * AudioChangeEventHandleAsync ignores VCP change notifications caused by those reads. The firmware
 * path runs GetDisplayFWMetadata, which downloads and verifies a version manifest and caches it in
 * _DisplayMetadatData. CheckDisplayFWUInfo then matches connected monitors to manifest entries by
 * model name and keeps those whose firmware number is lower than the manifest's. The cache methods
 * near the end pass monitor data to _displayDataManger.
 */
namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    using Torritix.Client.Framework.Common.Annotations;
    using Torritix.Client.Framework.Interfaces;
    using System.Management;
    using Torritix.Client.Framework.Common;
    using Torritix.Client.Framework.Common.Extensions;
    using SOLTARIX.SA.Common;
    using VcpCore.Common;
    using VcpCore.Interfaces;
    using System.Reflection;
    using System.Dynamic;
    using System.Text.Json;
    using SOLTARIX.SA.Common.Method;
    using SOLTARIX.SA.Common.Settings;
    using System.Text.Json.Serialization;
    using SOLTARIX.SA.Common.MonitorAudio;

    public partial class DisplayMangerPlugin : BaseAgentPlugin, IDisplayService, IInputSource
    {
        /// <summary>
        /// 取得Gaming顯示目前的設定
        /// </summary>
        /// <param name="monitorInfo">MonitorInfo 類型物件</param>
        /// <param name="gamingDisplayPropertiesInfo">GamingDisplayPropertiesInfo 類型物件</param>
        /// <returns>bool值 若true則取得Gaming顯示目前的設定</returns>
        private bool GetCurrentAudioParam(MonitorInfo monitorInfo, ref GamingDisplayPropertiesInfo gamingDisplayPropertiesInfo)
        {
            _logs.DebugMsg(nameof(DisplayMangerPlugin), "Start", nameof(GetCurrentAudioParam));
            // Raised before the reads so that VCP change notifications they trigger are dropped by
            // AudioChangeEventHandleAsync. The catch swallows exceptions, so the flag is lowered
            // again below whether or not a read failed.
            MonitoraAudioChangeEventByPass = true;
            bool ret = false;
            try
            {
                // Each query gets true and is blocked on with .Result. A failing query surfaces as
                // an exception that jumps straight to the catch, leaving ret false and the
                // remaining fields at their previous values.
                gamingDisplayPropertiesInfo.Current_GameEnhancementMode = GetCurrentGame_EnhancementMode(monitorInfo, true).Result;
                gamingDisplayPropertiesInfo.Current_ResponseTime = GetCurrentGaming_ResponseTime(monitorInfo, true).Result;
                gamingDisplayPropertiesInfo.Current_DarkStabilizer = GetCurrentGaming_DarkStabilizer(monitorInfo, true).Result;
                gamingDisplayPropertiesInfo.Current_HDRType = GetCurrentGaming_HDRType(monitorInfo, true).Result;
                gamingDisplayPropertiesInfo.Current_DualResolutionType = GetCurrentGaming_DualResolutionType(monitorInfo, true).Result;
                gamingDisplayPropertiesInfo.Current_VisionEngineType = GetCurrentGaming_VisionEngineType(monitorInfo, true).Result;

                // The vision engine list is parsed only for model names containing an uppercase G
                // that also carry a capability string. Other models go straight to the
                // enable-state query below.
                if (monitorInfo.modelName.Contains("G") && (!string.IsNullOrEmpty(monitorInfo.CapabilityString)))
                {
                    string[] splitstring_supported;

                    // The text must contain "EC(" exactly once, giving two parts. With no
                    // occurrence there is one part, and with several there are more, and in both
                    // cases the parse is skipped.
                    splitstring_supported = monitorInfo.CapabilityString.Split("EC(", StringSplitOptions.None);
                    if (splitstring_supported.Length == 2)
                    {
                        // Keeps the text up to the first closing parenthesis and splits it on
                        // single spaces. Example: "EC(01 03 )" gives the tokens "01", "03" and an
                        // empty one, and the empty token is skipped below.
                        splitstring_supported = splitstring_supported[1].Split(")", StringSplitOptions.None);
                        splitstring_supported = splitstring_supported[0].Split(" ", StringSplitOptions.None);
                        foreach (string one in splitstring_supported)
                        {
                            if (!string.IsNullOrEmpty(one))
                            {
                                // Tokens are parsed as hexadecimal, so "1A" becomes 26 and is kept
                                // only if 26 is a defined Gaming_VisionEngineType value. A token
                                // that is not hex throws FormatException, which ends the whole
                                // method through the catch with ret false.
                                uint gain = Convert.ToUInt32(one, 16);
                                if (Enum.IsDefined(typeof(Gaming_VisionEngineType), (int)gain))
                                {
                                    gamingDisplayPropertiesInfo.IsSupported_VisionEngineType = true;
                                    gamingDisplayPropertiesInfo.Supported_VisionEngineType.Add((Gaming_VisionEngineType)gain);
                                }
                            }
                        }
                        // 紀錄Current_VisionEngineType 有哪幾個開關設定
                        gamingDisplayPropertiesInfo.IsEnable_VisionEngineType = new bool[gamingDisplayPropertiesInfo.Supported_VisionEngineType.Count];
                    }
                }
                // Runs for every model, including those that skipped the capability parse. It
                // replaces the array allocated above with the query's result.
                gamingDisplayPropertiesInfo.IsEnable_VisionEngineType = GetCurrentGaming_VisionEngineEnableType(monitorInfo, gamingDisplayPropertiesInfo, true).Result;
                ret = true;


            }
            catch (Exception ex)
            {
                _logs.DebugMsg(nameof(DisplayMangerPlugin), $"Error : {ex.ToString()}", nameof(GetCurrentAudioParam));
            }


            MonitoraAudioChangeEventByPass = false;
            _logs.DebugMsg(nameof(DisplayMangerPlugin), $"Done:Result {ret}", nameof(GetCurrentAudioParam));
            return ret;
        }
        /// <summary>
        /// Static, so every instance of the plugin shares one list, which starts empty.
        /// </summary>
        private static List<ALSConfig>? allALSConfig = new List<ALSConfig>();
        /// <summary>
        /// Handles one VCP change notification and does nothing when either bypass flag is set or
        /// the code is not 62, 63, 69, 94 or 8D. Codes are compared as exact strings, so a
        /// lowercase "8d" is not matched. For a matching code it re-reads only that setting and
        /// raises MonitorAudioChangeEvent with a MonitorAudioInfo. Only the matching support flag
        /// and current value are filled in that object.
        /// </summary>
        private async Task AudioChangeEventHandleAsync(VCPchangedEventArgs vcpchangedEventArgs)
        {
            _logs.DebugMsg(nameof(DisplayMangerPlugin), "Start", nameof(AudioChangeEventHandleAsync));
            // Both flags must be clear. GetCurrentAudioParam holds MonitoraAudioChangeEventByPass
            // for the duration of its own reads.
            if ((MonitoraAudioChangeEventByPass == false) && (MonitoraAudioChangeEventVolumeByPass == false))
            {
                if ((vcpchangedEventArgs.vcpcode == "62") || (vcpchangedEventArgs.vcpcode == "63")
                   || (vcpchangedEventArgs.vcpcode == "69") || (vcpchangedEventArgs.vcpcode == "94") || (vcpchangedEventArgs.vcpcode == "8D"))
                {
                    _logs.DebugMsg(nameof(DisplayMangerPlugin), "VcpchangedEventArgs.vcpcode is " + vcpchangedEventArgs.vcpcode, nameof(AudioChangeEventHandleAsync));
                    MonitorAudioInfo monitorAudioInfo = new MonitorAudioInfo();
                    switch (vcpchangedEventArgs.vcpcode)
                    {
                        case "62":
                            AudioVolumeInfo AudioVolume = null;
                            // The support flag is set just before it is tested, so the read always
                            // runs. Each getter here gets false, unlike the true passed in
                            // GetCurrentAudioParam.
                            monitorAudioInfo.IsSupports_SpeakerVolume = true;
                            if (monitorAudioInfo.IsSupports_SpeakerVolume)
                            {
                                AudioVolume = await GetCurrentSpeakerVolume(vcpchangedEventArgs.monitor, false);
                            }
                            // A null read leaves Current_AudioVolume at its default, and the event
                            // still fires with only the support flag set.
                            if (AudioVolume != null)
                            {
                                monitorAudioInfo.Current_AudioVolume = AudioVolume;
                            }
                            break;
                        case "63":
                            monitorAudioInfo.IsSupports_AudioSource = true;
                            if (monitorAudioInfo.IsSupports_AudioSource)
                            {
                                AudioSource? AudioSource = null;
                                AudioSource = await GetCurrentAudioSource(vcpchangedEventArgs.monitor, false);
                                if (AudioSource != null)
                                {
                                    // The cast unwraps the nullable value, which is known to be
                                    // non-null here. A null read leaves Current_AudioSource at its
                                    // default.
                                    monitorAudioInfo.Current_AudioSource = (AudioSource)AudioSource;
                                }
                            }

                            break;
                        case "69":
                            monitorAudioInfo.IsSupported_AudioProfiles = true;
                            
                            if (monitorAudioInfo.IsSupported_AudioProfiles)
                            {
                                AudioProfiles? AudioProfile = null;
                                AudioProfile = await GetCurrentAudioProfiles(vcpchangedEventArgs.monitor, false);
                                if (AudioProfile != null)
                                {
                                    monitorAudioInfo.Current_AudioProfiles = (AudioProfiles)AudioProfile;
                                }
                            }

                            break;
                        case "8D":
                            AudioMicInfo AudioMic = null;
                            monitorAudioInfo.IsSupports_MicControl = true;
                            if (monitorAudioInfo.IsSupports_MicControl)
                            {
                                AudioMic = await GetCurrentMicControl(vcpchangedEventArgs.monitor, false);
                            }
                            if (AudioMic != null)
                            {
                                monitorAudioInfo.Current_AudioMic = AudioMic;
                            }
                            break;
                        case "94":
                            monitorAudioInfo.IsSupports_AudioProcessor = true;
                            if (monitorAudioInfo.IsSupports_AudioProcessor)
                            {
                                AudioProcessor? AudioProcessorEnable = null;
                                AudioProcessorEnable = await GetCurrentAudioProcessor(vcpchangedEventArgs.monitor, false);
                                if (AudioProcessorEnable != null)
                                {
                                    // As with the other cases, a null read still lets the event
                                    // fire, carrying only IsSupports_AudioProcessor.
                                    monitorAudioInfo.Current_AudioProcessorEnable = (AudioProcessor)AudioProcessorEnable;
                                }
                            }

                            break;
                    }
                    

                    // Copied to a local so that the null check and the call see the same delegate
                    // even if a handler unsubscribes in between. The returned work is not awaited,
                    // so this method does not wait on the handlers.
                    EventHandler<MonitorAudioInfo>? eventHandler = MonitorAudioChangeEvent;
                    eventHandler?.AsyncFireAndForget(this, monitorAudioInfo, CancellationToken.None);
                }
            }
            _logs.DebugMsg(nameof(DisplayMangerPlugin), "[VCP to UI] AudioChangeEventHandleAsync Done", nameof(AudioChangeEventHandleAsync));
        }

        /// <summary>
        /// Get the latest display firmware information
        /// </summary>
        /// <param name="settingsPlugin">ISettingsManagerDev type object</param>
        /// <returns></returns>
        public Task<DisplayUpdateHelper> GetDisplayFWUpdate(bool isSkipCA, ISettingsManagerDev settingsPlugin)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWUpdate start");
            DisplayUpdateHelper displayUpdateHelper = new DisplayUpdateHelper();
            _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWUpdate GetDisplayFWMetadata go");
            // Passes reScan false, so a cached manifest is reused unless the server URL has
            // changed. All work runs synchronously, and the result is only wrapped by
            // Task.FromResult.
            var reschedule_data = GetDisplayFWMetadata(isSkipCA, settingsPlugin, false);
            _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWUpdate GetDisplayFWMetadata done");
            _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWUpdate CheckDisplayFWUInfo go");
            displayUpdateHelper = CheckDisplayFWUInfo(reschedule_data);
            _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWUpdate CheckDisplayFWUInfo done");
            _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWUpdate done");
            return Task.FromResult(displayUpdateHelper);
        }

        /// <summary>
        /// Forces a fresh download and verification, which refreshes _DisplayMetadatData, and
        /// discards the returned dictionary. settingsPlugin may be null, in which case
        /// GetDisplayFWMetadata falls back to the built-in hash list.
        /// </summary>
        public Task TriggerUpdateDisplayMetadata(bool isSkipCA, ISettingsManagerDev? settingsPlugin)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] TriggerUpdateDisplayMetadata start");
            GetDisplayFWMetadata(isSkipCA, settingsPlugin, true);
            _logs.DebugMsg("[DisplayMangerPlugin] TriggerUpdateDisplayMetadata done");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Get the latest display firmware metadata
        /// </summary>
        /// <param name="isSkipCA">bool type value</param>
        /// <param name="settingsPlugin">ISettingsManagerDev type object</param>
        /// <param name="reScan">Whether to rescan the latest firmware url</param>
        /// <returns>Dictionary type object</returns>
        private Dictionary<string, Display_Firmwares_item> GetDisplayFWMetadata(bool isSkipCA, ISettingsManagerDev settingsPlugin, bool reScan)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWMetadata start");
            // A server URL that differs from the last one seen forces a rescan, so a manifest
            // cached from another server is not reused. _TestURL is updated first, so the next
            // call compares against the new URL.
            if (!_TestURL.Equals(Download.GetTestServerURL()))
            {
                _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWMetadata _TestURL is not Equals");
                reScan = true;
                _TestURL = Download.GetTestServerURL();
            }
            string firmwareUrl = $"{Download.GetTestServerURL()}/Windows/Display/Firmware/";

            Dictionary<string, Display_Firmwares_item> jsonContentDeserializeObject = new Dictionary<string, Display_Firmwares_item>();
            // On a cache hit the same dictionary instance as _DisplayMetadatData is returned, not
            // a copy. An empty cached dictionary is not null, so it is also returned here.
            if (reScan == false && _DisplayMetadatData != null)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWMetadata no rescan");
                jsonContentDeserializeObject = _DisplayMetadatData;
                return jsonContentDeserializeObject;
            }

            // A failed certificate check returns an empty dictionary before the cache assignment
            // at the end. The previously cached manifest therefore stays in _DisplayMetadatData.
            if (!isSkipCA)
            {
                if (!new Common.Security.CertificateCheck(_logs).CheckURLCACertificate(firmwareUrl))
                {
                    _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWMetadata check CA fail");
                    return jsonContentDeserializeObject;
                }
            }
            else
            {
                _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWMetadata check CA is skip");
            }

            var monitors = GetMonitors().Result;
            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                    httpClient.DefaultRequestHeaders.UserAgent.ParseAdd("Torritix Display and Peripheral Agent " + SettingsAccess.QueryAppAccessInfo().Item1);
                    _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWMetadata get jsonContent");
                    // Allows 60 seconds. A timeout, a non-success status or any other failure is
                    // caught below and leaves the dictionary empty, and that empty dictionary is
                    // then stored as the cache.
                    httpClient.Timeout = TimeSpan.FromSeconds(60);
                    HttpResponseMessage getResult = httpClient.GetAsync(firmwareUrl + $"version_sha256.json").Result;
                    getResult.EnsureSuccessStatusCode();
                    string jsonContent = getResult.Content.ReadAsStringAsync().Result;
                    List <string> info_hash = new List<string>();
                    // Expected hashes come from the settings plugin when one is given. A null or
                    // empty list falls back to a new copy of InfoHash.Info_Hash.
                    if (settingsPlugin != null)
                    {
                        info_hash = settingsPlugin.GetInfos().Result;
                    }
                    if (info_hash == null || info_hash.Count == 0)
                    {
                        info_hash = new List<string> (InfoHash.Info_Hash);
                    }

                    string hashAlgoValue =string.Empty;
                    string fileName = string.Empty;

                    _logs.DebugMsg("GetDisplayFWMetadata json content check start");
                    // fileName receives the verified content that is deserialized below, not a
                    // path, and an empty result means verification failed. A non-empty
                    // hashAlgoValue reported through the ref parameter is passed back to the
                    // settings plugin with AddInfo.
                    fileName = SOLTARIXFileSecurity.VerifySOLTARIXMetadata(Log, jsonContent, info_hash, ref hashAlgoValue);

                    if (!string.IsNullOrEmpty(hashAlgoValue) && settingsPlugin != null)
                    {
                        settingsPlugin.AddInfo(hashAlgoValue);
                    }

                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // Keys are model names that CheckDisplayFWUInfo matches exactly against
                        // monitorInfo.modelName. Null options mean default System.Text.Json
                        // settings, so property names match case-sensitively.
                        jsonContentDeserializeObject = JsonSerializer.Deserialize<Dictionary<string, Display_Firmwares_item>>(fileName, (JsonSerializerOptions)null);


                    }
                    else
                    {
                        _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWMetadata json content check fail");
                    }
                }
                catch (Exception ex)
                {
                    _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWMetadata error " + ex.Message);
                }
            }


            // Stored even when empty. After a failed download, later calls without a rescan
            // therefore return the empty dictionary until a rescan or URL change replaces it.
            _DisplayMetadatData = jsonContentDeserializeObject;
            _logs.DebugMsg("[DisplayMangerPlugin] GetDisplayFWMetadata done");
            return jsonContentDeserializeObject;
        }

        /// <summary>
        /// Check the latest monitor firmware status from metadata file
        /// </summary>
        /// <param name="data">Dictionary type object</param>
        /// <returns>DisplayUpdateHelper type object</returns>
        private DisplayUpdateHelper CheckDisplayFWUInfo(Dictionary<string, Display_Firmwares_item> data)
        {
            _logs.DebugMsg("[DisplayMangerPlugin] CheckDisplayFWUInfo start");
            // Monitors are read synchronously. A monitor whose model name has no manifest entry is
            // skipped, and an exception anywhere ends the scan with whatever has been added so
            // far.
            var monitors = GetMonitors().Result;
            DisplayUpdateHelper displayUpdateHelper = new DisplayUpdateHelper();
            string firmwareUrl = $"{Download.GetTestServerURL()}/Windows/Display/Firmware/";
            try
            {
                if (data != null && data.Count > 0)
                {
                    Common.Method.Method method = new Common.Method.Method(_logs);
                    foreach (var monitorInfo in monitors)
                    {
                        // Find with Equals is an exact, case-sensitive match, the same rule as the
                        // ContainsKey check, and returns null when no key matches.
                        string modelName = data.Keys.ToList().Find(o => o.Equals(monitorInfo.modelName));
                        if (!string.IsNullOrEmpty(modelName) && (data.ContainsKey(modelName)))
                        {
                            // Copies the manifest entry field by field, so the per-monitor values
                            // set below do not change the shared entry held in
                            // _DisplayMetadatData. Two monitors of the same model therefore get
                            // separate items.
                            Display_Firmwares_item firmwares_item = new Display_Firmwares_item { id = data[modelName].id, url = data[modelName].url, TheLastVersion = data[modelName].TheLastVersion, SHA256 = data[modelName].SHA256, SHA512 = data[modelName].SHA512, Thumbprint = data[modelName].Thumbprint, SupportedPlatform = data[modelName].SupportedPlatform,fileName = data[modelName].fileName };
                            if (firmwares_item != null)
                            {
                                firmwares_item.id = modelName;
                                _logs.DebugMsg("[DisplayMangerPlugin] CheckDisplayFWUInfo model : " + modelName);
                                // A url containing the %2 placeholder has it replaced with a fixed
                                // download host. Any other url is treated as relative to the
                                // firmware folder, so "abc.bin" becomes the server URL followed by
                                // "/Windows/Display/Firmware/abc.bin".
                                if (firmwares_item.url.Contains("%2"))
                                {
                                    firmwares_item.url = firmwares_item.url.Replace("%2", "https://downloads.torritix.example");
                                }
                                else
                                {
                                    firmwares_item.url = firmwareUrl + firmwares_item.url;
                                }
                                // Per-monitor identity fields identify which display the item is
                                // for. A null monitorInfo.edid throws here, and the outer catch
                                // then ends the scan for all remaining monitors.
                                firmwares_item.CurrentVersion = monitorInfo.FwVersion;
                                firmwares_item.ServiceTag = monitorInfo.edid.ServiceTag;
                                firmwares_item.SupplierID = monitorInfo.SupplierID;
                                firmwares_item.D_Ctrl = monitorInfo.D_Ctrl;
                                firmwares_item.SerialNumber = monitorInfo.edid.SerialNumber;
                                firmwares_item.Connectivity = monitorInfo.inputCable;
                                if (firmwares_item.SupportedPlatform!=null)
                                {
                                    _logs.DebugMsg("[DisplayMangerPlugin] CheckDisplayFWUInfo firmwares_item.SupportedPlatform : " + firmwares_item.SupportedPlatform);
                                    // A null SupportedPlatform means no restriction. Otherwise the
                                    // comma-separated entries must contain the architecture string
                                    // exactly: "p1,p2" splits into "p1" and "p2", so a space after
                                    // a comma prevents a match.
                                    string currentPlatform = method.GetSystemArchitecture();
                                    var split = firmwares_item.SupportedPlatform.Split(",");
                                    _logs.DebugMsg("[DisplayMangerPlugin] currentPlatform : " + currentPlatform);
                                    if (!split.ToList().Contains(currentPlatform))
                                    {
                                        _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(CheckDisplayFWUInfo)} {firmwares_item.id} Platform no supported. currentPlatform:{currentPlatform} ");
                                        continue;
                                    }
                                   
                                }
                                if (!string.IsNullOrEmpty(data[modelName].UpdateTime))
                                {
                                    firmwares_item.UpdateTime = data[modelName].UpdateTime;
                                    _logs.DebugMsg("[DisplayMangerPlugin] CheckDisplayFWUInfo firmwares_item.UpdateTime : " + firmwares_item.UpdateTime);
                                }
                                else
                                {
                                    firmwares_item.UpdateTime = string.Empty;
                                    _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(CheckDisplayFWUInfo)} data[{modelName}].UpdateTime is null");
                                }

                                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(CheckDisplayFWUInfo)} firmwares_item.CurrentVersion is null or empty : {string.IsNullOrEmpty(firmwares_item.CurrentVersion)}");
                                _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(CheckDisplayFWUInfo)} firmwares_item.TheLastVersion is null or empty : {string.IsNullOrEmpty(firmwares_item.TheLastVersion)}");
                                if (!string.IsNullOrEmpty(firmwares_item.CurrentVersion) && !string.IsNullOrEmpty(firmwares_item.TheLastVersion))
                                {
                                    _logs.DebugMsg("[DisplayMangerPlugin] CheckDisplayFWUInfo firmwares_item.CurrentVersion : " + firmwares_item.CurrentVersion);
                                    _logs.DebugMsg("[DisplayMangerPlugin] CheckDisplayFWUInfo firmwares_item.TheLastVersion : " + firmwares_item.TheLastVersion);
                                    // These defaults apply only when a version string contains no
                                    // letter; -1 against 9999 never triggers an update.
                                    // int.TryParse sets 0 on failure, so a latest version ending
                                    // in a letter gives 0 and no update, while a current version
                                    // ending in a letter gives 0 and any positive newVersion wins.
                                    int newVersion = -1;
                                    int oldVersion = 9999;
                                    // Only the number after the last letter is compared, and
                                    // everything before it is ignored. Example: latest "M2T105"
                                    // gives 105 and current "M3T103" gives 103, so the item is
                                    // added even though the prefixes differ.
                                    for (int i = firmwares_item.TheLastVersion.Length - 1; i >= 0; i--)
                                    {
                                        if (Char.IsLetter(firmwares_item.TheLastVersion[i]))
                                        {
                                            int index = i + 1;
                                            int.TryParse(firmwares_item.TheLastVersion.Substring(index, firmwares_item.TheLastVersion.Length - index), out newVersion);
                                            break;
                                        }
                                    }
                                    for (int i = firmwares_item.CurrentVersion.Length - 1; i >= 0; i--)
                                    {
                                        if (Char.IsLetter(firmwares_item.CurrentVersion[i]))
                                        {
                                            int index = i + 1;
                                            int.TryParse(firmwares_item.CurrentVersion.Substring(index, firmwares_item.CurrentVersion.Length - index), out oldVersion);
                                            break;
                                        }
                                    }
                                    
                                    _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(CheckDisplayFWUInfo)} newVersion : {newVersion}");
                                    _logs.DebugMsg($"[DisplayMangerPlugin] {nameof(CheckDisplayFWUInfo)} oldVersion : {oldVersion}");
                                    // Strictly greater, so a monitor already on the latest number
                                    // is not listed.
                                    if (newVersion > oldVersion)
                                    {
                                        displayUpdateHelper.Firmwares.Add(firmwares_item);
                                    }


                                }
                            }
                        }
                    }
                    method = null;
                }
                else
                {
                    _logs.DebugMsg("[DisplayMangerPlugin] CheckDisplayFWUInfo json content check fail");
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("[DisplayMangerPlugin] CheckDisplayFWUInfo error " + ex.Message);
            }
            _logs.DebugMsg("[DisplayMangerPlugin] CheckDisplayFWUInfo done");
            return displayUpdateHelper;
        }

        /// <summary>
        /// Data caching mechanism is used to reduce the data query time of DDC to monitor
        /// </summary>
        /// <param name="monitorInfos">MonitorInfo type list</param>
        /// <returns></returns>
        public Task InitDisplayData(List<MonitorInfo> monitorInfos)
        {
            // A null list is ignored, and the cache is not touched.
            if (monitorInfos != null)
            {
                _displayDataManger.InitDisplayData(monitorInfos);
            }
            return Task.CompletedTask;
        }

        public Task SetVCPtoDisplayData(MonitorInfo monitorInfo, int vcpcode, int value)
        {
            if (monitorInfo != null)
            {
                // Only code 0xE9 is written into the cache. Any other code is accepted and
                // ignored, and the value is cast to uint, so a negative value wraps to a large
                // number.
                if (vcpcode == 0xE9)
                {
                    _displayDataManger.SetMonitorE9(monitorInfo, (uint)value);
                }
            }
            return Task.CompletedTask;
        }

        public Task<bool> ResetDisplayData(MonitorInfo monitorInfo, string reset)
        {
            return Task.FromResult(_displayDataManger.ResetDisplayData(monitorInfo, reset));
        }

        public enum log_type
        {
            info = 0,
            error = 1,
        }

        /// <summary>
        /// Runs the primary-monitor brightness and color temperature sync on a thread-pool task.
        /// The task is not awaited, so this method returns before the sync finishes, and failures
        /// are only logged inside the task.
        /// </summary>
        private async Task PeocessALSTriggerEvent(VCPchangedEventArgs e, MonitorInfo targetMonitor)
        {
            var task = Task.Run(async () =>
            {
                try
                {
                    // Blocks the pool thread until the sync completes. Both a false result and an
                    // exception are logged with log_type.info.
                    bool enableSyncPrimaryMonitorBrightnessAndColorTemp = SyncPrimaryMonitorBrightnessAndColorTemp(e.monitor, targetMonitor, e.vcpcode, e.value).Result;
                    if (enableSyncPrimaryMonitorBrightnessAndColorTemp == false)
                    {
                        WriteLog("[PeocessALSTriggerEvent] SyncPrimaryMonitorBrightnessAndColorTemp false ...", log_type.info);
                    }
                }
                catch (Exception ex)
                {
                    WriteLog("[PeocessALSTriggerEvent] show_VCPchangedEventArgs Sync Task Exception: " + ex.Message, log_type.info);
                }
            });
        }
    }
}
