using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using VcpCore.Common;
using VcpCore.Interfaces;

namespace VcpCore.Plugins
{
    /// <summary>
    /// The monitor-control core: lists the monitors, reads and writes their VCP features over the
    /// DDC/CI bus, and polls VCP 0x52 for changes made on the monitor. Each poll also looks whether the
    /// bus's monitor list changed; each read or write tells whether the monitor's DDC/CI answers.
    /// The bus is dxva2's (Dxva2Bus) unless the VCPCORE_DDCCI_BUS setting names another type (assembly-qualified).
    /// </summary>
    [Plugin("{A409E0AF-E2C3-4568-A194-B2D173DA26D4}", "VcpCorePlugin", PluginOrderGroupType.OrderGroup0, Version = "1.0.0")]
    [Descriptor(Description = "Monitor control over DDC/CI.")]
    [PublishedUnelevatedInterface(new[] { typeof(IVcpCoreService) })]
    public class VcpCorePlugin : BaseAgentPlugin, IVcpCoreService
    {
        /// <summary>
        /// Function names and the MCCS code each one stands for; the labels of a code's values where they are named.
        /// </summary>
        private static readonly Dictionary<string, byte> FunctionCodes = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase)
        {
            { "Input Select", 0x60 }, { "inputsourcelist", 0x60 }, { "colorpreset", 0x14 }, { "DOLBYVISION", 0xEA },
            { "SMARTHDR", 0xE2 }, { "USB-C Prioritization", 0xE9 }, { "Gaming_GameEnhancementMode", 0xF4 },
            { "Gaming_ResponseTime", 0xF4 }, { "Gaming_DarkStabilizer", 0xF4 }, { "Gaming_HDRType", 0xF4 },
        };

        private static readonly Dictionary<byte, Dictionary<uint, string>> ValueLabels = new Dictionary<byte, Dictionary<uint, string>>
        {
            { 0x60, new Dictionary<uint, string> { { 0x01, "VGA" }, { 0x03, "DVI" }, { 0x0F, "DP1" }, { 0x10, "DP2" }, { 0x11, "HDMI1" }, { 0x12, "HDMI2" }, { 0x1B, "USB-C" } } },
            { 0x14, new Dictionary<uint, string> { { 0x01, "sRGB" }, { 0x02, "Native" }, { 0x04, "4000K" }, { 0x05, "5000K" }, { 0x06, "6500K" }, { 0x08, "7500K" }, { 0x0A, "9300K" }, { 0x0B, "User 1" } } },
            { 0xEA, new Dictionary<uint, string> { { 0xF600, "OFF" }, { 0xF601, "ON" } } },
            { 0xE9, new Dictionary<uint, string> { { 0x00, "High Resolution" }, { 0x01, "High Data Speed" } } },
        };

        private readonly ConcurrentDictionary<(string deviceNumber, string vcpCode), Dictionary<object, object>> _cache = new ConcurrentDictionary<(string, string), Dictionary<object, object>>();
        private readonly object _busLock = new object();
        private IDdcCiBus _bus;
        private List<MonitorInfo> _monitors = new List<MonitorInfo>();
        /// <summary>
        /// The display names of the monitors whose DDC/CI stopped answering.
        /// </summary>
        private readonly HashSet<string> _ddcOff = new HashSet<string>();
        private Timer _pollTimer;
        private volatile bool _isUserActive = true;
        private volatile bool _isStopReceiveDisplaychanged;

        public VcpCorePlugin(IAgent agent)
            : base(agent, "VcpCore")
        {
        }

        public event EventHandler<VCPchangedEventArgs> VCPchanged;
        public event EventHandler<DDCCIchangedEventArgs> DDCCIStatuschanged;
        public event EventHandler<DisplaychangedEventArgs> Displaychanged;
        public event EventHandler<MonitorinfoUpdateEventArgs> MonitorinfoUpdated;

        /// <summary>
        /// The DDC/CI bus; when not set, the setting's type, else dxva2's.
        /// </summary>
        public IDdcCiBus Bus
        {
            get
            {
                if (_bus == null)
                {
                    string typeName = Environment.GetEnvironmentVariable("VCPCORE_DDCCI_BUS");
                    Type type = string.IsNullOrEmpty(typeName) ? typeof(Dxva2Bus) : Type.GetType(typeName);
                    _bus = type == null ? null : (IDdcCiBus)Activator.CreateInstance(type);
                }
                return _bus;
            }
            set => _bus = value;
        }

