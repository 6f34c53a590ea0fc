using System;
using System.Management;

namespace DorreTia.Monitor
{
    /// <summary>
    /// Monitor data structure
    /// </summary>
    public struct DISPLAY_MODE
    {
        /// <summary>
        /// Fields are all Int32 and keep this order, for a layout other code may depend on.
        /// </summary>
        public Int32 width, height, bit, freq, orientation;
    }

    public struct POINTL
    {
        public Int32 x;
        public Int32 y;
    }

    /// <summary>
    /// Monitor capablity
    /// </summary>
    public enum VCPAACapability
    {
        NotSupport = -1,
        ReadOnly,
        ReadWrite
    }

    public enum VCPEACapability
    {
        NotSupport = -1,
        OldVersion,
        NewVersion
    }
     
    public enum VcpSet
    {
        MonitorId = 0,
        Code = 1,
        Value = 2
    }

    public enum CableMode
    {
        DDCCI,
        DELLSDK
    }

    public enum GetSetMode
    {
        Get,
        Set,
        // The UI's (071) spelling.
        VCP_GET = Get,
        VCP_SET = Set,
    }

    /// <summary>
    /// VCP feature codes, with each value the code number itself.
    /// </summary>
    public enum ReadOnlyVcpTypes
    {
        Brightness = 0x10,
        Contrast = 0x12,
        ColorSpaceE2 = 0xE2,
        AmbientLightSensor = 0x66,
        AmbientLightSensorNITS = 0x67,
        AmbientLightSensorColorTemperature = 0x68,
        MiscBitSupport1 = 0xF1,
        MiscBitSupport2 = 0xF2,
        USBUpstreamAssociation = 0xE7,
        InputSelect = 0x60,
        Version = 0xC9,
        PIPPBPInput = 0xE8,
        PIPPBPMode = 0xE9,
        FirmwareVersion = 0xFD,
        DisplayControllerID = 0xC8,
        GamingProcessingControls = 0xEC,
        GamingWidgetsControls = 0xF4,
    };

    /// <summary>
    /// Device safe mode state
    /// </summary>
    public enum LimitedSWType : byte
    {
        DDCCIFail = 0,
        CapStringNull = 1,
        DDMNotSupport = 2,
        FullAccess = 3,
        iMST = 4,
        fullaccess = FullAccess,
        Instance_DDMGen3 = 5,
        none = 6,
        vcpinputselect = 7,
        // The UI's (071) names: no limit, a monitor whose settings are exported and imported (.mms),
        // one that manages its own firmware, and one whose restored settings are written without
        // reading them back.
        NONE = FullAccess, Ready = FullAccess,
        DDMMMS = 8,
        ModelSelfManaged = 9,
        NOVERIFY = 10,
    };
    public enum MonitorHDRType
    {
        UnKnow = 0,
		VCPE2 = 1,
		OldVCPEA = 2,
		NewVCPEA = 3,
        VCPF4 = 4
    }
}
