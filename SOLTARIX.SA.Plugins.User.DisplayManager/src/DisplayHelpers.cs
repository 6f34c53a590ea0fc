using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SOLTARIX.SA.Common;
using SOLTARIX.SA.Common.Display;
using Torritix.Client.Framework.Common;
using VcpCore.Common;

namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    /// <summary>
    /// Decodes the bit fields of the display manager's vendor VCP codes.
    /// </summary>
    public class DisplayVCPMethod
    {
        private readonly ILog _log;

        public DisplayVCPMethod(ILog log)
        {
            _log = log;
        }

        /// <summary>
        /// VCP 0xF2, bit 0: the screen is split into partitions.
        /// </summary>
        public bool GetScreenPartition(uint value) => (value & 0x01) != 0;

        /// <summary>
        /// VCP 0xEF, bit 0: hybrid picture-by-picture is on.
        /// </summary>
        public bool GetHybridPBP(uint value) => (value & 0x01) != 0;

        /// <summary>
        /// VCP 0xF1, bit 0: the monitor has an orientation sensor for auto rotation.
        /// </summary>
        public bool GetSupportAutoRotation(int value)
        {
            _log?.Debug("[DisplayVCPMethod] auto rotation capability " + value);
            return (value & 0x01) != 0;
        }
    }

    /// <summary>
    /// Folds upstream port names: a port that has no second of its kind loses its number, e.g. USB-C1 to USB-C.
    /// </summary>
    public class InputTypeString
    {
        public List<string> SubInputType(List<string> types)
        {
            return types.Select(t =>
            {
                if (!t.EndsWith("1"))
                {
                    return t;
                }
                string kind = t.Substring(0, t.Length - 1);
                return types.Contains(kind + "2") ? t : kind;
            }).ToList();
        }
    }

    /// <summary>
    /// The display manager's cache of per-monitor values, so repeated queries need no DDC/CI round trip.
    /// </summary>
    public class DisplayDataManger : IDisposable
    {
        private class MonitorData
        {
            public DisplayPropertiesInfo DisplayPropertiesInfo;
            public GamingDisplayPropertiesInfo GamingDisplayPropertiesInfo;
            public uint? E2;
            public uint? E9;
            public List<USBPorts> USBPorts;
            public List<InputSource_USB> InputUSB = new List<InputSource_USB>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private readonly ConcurrentDictionary<string, MonitorData> _data = new ConcurrentDictionary<string, MonitorData>();
        private Logs _logs;

        public DisplayDataManger(Logs logs)
        {
            _logs = logs;
        }

        private static string Key(MonitorInfo monitor) => monitor?.edid?.Edid + "|" + monitor?.edid?.ServiceTag + "|" + monitor?.DisplayName;

        private MonitorData Data(MonitorInfo monitor) => _data.GetOrAdd(Key(monitor), _ => new MonitorData());

        public void InitDisplayData(List<MonitorInfo> monitors)
        {
            _data.Clear();
            foreach (var monitor in monitors ?? new List<MonitorInfo>())
            {
                Data(monitor);
            }
        }

        /// <summary>
        /// "ALL" drops everything cached for the monitor, "COLOR" only the colour values.
        /// </summary>
        public bool ResetDisplayData(MonitorInfo monitor, string reset)
        {
            _logs?.DebugMsg("[DisplayDataManger] reset " + reset);
            if (reset == "ALL")
            {
                return _data.TryRemove(Key(monitor), out _);
            }
            if (reset == "COLOR" && _data.TryGetValue(Key(monitor), out var data))
            {
                data.E2 = null;
                data.Strings.Remove("colorpreset");
                return true;
            }
            return false;
        }

        public bool GetMonitorDisplayPropertiesInfo(MonitorInfo monitor, out DisplayPropertiesInfo value)
        {
            value = _data.TryGetValue(Key(monitor), out var data) ? data.DisplayPropertiesInfo : null;
            return value != null;
        }

        public void SetMonitorDisplayPropertiesInfo(MonitorInfo monitor, DisplayPropertiesInfo value) => Data(monitor).DisplayPropertiesInfo = value;

        public bool GetMonitorGamingDisplayPropertiesInfo(MonitorInfo monitor, out GamingDisplayPropertiesInfo value)
        {
            value = _data.TryGetValue(Key(monitor), out var data) ? data.GamingDisplayPropertiesInfo : null;
            return value != null;
        }

        public void SetMonitorGamingDisplayPropertiesInfo(MonitorInfo monitor, GamingDisplayPropertiesInfo value) => Data(monitor).GamingDisplayPropertiesInfo = value;

        public bool GetMonitorE2(MonitorInfo monitor, out uint value) => Get(monitor, d => d.E2, out value);

        public void SetMonitorE2(MonitorInfo monitor, uint value) => Data(monitor).E2 = value;

        public bool GetMonitorE9(MonitorInfo monitor, out uint value) => Get(monitor, d => d.E9, out value);

        public void SetMonitorE9(MonitorInfo monitor, uint value) => Data(monitor).E9 = value;

        private bool Get(MonitorInfo monitor, Func<MonitorData, uint?> field, out uint value)
        {
            uint? cached = _data.TryGetValue(Key(monitor), out var data) ? field(data) : null;
            value = cached ?? 0;
            return cached.HasValue;
        }

        public bool GetDisplayData_string(MonitorInfo monitor, string name, out string value)
        {
            value = null;
            return _data.TryGetValue(Key(monitor), out var data) && data.Strings.TryGetValue(name, out value);
        }

        public bool SetDisplayData_string(MonitorInfo monitor, string name, string value)
        {
            Data(monitor).Strings[name] = value;
            return true;
        }

        public bool GetMonitorUSBList(MonitorInfo monitor, out List<USBPorts> ports)
        {
            ports = _data.TryGetValue(Key(monitor), out var data) ? data.USBPorts : null;
            return ports != null;
        }

        public void SetMonitorUSBList(MonitorInfo monitor, List<USBPorts> ports) => Data(monitor).USBPorts = ports;

        public bool GetMonitorUSB(MonitorInfo monitor, out List<InputSource_USB> inputs)
        {
            inputs = _data.TryGetValue(Key(monitor), out var data) ? data.InputUSB : new List<InputSource_USB>();
            return inputs.Count > 0;
        }

        public bool GetMonitorUSB(MonitorInfo monitor, string inputSource, out string usb)
        {
            GetMonitorUSB(monitor, out List<InputSource_USB> inputs);
            usb = inputs.FirstOrDefault(i => i.inputSource == inputSource)?.USB ?? string.Empty;
            return !string.IsNullOrEmpty(usb);
        }

        public void SetMonitorUSB(MonitorInfo monitor, InputSource_USB input)
        {
            var inputs = Data(monitor).InputUSB;
            inputs.RemoveAll(i => i.inputSource == input.inputSource);
            inputs.Add(input);
        }

        public void SetMonitorUSB(MonitorInfo monitor, List<InputSource_USB> inputs) => Data(monitor).InputUSB = inputs ?? new List<InputSource_USB>();

        public void Dispose()
        {
            _data.Clear();
            _logs = null;
        }
    }

    /// <summary>
    /// Runs the action once calls have paused for the delay, with the last value given.
    /// </summary>
    public class Debouncer<T> : IDisposable
    {
        private readonly Action<T> _action;
        private readonly TimeSpan _delay;
        private Timer _timer;
        private T _value;

        public Debouncer(Action<T> action, TimeSpan delay)
        {
            _action = action;
            _delay = delay;
        }

        public void Debounce(T value)
        {
            lock (this)
            {
                _value = value;
                _timer?.Dispose();
                _timer = new Timer(_ => _action(_value), null, _delay, Timeout.InfiniteTimeSpan);
            }
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }
    }
}