        protected override void OnPluginStarting()
        {
            _monitors = ReadMonitors();
            _pollTimer = new Timer(_ => Poll52(), null, 8000, 8000);
        }

        protected override void OnPluginStopping()
        {
            _pollTimer?.Dispose();
            _pollTimer = null;
        }

        private List<MonitorInfo> ReadMonitors()
        {
            var list = new List<MonitorInfo>();
            if (Bus == null)
            {
                Log.Warning("[VcpCore] no DDC/CI bus is set");
                return list;
            }
            lock (_busLock)
            {
                foreach (var (displayName, edidBytes) in Bus.EnumerateMonitors())
                {
                    list.Add(ReadMonitor(displayName, CommonFun.getEDID(edidBytes)));
                }
            }
            return list;
        }

        /// <summary>
        /// One monitor's capabilities, firmware and input; the caller holds the bus lock.
        /// </summary>
        private MonitorInfo ReadMonitor(string displayName, EDID edid)
        {
            string caps = Bus.GetCapabilities(displayName) ?? string.Empty;
            var monitor = new MonitorInfo
            {
                DisplayName = displayName,
                AliasDeviceName = displayName,
                edid = edid,
                CapabilityString = caps,
                CapabilityDic = ParseVcpSection(caps),
                modelName = Regex.Match(caps, @"model\(([^)]*)\)").Groups[1].Value is string m && m.Length > 0 ? m : edid.ModelName,
            };
            if (Bus.GetVcpFeature(displayName, 0xC9, out uint firmware, out _))
            {
                monitor.FwVersion = firmware.ToString("X4");
            }
            if (Bus.GetVcpFeature(displayName, 0x60, out uint input, out _))
            {
                monitor.inputSource = Label(0x60, input) as string ?? string.Empty;
            }
            return monitor;
        }

        /// <summary>
        /// Notes whether a monitor's DDC/CI answered a call. A failed call counts only when brightness (0x10)
        /// fails too, as a code the monitor lacks fails as well. DDCCIStatuschanged tells when it stops or
        /// starts answering; once it answers again its info is read anew (MonitorinfoUpdated).
        /// </summary>
        private void NoteDdcCi(MonitorInfo monitor, bool answered)
        {
            bool changed;
            lock (_busLock)
            {
                answered = answered || Bus.GetVcpFeature(monitor.DisplayName, 0x10, out _, out _);
                changed = answered ? _ddcOff.Remove(monitor.DisplayName) : _ddcOff.Add(monitor.DisplayName);
                if (changed && answered)
                {
                    monitor = ReadMonitor(monitor.DisplayName, monitor.edid);
                    _monitors = _monitors.Select(m => m.DisplayName == monitor.DisplayName ? monitor : m).ToList();
                }
            }
            if (changed)
            {
                DDCCIStatuschanged?.Invoke(this, new DDCCIchangedEventArgs { monitors = monitor, DDCisON = answered });
                if (answered)
                {
                    MonitorinfoUpdated?.Invoke(this, new MonitorinfoUpdateEventArgs { edid = monitor.edid, monitor = monitor });
                }
            }
        }

        /// <summary>
        /// The vcp(...) section of a capability string: each code with the values listed in its brackets.
        /// </summary>
        public static Dictionary<string, List<string>> ParseVcpSection(string caps)
        {
            var result = new Dictionary<string, List<string>>();
            int start = caps.IndexOf("vcp(", StringComparison.OrdinalIgnoreCase);
            if (start < 0)
            {
                return result;
            }
            int i = start + 4, depth = 1;
            string code = null;
            var token = new System.Text.StringBuilder();
            void Flush()
            {
                if (token.Length == 0) return;
                if (depth == 1) { code = token.ToString().ToUpperInvariant(); result[code] = new List<string>(); }
                else if (code != null) result[code].Add(token.ToString().ToUpperInvariant());
                token.Clear();
            }
            for (; i < caps.Length && depth > 0; i++)
            {
                char c = caps[i];
                if (c == '(') { Flush(); depth++; }
                else if (c == ')') { Flush(); depth--; }
                else if (c == ' ') { Flush(); }
                else { token.Append(c); }
            }
            return result;
        }

