/*
 * Holds one monitor's identity strings, capability data, flags and VCP object. Its constructors
 * build it from raw strings, from another IMonitorInfo, or from a response Monitor. Each
 * non-default constructor first chains to the parameterless one, so any field it does not set
 * keeps its default, and a null source gives a fully defaulted instance. ErrorOccurred can be
 * raised only through the protected OnErrorOccurred, so only this class or a derived one can fire
 * it.
 */
using DdmCommon.VCP;
using DorreTia;
using SoltarixJsonCommon;
using Monitor = SoltarixJsonCommon.Monitor;
using System;

namespace DdmCommon
{
    public class MonitorInfo : IMonitorInfo
    {
        public int Index { get; set; }
        public string ModelName { get; protected set; }
        public string SerialNumber { get; protected set; }
        public string ServiceTag { get; protected set; }
        public string DeviceName { get; protected set; }
        public Capability Capability { get; set; }
        public bool LimitedSW { get; set; }

        public event EventHandler<Exception> ErrorOccurred;

        public bool iMST { get; protected set; }
        public bool HybridPBP { get; protected set; }

        public IVCP VCP { get; set; }
        public bool NetworkKVMSupported { get; protected set; }

        protected void OnErrorOccurred(Exception ex)
        {
            ErrorOccurred?.Invoke(this, ex);
        }

        public MonitorInfo()
        {
            // Index -1 means the monitor has no assigned position yet; LimitedSW starts true, and
            // GetSupportedMonitorInfo in MonitorInfoHelper sets it to false for locally found
            // monitors.
            Index = -1;
            ModelName = "";
            SerialNumber = "";
            ServiceTag = "";
            DeviceName = "";
            Capability = new Capability();
            LimitedSW = true;
            iMST = false;
            HybridPBP = false;
            VCP = null;
        }

        public MonitorInfo(string modelName, string serialNo, string serviceTag, string deviceName) : this()
        {
            ModelName = modelName;
            SerialNumber = serialNo;
            ServiceTag = serviceTag;
            DeviceName = deviceName;
        }

        public MonitorInfo(IMonitorInfo monitorInfo) : this()
        {
            // A null source returns with the defaults already set; VCP and NetworkKVMSupported are
            // never copied from the source, so VCP stays null.
            if (monitorInfo == null) return;

            this.Index = monitorInfo.Index;
            this.ModelName = monitorInfo.ModelName;
            this.SerialNumber = monitorInfo.SerialNumber;
            this.ServiceTag = monitorInfo.ServiceTag;
            this.DeviceName = monitorInfo.DeviceName;
            this.Capability = new Capability(monitorInfo.Capability); // 복사본 생성
            this.LimitedSW = monitorInfo.LimitedSW;
            this.iMST = monitorInfo.iMST;
            this.HybridPBP = monitorInfo.HybridPBP;
        }

        public MonitorInfo(Monitor monitor) : this()
        {
            if (monitor == null) return;

            Index = monitor.Index;
            ModelName = monitor.ModelName;
            SerialNumber = monitor.SerialNumber;
            ServiceTag = monitor.ServiceTag;
            DeviceName = monitor.DeviceName;
            // Here Capability is parsed from the monitor's capability string instead of being
            // copied from an existing Capability object.
            Capability = new Capability(monitor.CapabilityString);
            LimitedSW = monitor.LimitedSW;
            iMST = monitor.iMST;
            HybridPBP = monitor.HybridPBP;
        }
    }
}
