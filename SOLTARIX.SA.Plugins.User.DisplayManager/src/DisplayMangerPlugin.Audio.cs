/*
 * Reads and writes a monitor's audio settings through VCP get and set calls on the codes 0x69,
 * 0x62, 0x8D, 0x63 and 0x94, and builds a MonitorAudioInfo summary from the monitor's capability
 * string. GetMonitoraAudio_SupportedList finds each code's parenthesized value list in that string
 * and sets support flags from the hex tokens it finds there. Only for a supported feature does it
 * call the matching GetCurrent method to read the live value. The getters return null when the
 * read fails or throws. The setters write through SetVCPCapability, and the speaker and mic
 * setters re-read the current state first so it can compute the raw value to write. Most of these
 * methods block on .Result and return an already completed task.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using SOLTARIX.SA.Common;
using SOLTARIX.SA.Common.MonitorAudio;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration.Assemblies;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics.SymbolStore;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Sources;
using System.Threading.Tasks.Dataflow;
using System.Transactions;
using System.Windows;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography.X509Certificates;
using VcpCore.Common;
using System.CodeDom.Compiler;
using VcpCore.Plugins;
using System.Diagnostics.Metrics;

#pragma warning disable CS8600
#pragma warning disable CS8601
#pragma warning disable CS8602
#pragma warning disable CS8618
#pragma warning disable CS8625
#pragma warning disable CS8629
#pragma warning disable CS8631
#pragma warning disable CS8670

namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    public partial class DisplayMangerPlugin : BaseAgentPlugin, Microsoft.IDisposableObservable, IDisplayService, IFrameworkPlugin, SOLTARIX.SA.Common.IInputSource
    {
        #region 公用方法

        /// <summary>
        /// Builds the full audio picture for one monitor in a fixed order: profiles, speaker
        /// volume, mic, audio source, then processor. Each section parses CapabilityString on its
        /// own and, when supported, issues one blocking VCP read. A failed read leaves that
        /// Current_ field at its default while the support flag stays set.
        /// </summary>
        public Task<MonitorAudioInfo> GetMonitoraAudio_SupportedList(MonitorInfo monitorInfo)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "GetMonitoraAudio_SupportedList");
            MonitorAudioInfo monitorAudioInfo = new MonitorAudioInfo();
            monitorAudioInfo.DisplayName = monitorInfo.DisplayName;

            #region AudioProfiles

            // The same array is reused by every section, and each section reassigns it before use.
            string[] ss = null;

            // Splitting on the literal "69(" gives exactly two parts only when the marker occurs
            // once. No occurrence gives one part and repeated occurrences give more, and in both
            // cases the whole section is skipped.
            ss = monitorInfo.CapabilityString.Split(@"69(");
            if (ss.Length == 2)
            {
                // Everything before the first ")" is the value list. For example, "69(01 0A)
                // 62(...)" yields "01 0A".
                ss = ss[1].Split(@")");
                _logs.DebugMsg("DisplayMangerPlugin", $" ss : {ss}", "GetMonitoraAudio_SupportedList");

                // Splitting on single spaces leaves empty entries where spaces are doubled, and
                // the IsNullOrEmpty check drops them. Each remaining token is read as hex, so "0A"
                // becomes 10 and is cast to AudioProfiles. A token that is not hex throws
                // FormatException, which is not caught in this method.
                ss = ss[0].Split(" ");
                foreach (string s in ss)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        uint temp = Convert.ToUInt32(s, 16);
                        monitorAudioInfo.Supported_AudioProfiles_List.Add((AudioProfiles)temp);
                        // Set only when at least one token parsed, so an empty list "69()" leaves
                        // profiles unsupported.
                        monitorAudioInfo.IsSupported_AudioProfiles = true;
                    }
                }
            }

            if (monitorAudioInfo.IsSupported_AudioProfiles)
            {
                // .Result blocks until the read finishes. GetCurrentAudioProfiles catches its own
                // exceptions and returns null instead, so only a non-null value is copied.
                var ret = GetCurrentAudioProfiles(monitorInfo, false).Result;
                if (ret.HasValue)
                {
                    monitorAudioInfo.Current_AudioProfiles = ret.Value;
                }
            }

            #endregion

            #region AudioVolume

            // Speaker volume has no token list. Support is decided purely by which substrings
            // appear in the "62(" section.
            ss = monitorInfo.CapabilityString.Split(@"62(");
            if (ss.Length == 2)
            {
                ss = ss[1].Split(@")");

                _logs.DebugMsg("DisplayMangerPlugin", $" ss : {ss}", "GetMonitoraAudio_SupportedList");

                if (!string.IsNullOrEmpty(ss[0]))
                {
                    // These are substring tests on the whole list text, not per token. For
                    // example, "00 FE FF" passes the first pair, and any list containing "80"
                    // anywhere, even inside a longer token, passes the second.
                    // GetCurrentSpeakerVolume uses the same two shapes to pick old or latest
                    // handling, so the two tests must be kept in step.
                    if ((ss[0].Contains("FF") && ss[0].Contains("FE")) || (ss[0].Contains("80") || ss[0].Contains("C080")))
                    {
                        _logs.DebugMsg("DisplayMangerPlugin", " ss[0] : " + ss[0], "GetMonitoraAudio_SupportedList");
                        monitorAudioInfo.IsSupports_SpeakerVolume = true;

                        // When the read fails or matches neither shape, the result is null and
                        // Current_AudioVolume is left unset.
                        var _retAudioVolumeInfo = GetCurrentSpeakerVolume(monitorInfo, false).Result;
                        if (_retAudioVolumeInfo != null)
                        {
                            monitorAudioInfo.Current_AudioVolume = _retAudioVolumeInfo;
                        }
                    }
                }
            }

            #endregion

            #region Mic

            // Mic support needs both "01" and "02" somewhere in the "8D(" list.
            // GetCurrentMicControl repeats this test as the first flag of its tuple.
            ss = monitorInfo.CapabilityString.Split(@"8D(");
            if (ss.Length == 2)
            {
                ss = ss[1].Split(@")");

                _logs.DebugMsg("DisplayMangerPlugin", $" ss : {ss}", "GetMonitoraAudio_SupportedList");

                if (!string.IsNullOrEmpty(ss[0]))
                {
                    if (ss[0].Contains("01") && ss[0].Contains("02"))
                    {
                        _logs.DebugMsg("DisplayMangerPlugin", " ss[0] : " + ss[0], "GetMonitoraAudio_SupportedList");
                        monitorAudioInfo.IsSupports_MicControl = true;

                        // A null result means the read failed or the "8D" list came back empty,
                        // and Current_AudioMic is then left unset.
                        var _retAudioMicInfo = GetCurrentMicControl(monitorInfo, false).Result;
                        if (_retAudioMicInfo != null)
                        {
                            monitorAudioInfo.Current_AudioMic = _retAudioMicInfo;
                        }
                    }
                }
            }

            #endregion

            #region AudioSource

            // One "63(" list feeds three separate outcomes: the selection flag, the PxP flag and
            // the parsed source list.
            ss = monitorInfo.CapabilityString.Split(@"63(");
            if (ss.Length == 2)
            {
                ss = ss[1].Split(@")");

                _logs.DebugMsg("DisplayMangerPlugin", $" ss : {ss}", "GetMonitoraAudio_SupportedList");

                if (!string.IsNullOrEmpty(ss[0]))
                {
                    // Source selection counts as supported when any of "FF", "FE" or "FD" occurs
                    // as a substring of the list.
                    if (ss[0].Contains("FF") || ss[0].Contains("FE") || ss[0].Contains("FD"))
                    {
                        monitorAudioInfo.IsSupports_AudioSourceSelection = true;
                    }
                }

                if (!string.IsNullOrEmpty(ss[0]))
                {
                    // PxP is reported only when one of "F1" to "F4" or "7F" is present and
                    // MonitorAudio_IsCY26 returns false. That check can force the flag off even
                    // when the tokens are there.
                    if (ss[0].Contains("F1") || ss[0].Contains("F2") || ss[0].Contains("F3") || ss[0].Contains("F4") || ss[0].Contains("7F"))
                    {
                        monitorAudioInfo.IsSupports_AudioSourcePxP = !monitorInfo.MonitorAudio_IsCY26();
                    }
                }
                
                // Every hex token is added to Supported_AudioSource_List, including the ones
                // matched by the substring tests above, so the list holds each value as the
                // monitor reported it.
                ss = ss[0].Split(" ");
                foreach (string s in ss)
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        uint temp = Convert.ToUInt32(s, 16);
                        monitorAudioInfo.Supported_AudioSource_List.Add((AudioSource)temp);
                        monitorAudioInfo.IsSupports_AudioSource = true;
                    }
                }
            }

            // The current source is read only when at least one token parsed. The selection and
            // PxP flags alone do not trigger a read.
            if (monitorAudioInfo.IsSupports_AudioSource)
            {
                var ret = GetCurrentAudioSource(monitorInfo, false).Result;

                if (ret.HasValue)
                {
                    monitorAudioInfo.Current_AudioSource = ret.Value;
                }
            }

            #endregion

            #region AudioProcessor

            // Processor support requires both "03" and "04" in the "94(" list, and the current
            // value is read only in that case.
            ss = monitorInfo.CapabilityString.Split(@"94(");
            if (ss.Length == 2)
            {
                ss = ss[1].Split(@")");

                _logs.DebugMsg("DisplayMangerPlugin", $" ss : {ss}", "GetMonitoraAudio_SupportedList");

                if (!string.IsNullOrEmpty(ss[0]))
                {
                    if (ss[0].Contains("03") && ss[0].Contains("04"))
                    {
                        _logs.DebugMsg("DisplayMangerPlugin", " ss[0] : " + ss[0], "GetMonitoraAudio_SupportedList");
                        monitorAudioInfo.IsSupports_AudioProcessor = true;

                        if (monitorAudioInfo.IsSupports_AudioProcessor)
                        {
                            var ret = GetCurrentAudioProcessor(monitorInfo, false).Result;
                            if (ret.HasValue)
                            {
                                monitorAudioInfo.Current_AudioProcessorEnable = ret.Value;
                            }
                        }
                    }
                }
            }

            #endregion

            _logs.DebugMsg("DisplayMangerPlugin", "Done", "GetMonitoraAudio_SupportedList");


            // All reads above have already completed by this point, so the returned task is
            // finished when the caller receives it.
            return Task.FromResult(monitorAudioInfo);
        }

        /// <summary>
        /// Reads code 0x69 through GetVCPCapability, blocking on .Result. It returns null when the
        /// reply reports failure or anything throws, so callers must treat null as unknown rather
        /// than as a profile.
        /// </summary>
        public Task<AudioProfiles?> GetCurrentAudioProfiles(MonitorInfo monitorInfo, bool reGet = false)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "GetCurrentAudioProfiles");
            AudioProfiles? audioProfiles = null;

            try
            {
                _logs.DebugMsg("DisplayMangerPlugin", "GetVCPCapability go", "GetCurrentAudioProfiles");
                ObjGetVCP objGetVCP = GetVCPCapability(monitorInfo, 0x69, default(Guid), 0, Priority.Normal, false).Result;
                _logs.DebugMsg("DisplayMangerPlugin", $"GetVCPCapability ObjGetVCP.result : {objGetVCP.result}", "GetCurrentAudioProfiles");

                if (objGetVCP.result)
                {
                    _logs.DebugMsg("DisplayMangerPlugin", $"GetVCPCapability ObjGetVCP.result : {(uint)objGetVCP.value}", "GetCurrentAudioProfiles");
                    // Whatever number the monitor reports is cast straight into AudioProfiles,
                    // whether or not it matches a named member.
                    audioProfiles = (AudioProfiles)(uint)objGetVCP.value;
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("DisplayMangerPlugin", "Error : " + ex.ToString(), "GetCurrentAudioProfiles");
            }

            _logs.DebugMsg("DisplayMangerPlugin", $"Done Result : {audioProfiles}", "GetCurrentAudioProfiles");
            return Task.FromResult(audioProfiles);
        }

        /// <summary>
        /// Reads code 0x62, then looks at the "62" section of the capability string to decide how
        /// to interpret the raw number. The result is an AudioVolumeInfo_Old or an
        /// AudioVolumeInfo_Latest, or null when the read fails, the section is empty or neither
        /// shape matches.
        /// </summary>
        public Task<AudioVolumeInfo> GetCurrentSpeakerVolume(MonitorInfo monitorInfo, bool reGet = false)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "GetCurrentSpeakerVolume");
            AudioVolumeInfo audioVolumeInfo = null;

            try
            {
                _logs.DebugMsg("DisplayMangerPlugin", "GetVCPCapability go", "GetCurrentSpeakerVolume");
                ObjGetVCP objGetVCP = GetVCPCapability(monitorInfo, 0x62, default(Guid), 0, Priority.Normal, false).Result;
                _logs.DebugMsg("DisplayMangerPlugin", $"GetVCPCapability ObjGetVCP.result : {objGetVCP.result}", "GetCurrentSpeakerVolume");

                if (objGetVCP.result)
                {
                    _logs.DebugMsg("DisplayMangerPlugin", "GetVCPCapability ObjGetVCP.value : " + objGetVCP.value.ToString(), "GetCurrentSpeakerVolume");
                    // If the reported value cannot be converted to uint, Convert.ToUInt32 throws.
                    // The catch below then logs the error and the method returns null.
                    uint value = Convert.ToUInt32(objGetVCP.value);

                    // A null or empty section leaves the result null even though the VCP read
                    // itself succeeded.
                    string s = monitorInfo.CapStringSplitBy("62");
                    if (s != null && s != string.Empty)
                    {
                        _logs.DebugMsg("DisplayMangerPlugin", " s : " + s, "GetCurrentSpeakerVolume");
                        bool whiteListed = monitorInfo.MonitorAudio_WhiteListed();

                        // The old-firmware shape is tested first, so a list that contains "FF",
                        // "FE" and "80" is treated as old. The third tuple flag looks for "C000"
                        // here but for "C080" in the latest branch.
                        if (s.Contains("FF") && s.Contains("FE"))
                        {
                            _logs.DebugMsg("DisplayMangerPlugin", "Old Firmeare Version", "GetCurrentSpeakerVolume");
                            audioVolumeInfo = new AudioVolumeInfo_Old((AudioVolume_OldFW)value, (true, whiteListed, s.Contains("C000")));
                        }
                        else if (s.Contains("80") || s.Contains("C080"))
                        {
                            _logs.DebugMsg("DisplayMangerPlugin", "Latest Firmeare Version", "GetCurrentSpeakerVolume");
                            audioVolumeInfo = new AudioVolumeInfo_Latest((AudioVolume)value, (true, whiteListed, s.Contains("C080")));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("DisplayMangerPlugin", "Error : " + ex.ToString(), "GetCurrentSpeakerVolume");
            }

            _logs.DebugMsg("DisplayMangerPlugin", $"Done Result : {audioVolumeInfo}", "GetCurrentSpeakerVolume");
            return Task.FromResult(audioVolumeInfo);
        }

        /// <summary>
        /// Reads code 0x8D and pairs the raw value with four flags taken from the "8D" capability
        /// section. It returns null when the read fails, the section is empty or an exception is
        /// caught.
        /// </summary>
        public Task<AudioMicInfo> GetCurrentMicControl(MonitorInfo monitorInfo, bool reGet = false)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "GetCurrentMicControl");
            AudioMicInfo audioMicInfo = null;

            try
            {
                _logs.DebugMsg("DisplayMangerPlugin", "GetVCPCapability go", "GetCurrentMicControl");
                ObjGetVCP objGetVCP = GetVCPCapability(monitorInfo, 0x8D, default(Guid), 0, Priority.Normal, false).Result;
                _logs.DebugMsg("DisplayMangerPlugin", $"GetVCPCapability ObjGetVCP.result : {objGetVCP.result}", "GetCurrentMicControl");

                if (objGetVCP.result)
                {
                    _logs.DebugMsg("DisplayMangerPlugin", $"GetVCPCapability ObjGetVCP.result : {(uint)objGetVCP.value}", "GetCurrentMicControl");
                    AudioMic audioMic = (AudioMic)(uint)objGetVCP.value;

                    string s = monitorInfo.CapStringSplitBy("8D");
                    if (s != null && s != string.Empty)
                    {
                        // The four flags are substring tests on the section text. For example, the
                        // list "01 02 41" gives (true, true, false, false), because "C1" and "81"
                        // are absent and "C000" is absent.
                        audioMicInfo = new AudioMicInfo(audioMic, (
                            s.Contains("01") && s.Contains("02"),
                            s.Contains("C1") || s.Contains("41"),
                            s.Contains("C1") || s.Contains("81"),
                            s.Contains("C000")));
                    }
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("DisplayMangerPlugin", "Error : " + ex.ToString(), "GetCurrentMicControl");
            }

            _logs.DebugMsg("DisplayMangerPlugin", $"Done Result : {audioMicInfo}", "GetCurrentMicControl");
            return Task.FromResult(audioMicInfo);
        }

        /// <summary>
        /// Same pattern as GetCurrentAudioProfiles for code 0x63. A value outside the named members
        /// is still cast into AudioSource.
        /// </summary>
        public Task<AudioSource?> GetCurrentAudioSource(MonitorInfo monitorInfo, bool reGet = false)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "GetCurrentAudioSource");
            AudioSource? audioSource = null;

            try
            {
                _logs.DebugMsg("DisplayMangerPlugin", "GetVCPCapability go", "GetCurrentAudioSource");
                ObjGetVCP objGetVCP = GetVCPCapability(monitorInfo, 0x63, default(Guid), 0, Priority.Normal, false).Result;
                _logs.DebugMsg("DisplayMangerPlugin", $"GetVCPCapability ObjGetVCP.result : {objGetVCP.result}", "GetCurrentAudioSource");

                if (objGetVCP.result)
                {
                    _logs.DebugMsg("DisplayMangerPlugin", $"GetVCPCapability ObjGetVCP.result : {(uint)objGetVCP.value}", "GetCurrentAudioSource");
                    audioSource = (AudioSource)(uint)objGetVCP.value;
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("DisplayMangerPlugin", "Error : " + ex.ToString(), "GetCurrentAudioSource");
            }

            _logs.DebugMsg("DisplayMangerPlugin", $"Done Result : {audioSource}", "GetCurrentAudioSource");
            return Task.FromResult(audioSource);
        }

        /// <summary>
        /// Same pattern for code 0x94. The method returns null on a failed read or an exception,
        /// and the raw value cast to AudioProcessor otherwise.
        /// </summary>
        public Task<AudioProcessor?> GetCurrentAudioProcessor(MonitorInfo monitorInfo, bool reGet = false)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "GetCurrentAudioProcessor");
            AudioProcessor? audioProcessor = null;

            try
            {
                _logs.DebugMsg("DisplayMangerPlugin", "GetVCPCapability go", "GetCurrentAudioProcessor");
                ObjGetVCP objGetVCP = GetVCPCapability(monitorInfo, 0x94, default(Guid), 0, Priority.Normal, false).Result;
                _logs.DebugMsg("DisplayMangerPlugin", $"GetVCPCapability ObjGetVCP.result : {objGetVCP.result}", "GetCurrentAudioProcessor");

                if (objGetVCP.result)
                {
                    _logs.DebugMsg("DisplayMangerPlugin", $"GetVCPCapability ObjGetVCP.result : {(uint)objGetVCP.value}", "GetCurrentAudioProcessor");
                    audioProcessor = (AudioProcessor)(uint)objGetVCP.value;
                }
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("DisplayMangerPlugin", "Error : " + ex.ToString(), "GetCurrentAudioProcessor");
            }

            _logs.DebugMsg("DisplayMangerPlugin", $"Done Result : {audioProcessor}", "GetCurrentAudioProcessor");
            return Task.FromResult(audioProcessor);
        }

        /// <summary>
        /// Raises MonitoraAudioChangeEventByPass around the blocking write of code 0x69. Because
        /// the catch takes every exception, the flag is always lowered again before the method
        /// returns, and a throw yields false.
        /// </summary>
        public Task<bool> SetAudioProfiles(MonitorInfo monitorInfo, AudioProfiles audioProfiles)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "SetAudioProfiles");
            MonitoraAudioChangeEventByPass = true;
            bool ret = false;

            try
            {
                _logs.DebugMsg("DisplayMangerPlugin", $"AudioProfiles : {audioProfiles}", "SetAudioProfiles");
                ret = SetVCPCapability(monitorInfo, 0x69, (uint)audioProfiles, default(Guid), Priority.Normal).Result;
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("DisplayMangerPlugin", "Error : " + ex.ToString(), "SetAudioProfiles");
            }

            MonitoraAudioChangeEventByPass = false;
            _logs.DebugMsg("DisplayMangerPlugin", "Done Result : ret", "SetAudioProfiles");
            return Task.FromResult(ret);
        }

        /// <summary>
        /// Re-reads the current speaker state first so the returned AudioVolumeInfo subtype can
        /// turn the requested level into the raw value to write. If that read yields null, the
        /// &amp;&amp; short-circuits and false is returned without any write.
        /// </summary>
        public async Task<bool> SetSpeakerVolume(MonitorInfo monitorInfo, int speakerVolume)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "SetSpeakerVolume");
            _logs.DebugMsg("DisplayMangerPlugin", $"SpeakerVolume : {speakerVolume}", "SetSpeakerVolume");

            AudioVolumeInfo audioVolumeInfo = await GetCurrentSpeakerVolume(monitorInfo, false);
            return audioVolumeInfo != null && await SetSpeakerVolumeAsync(monitorInfo, audioVolumeInfo.SetSpeakerVolume(speakerVolume));
        }

        /// <summary>
        /// Same path as the level overload, but the raw value is built from an on or off request by
        /// AudioVolumeInfo.SetSpeakerVolume(bool).
        /// </summary>
        public async Task<bool> SetSpeakerVolume(MonitorInfo monitorInfo, bool speaker)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "SetSpeakerVolume");
            _logs.DebugMsg("DisplayMangerPlugin", $"Speaker : {speaker}", "SetSpeakerVolume");

            AudioVolumeInfo audioVolumeInfo = await GetCurrentSpeakerVolume(monitorInfo, false);
            return audioVolumeInfo != null && await SetSpeakerVolumeAsync(monitorInfo, audioVolumeInfo.SetSpeakerVolume(speaker));
        }

        /// <summary>
        /// Shared write path for both speaker setters. The finally block lowers
        /// MonitoraAudioChangeEventByPass after the awaited write whether it succeeded, returned
        /// false or threw.
        /// </summary>
        private async Task<bool> SetSpeakerVolumeAsync(MonitorInfo monitorInfo, uint audioVolume)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "SetSpeakerVolumeAsync");
            _logs.DebugMsg("DisplayMangerPlugin", $"AudioVolume : {audioVolume}", "SetSpeakerVolumeAsync");
            bool ret = false;

            try
            {
                MonitoraAudioChangeEventByPass = true;
                ret = await SetVCPCapability(monitorInfo, 0x62, audioVolume, default(Guid), Priority.Normal);
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("DisplayMangerPlugin", $"Error : {ex}", "SetSpeakerVolumeAsync");
            }
            finally
            {
                MonitoraAudioChangeEventByPass = false;
                _logs.DebugMsg("DisplayMangerPlugin", $"Done Result : {ret}", "SetSpeakerVolumeAsync");
            }

            return ret;
        }

        [Obsolete]
        private async Task<bool> SetSpeakerVolumeInternalAsync(MonitorInfo monitorInfo, int speakerVolume)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "SetSpeakerVolumeInternalAsync");
            _logs.DebugMsg("DisplayMangerPlugin", $"SpeakerVolume : {speakerVolume}", "SetSpeakerVolumeInternalAsync");
            MonitoraAudioChangeEventVolumeByPass = true;
            bool ret = false;

            try
            {
                ret = await SetVCPCapability(monitorInfo, 0x62, (uint)speakerVolume, default(Guid), Priority.Normal);
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("DisplayMangerPlugin", "Error : " + ex.ToString(), "SetSpeakerVolumeInternalAsync");
            }

            MonitoraAudioChangeEventVolumeByPass = false;
            _logs.DebugMsg("DisplayMangerPlugin", "Done Result : ret", "SetSpeakerVolumeInternalAsync");
            return ret;
        }

        [Obsolete]
        private async Task<bool> SetSpeakerVolumeInternalAsync(MonitorInfo monitorInfo, AudioVolume speaker)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "SetSpeakerVolumeInternalAsync");
            _logs.DebugMsg("DisplayMangerPlugin", $"Speaker : {speaker}", "SetSpeakerVolumeInternalAsync");
            MonitoraAudioChangeEventByPass = true;
            bool ret = false;

            try
            {
                ret = await SetVCPCapability(monitorInfo, 0x62, (uint)speaker, default(Guid), Priority.Normal);
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("DisplayMangerPlugin", "Error : " + ex.ToString(), "SetSpeakerVolumeInternalAsync");
            }

            MonitoraAudioChangeEventByPass = false;
            _logs.DebugMsg("DisplayMangerPlugin", "Done Result : ret", "SetSpeakerVolumeInternalAsync");
            return ret;
        }

        [Obsolete]
        private void OSAudioServiceDebouncer((MonitorInfo monitorInfo, int level, bool _isheadphone, VcpCore.Common.Logs logs) pair)
        {
            pair.logs?.DebugMsg("DisplayMangerPlugin", $"[SA to OS] Debouncer Action Trigger. Model Name: {pair.monitorInfo.modelName} level : {pair.level}", "OSAudioServiceDebouncer");
            OSAudioService.SetSpeakerVolumebyName(pair.monitorInfo.modelName, pair.level, pair._isheadphone);
        }

        [Obsolete]
        private bool SetOSSpeakerVolume(MonitorInfo monitorInfo, int speakerVolume, AudioSource? audioSource)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "SetOSSpeakerVolume");

            if (!monitorInfo.HasCapability_MonitorAudio())
            {
                _logs.DebugMsg("DisplayMangerPlugin", "Monitor Audio Not Supported. ", "SetOSSpeakerVolume");
                return false;
            }

            _logs.DebugMsg("DisplayMangerPlugin", $" SpeakerVolume : {speakerVolume}", "SetOSSpeakerVolume");

            try
            {
                _Debouncer.Debounce((monitorInfo, speakerVolume, audioSource.GetValueOrDefault() == AudioSource.Headphone, _logs));
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("DisplayMangerPlugin", "Error : " + ex.ToString(), "SetOSSpeakerVolume");
            }

            _logs.DebugMsg("DisplayMangerPlugin", "Done Result : ret", "SetOSSpeakerVolume");
            return true;
        }

        /// <summary>
        /// Re-reads the mic state so AudioMicInfo.SetDisplayMic can compute the full raw 0x8D value
        /// for the requested on or off state. When the read yields null, false is returned and
        /// nothing is written.
        /// </summary>
        public async Task<bool> SetDisplayMic(MonitorInfo monitorInfo, bool mic)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "SetDisplayMic");
            _logs.DebugMsg("DisplayMangerPlugin", $"Mic : {mic}", "SetDisplayMic");

            AudioMicInfo audioMicInfo = await GetCurrentMicControl(monitorInfo, false);
            return audioMicInfo != null && await SetDisplayMicAsync(monitorInfo, audioMicInfo.SetDisplayMic(mic));
        }

        /// <summary>
        /// Same read-then-write path, with AudioMicInfo.SetDisplayMicNoiseCancellation building the
        /// raw value from the current mic state.
        /// </summary>
        public async Task<bool> SetDisplayMicNoiseCancellation(MonitorInfo monitorInfo, bool noiseCancellation)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "SetDisplayMicNoiseCancellation");
            _logs.DebugMsg("DisplayMangerPlugin", $"Noise Cancellation : {noiseCancellation}", "SetDisplayMicNoiseCancellation");

            AudioMicInfo audioMicInfo = await GetCurrentMicControl(monitorInfo, false);
            return audioMicInfo != null && await SetDisplayMicAsync(monitorInfo, audioMicInfo.SetDisplayMicNoiseCancellation(noiseCancellation));
        }

        /// <summary>
        /// Same read-then-write path, with AudioMicInfo.SetDisplayMicBeamForming building the raw
        /// value.
        /// </summary>
        public async Task<bool> SetDisplayMicBeamForming(MonitorInfo monitorInfo, bool beamForming)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "SetDisplayMicBeamForming");
            _logs.DebugMsg("DisplayMangerPlugin", $"BeamForming : {beamForming}", "SetDisplayMicBeamForming");

            AudioMicInfo audioMicInfo = await GetCurrentMicControl(monitorInfo, false);
            return audioMicInfo != null && await SetDisplayMicAsync(monitorInfo, audioMicInfo.SetDisplayMicBeamForming(beamForming));
        }

        /// <summary>
        /// Shared write path for the three mic setters. It writes code 0x8D with the bypass flag
        /// raised, and lowers the flag in finally.
        /// </summary>
        private async Task<bool> SetDisplayMicAsync(MonitorInfo monitorInfo, uint mic)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "SetDisplayMicAsync");
            _logs.DebugMsg("DisplayMangerPlugin", $"AudioMic : {mic}", "SetDisplayMicAsync");
            bool ret = false;

            try
            {
                MonitoraAudioChangeEventByPass = true;
                ret = await SetVCPCapability(monitorInfo, 0x8D, mic, default(Guid), Priority.Normal);
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("DisplayMangerPlugin", $"Error : {ex}", "SetDisplayMicAsync");
            }
            finally
            {
                MonitoraAudioChangeEventByPass = false;
                _logs.DebugMsg("DisplayMangerPlugin", $"Done Result : {ret}", "SetDisplayMicAsync");
            }

            return ret;
        }

        /// <summary>
        /// Writes code 0x63 by blocking on .Result. Unlike the other setters, it leaves
        /// MonitoraAudioChangeEventByPass untouched. It returns false on failure or when an
        /// exception is caught.
        /// </summary>
        public Task<bool> SetAudioSource(MonitorInfo monitorInfo, AudioSource audioSource)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "SetAudioSource");
            bool ret = false;

            try
            {
                _logs.DebugMsg("DisplayMangerPlugin", $"AudioSource : {audioSource}", "SetAudioSource");
                ret = SetVCPCapability(monitorInfo, 0x63, (uint)audioSource, default(Guid), Priority.Normal).Result;
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("DisplayMangerPlugin", $"Error : {ex}", "SetAudioSource");
            }

            _logs.DebugMsg("DisplayMangerPlugin", $"Done Result : {ret}", "SetAudioSource");
            return Task.FromResult(ret);
        }

        /// <summary>
        /// Writes code 0x94 with MonitoraAudioChangeEventByPass raised. Because the catch takes
        /// every exception, the flag is lowered before the method returns in every case.
        /// </summary>
        public Task<bool> SetAudioProcessor(MonitorInfo monitorInfo, AudioProcessor audioProcessor)
        {
            _logs.DebugMsg("DisplayMangerPlugin", "Start", "SetAudioProcessor");
            MonitoraAudioChangeEventByPass = true;
            bool ret = false;

            try
            {
                _logs.DebugMsg("DisplayMangerPlugin", $"AudioProcessor : {audioProcessor}", "SetAudioProcessor");
                ret = SetVCPCapability(monitorInfo, 0x94, (uint)audioProcessor, default(Guid), Priority.Normal).Result;
            }
            catch (Exception ex)
            {
                _logs.DebugMsg("DisplayMangerPlugin", $"Error : {ex}", "SetAudioProcessor");
            }

            MonitoraAudioChangeEventByPass = false;
            _logs.DebugMsg("DisplayMangerPlugin", $"Done Result : {ret}", "SetAudioProcessor");
            return Task.FromResult(ret);
        }

        #endregion
    }
}