        private static object Label(byte code, uint value)
        {
            return ValueLabels.TryGetValue(code, out var labels) && labels.TryGetValue(value, out var label) ? label : value;
        }

        private MonitorInfo Find(MonitorInfo monitor) => _monitors.FirstOrDefault(m => m.DisplayName == monitor?.DisplayName);

        public Task<List<MonitorInfo>> GetMonitors() => Task.FromResult(_monitors.ToList());

        public Task<List<MonitorInfo>> Re_GetMonitors(CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            List<MonitorInfo> found;
            bool changed;
            lock (_busLock)
            {
                found = ReadMonitors();
                changed = found.Count != _monitors.Count || found.Any(m => !_monitors.Contains(m));
                _monitors = found;
            }
            if (changed)
            {
                Displaychanged?.Invoke(this, new DisplaychangedEventArgs { count = found.Count, monitors = found.ToList() });
            }
            return Task.FromResult(found.ToList());
        }

        public Task<Dictionary<(string deviceNumber, string vcpCode), Dictionary<object, object>>> GetVCPCacheTable()
        {
            return Task.FromResult(_cache.ToDictionary(p => p.Key, p => new Dictionary<object, object>(p.Value)));
        }

        public Task<string> GetCapabilitiesString(MonitorInfo monitorInfo, Guid guid = default, Priority priority = Priority.Normal)
        {
            return Task.FromResult(Find(monitorInfo)?.CapabilityString ?? string.Empty);
        }

        /// <summary>
        /// The monitor's functions as JSON: {"CapsDataMap": {"Input Select": ["DP1", ...], ...}}.
        /// </summary>
        public Task<string> GetVCPCapabilities(MonitorInfo monitorInfo, Guid guid = default, Priority priority = Priority.Normal)
        {
            var monitor = Find(monitorInfo);
            if (monitor == null)
            {
                return Task.FromResult(string.Empty);
            }
            var map = new JObject();
            foreach (var function in FunctionCodes.Where(f => f.Key != "inputsourcelist"))
            {
                string code = function.Value.ToString("X2");
                if (monitor.CapabilityDic.TryGetValue(code, out var values))
                {
                    map[function.Key] = new JArray(values.Select(v => Label(function.Value, Convert.ToUInt32(v, 16)).ToString()));
                }
            }
            return Task.FromResult(new JObject { ["CapsDataMap"] = map }.ToString());
        }

        public Task<ObjGetVCP> GetVCPCapability(MonitorInfo monitorInfo, byte code, Guid guid = default, int opt = 0, Priority priority = Priority.Normal)
        {
            var result = new ObjGetVCP { result = false, value = null };
            var monitor = Find(monitorInfo);
            if (monitor == null || Bus == null)
            {
                return Task.FromResult(result);
            }
            lock (_busLock)
            {
                if (Bus.GetVcpFeature(monitor.DisplayName, code, out uint current, out uint maximum))
                {
                    result.result = true;
                    result.value = current;
                    _cache[(monitor.DisplayName, code.ToString("X2"))] = new Dictionary<object, object> { { "value", current }, { "max", maximum } };
                }
            }
            NoteDdcCi(monitor, result.result);
            return Task.FromResult(result);
        }

        public Task<ObjGetVCP> GetVCPCapability(MonitorInfo monitorInfo, string functionName, Guid guid = default, int opt = 0, Priority priority = Priority.Normal)
        {
            if (!FunctionCodes.TryGetValue(functionName ?? string.Empty, out byte code))
            {
                return Task.FromResult(new ObjGetVCP { result = false, value = null });
            }
            if (string.Equals(functionName, "inputsourcelist", StringComparison.OrdinalIgnoreCase))
            {
                var monitor = Find(monitorInfo);
                bool has = monitor != null && monitor.CapabilityDic.ContainsKey("60");
                var inputs = has ? monitor.CapabilityDic["60"].Select(v => Convert.ToUInt32(v, 16)).Select(v => new InputSourceObject { Name = Label(0x60, v).ToString(), value = v }).ToList() : null;
                return Task.FromResult(new ObjGetVCP { result = has, value = inputs });
            }
            var read = GetVCPCapability(monitorInfo, code, guid, opt, priority).Result;
            if (read.result && ValueLabels.ContainsKey(code))
            {
                read.value = Label(code, (uint)read.value).ToString();
            }
            return Task.FromResult(read);
        }

        public Task<bool> SetVCPCapability(MonitorInfo monitorInfo, byte code, uint value, Guid guid = default, Priority priority = Priority.Normal)
        {
            var monitor = Find(monitorInfo);
            if (monitor == null || Bus == null)
            {
                return Task.FromResult(false);
            }
            bool ok;
            lock (_busLock)
            {
                ok = Bus.SetVcpFeature(monitor.DisplayName, code, value);
                if (ok)
                {
                    _cache.AddOrUpdate((monitor.DisplayName, code.ToString("X2")), _ => new Dictionary<object, object> { { "value", value } }, (_, d) => { d["value"] = value; return d; });
                }
            }
            NoteDdcCi(monitor, ok);
            return Task.FromResult(ok);
        }

        public Task<bool> SetVCPCapability(MonitorInfo monitorInfo, string functionName, string value, Guid guid = default, Priority priority = Priority.Normal)
        {
            if (!FunctionCodes.TryGetValue(functionName ?? string.Empty, out byte code))
            {
                return Task.FromResult(false);
            }
            uint raw;
            if (ValueLabels.TryGetValue(code, out var labels) && labels.Any(l => l.Value == value))
            {
                raw = labels.First(l => l.Value == value).Key;
            }
            else if (!uint.TryParse(value, out raw))
            {
                return Task.FromResult(false);
            }
            return SetVCPCapability(monitorInfo, code, raw, guid, priority);
        }

        public Task<List<MultiCommandArch>> MultiCommandsRun(List<MultiCommandArch> multiCommands)
        {
            foreach (var command in multiCommands)
            {
                if (command.IsSet)
                {
                    command.Result = SetVCPCapability(command.monitor, command.vcpcode, command.SetValue).Result;
                }
                else
                {
                    var read = GetVCPCapability(command.monitor, command.vcpcode).Result;
                    command.Result = read.result;
                    command.Value = read.value;
                }
            }
            return Task.FromResult(multiCommands.ToList());
        }

        /// <summary>
        /// Sets how often VCP 0x52 is polled.
        /// </summary>
        public void Reset0x52TimerTick(int millisecond)
        {
            _pollTimer?.Change(millisecond, millisecond);
        }

        public void SetIsUserActive(bool isUserActive, bool isStopReceiveDisplaychanged = false)
        {
            _isUserActive = isUserActive;
            _isStopReceiveDisplaychanged = isStopReceiveDisplaychanged;
        }

        public void CancelVcpTask(Guid userGuid)
        {
            Log.Debug($"[VcpCore] cancel requested for {userGuid}");
        }

        /// <summary>
        /// Reads the monitor list again when the bus lists other monitors (Displaychanged), then reads VCP
        /// 0x52 (active control) of each monitor until it reports no more changes, and raises VCPchanged
        /// with the current value of each changed code.
        /// </summary>
        public void Poll52()
        {
            if (!_isUserActive || Bus == null)
            {
                return;
            }
            if (!_isStopReceiveDisplaychanged)
            {
                IReadOnlyList<(string DisplayName, byte[] Edid)> present;
                lock (_busLock)
                {
                    present = Bus.EnumerateMonitors();
                }
                if (!present.Select(p => (p.DisplayName, CommonFun.getEDID(p.Edid))).SequenceEqual(_monitors.Select(m => (m.DisplayName, m.edid))))
                {
                    Re_GetMonitors(CancellationToken.None);
                }
            }
            foreach (var monitor in _monitors.ToList())
            {
                for (int guard = 0; guard < 16; guard++)
                {
                    var changed = GetVCPCapability(monitor, (byte)0x52).Result;
                    if (!changed.result || (uint)changed.value == 0)
                    {
                        break;
                    }
                    byte code = (byte)(uint)changed.value;
                    var read = GetVCPCapability(monitor, code).Result;
                    if (read.result)
                    {
                        VCPchanged?.Invoke(this, new VCPchangedEventArgs { monitor = monitor, vcpcode = code.ToString("X2"), value = read.value.ToString() });
                    }
                }
            }
        }
    }
}
