/*
 * Collects numeric codes for DPI awareness and type, import results, input sources, hotkey ids and
 * function tables, KVM pages and actions, layout, monitor, PIP and PxP states, toast messages and
 * titles, and USB upstream ports. Several enums add alias names that reuse an earlier member's
 * value, so the two names compare equal and a switch may list only one of them. Enum.ToString on
 * such a value may return either name.
 */
namespace DorreTia.Utility
{
    public enum AwarenessLevel
    {
        UNAWARE = 0,
        SYSTEM_AWARE = 1,
        PER_MONITOR_AWARE = 2,
        PER_MONITOR_AWARE_V2 = 3,
        UNAWARE_GDISCALED = 4
    }

    public enum DpiType
    {
        Effective = 0,
        Angular = 1,
        Raw = 2,
    }

    /// <summary>
    /// Members without initializers count up from 0, so CurrentModelNotMatch through ImportFailed
    /// are 0 to 12. The aliases below add no new values.
    /// </summary>
    public enum ImportStatus
    {
        CurrentModelNotMatch,
        TheSameServiceTag,
        ImportForEaseOfUse,
        ImportToxxxxFails,
        ImportFileCorrupt,
        ImportExportHasInvalidCharacters,
        Import1Success,
        ImportDDMRestart,
        ImportFinish,
        ImportNoMonitorImported,
        ImportSucessed,
        ImportSucessed1,
        ImportFailed,
        // The UI's (071) spellings of the states above.
        ModelNotMatch = CurrentModelNotMatch,
        ShowTheSameServiceTag = TheSameServiceTag,
        ShowDoYouWantToImportForEaseUse = ImportForEaseOfUse,
        ImportToFilesCorrupt = ImportFileCorrupt,
        ExportHasInvalidChar = ImportExportHasInvalidCharacters,
    }

    /// <summary>
    /// Sixteen contiguous codes from 0x0F to 0x1E. For example, 0x13 casts to DP2, while a cast
    /// from 0x1F yields an unnamed value rather than an exception.
    /// </summary>
    public enum InputSelectName
    {
        DP1 = 0x0F,
        mDP1 = 0x10,
        HDMI1 = 0x11,
        HDMI2 = 0x12,
        DP2 = 0x13,
        mDP2 = 0x14,
        HDMI3 = 0x15,
        HDMI4 = 0x16,
        DP3 = 0x17,
        mDP3 = 0x18,
        Thunderbolt1 = 0x19,
        Thunderbolt2 = 0x1A,
        USBC1 = 0x1B,
        USBC2 = 0x1C,
        USBC3 = 0x1D,
        USBC4 = 0x1E,
    }

    /// <summary>
    /// These ids are sparse and explicit. Input stands alone at 43152, 45125 to 45130 run
    /// contiguously, and then come 45140, 45160, 45170 and 45171. A new member needs an id not
    /// already taken.
    /// </summary>
    public enum HotKeyTypes
    {
        Input = 43152,
        InputSwitchAuto = 45125,
        Toggle2InputSource = 45126,
        Swapping2PIPPBP = 45127,
        TogglePIPPosition = 45128,
        PBPZoomIn = 45129,
        GameEye = 45130,
        ToggleGameEye = 45140,
        KVMSwitchPC = 45160,
        ToggleDarkStabilizer = 45170,
        UnderScan = 45171,
    }
    public enum KVMGetAnyObjectParams
    {
        Setting,
        InputPxP,
        PxPMode,
        PIPPBPInputs,
        dicInput_USBPort
    }
    /// <summary>
    /// Implicit values run from 0 (Next) to 9 (Navigate2NetworkKVM), so inserting a member shifts
    /// every later value.
    /// </summary>
    public enum KVMPageButtonAction
    {
        Next,
        Back,
        Finish,
        Cancel,
        TogglePIP,
        SetupWizard,
        Hotkey,
        Configure,
        Navigate2InputSourceHotkey,
        Navigate2NetworkKVM
    }
    /// <summary>
    /// KVMPageMain is 0 and KVMPageUSB1 to KVMPageUSB8 are 1 to 8, so USB page n has value n.
    /// </summary>
    public enum KVMPageStatus
    {
        KVMPageMain,
        KVMPageUSB1,
        KVMPageUSB2,
        KVMPageUSB3,
        KVMPageUSB4,
        KVMPageUSB5,
        KVMPageUSB6,
        KVMPageUSB7,
        KVMPageUSB8
        ,
        // The UI's (071) names: the USB KVM page, the page shown now, and the network KVM settings.
        UsbKVMPage = KVMPageMain, StatusPageUSB2 = KVMPageUSB2, StatusPageUSB4 = KVMPageUSB4,
        /// <summary>
        /// StatusCurrent is pinned to 9, one past KVMPageUSB8, and NkvmSettingPage follows as 10. A
        /// member added right after KVMPageUSB8 would also get 9 and equal StatusCurrent.
        /// </summary>
        StatusCurrent = KVMPageUSB8 + 1,
        NkvmSettingPage,
    }

    public enum LayoutStatus
    {
        None,
        Predefined,
        Customized
    }

    public enum MonitorStatus : byte
    {
        Support,
        NotSupport,
        DDCCIFail,
        DDCCISuccess,
    }

    /// <summary>
    /// The order runs clockwise from the top-right corner, so (value + 1) % 4 gives the next corner
    /// clockwise. For example, LeftUp (3) wraps to RightUp (0).
    /// </summary>
    public enum PIPPosition
    {
        RightUp,
        RightDown,
        LeftDown,
        LeftUp
        ,
        // The UI's (071) names.
        TopRight = RightUp, BottomRight = RightDown, BottomLeft = LeftDown, TopLeft = LeftUp
    }

    public enum ParseISPLogRes : byte
    {
        Success,
        Fail,
        NotFound
    }

    /// <summary>
    /// Values run from None (0) to PBP4Windows (6). FULL differs from Full only in case and shares
    /// its value of 1, so parsing either name gives the same value.
    /// </summary>
    public enum PxPModeCategory
    {
        None,
        Full,
        PIP,
        PBP,
        PBP2Windows,
        PBP3Windows,
        PBP4Windows,
        FULL = Full,
    }

    /// <summary>
    /// Implicit values run from None (0) to NetworkKVMUDPFlood (45). Each value comes from its
    /// position, so inserting a message in the middle renumbers every later one.
    /// </summary>
    public enum ToastMsg
    {
        None,
        ConnectFailMsg,
        UpgradeDDM15,
        UninstallDDM15,
        AllNotSupportBRANOVIO0,
        ResumeFail,
        NetworkKvmEnterPinLocked,
        NetworkKvmUDPLocked,
        NetworkKvmKeyExpiredWarning,
        NewVersionAvailableContent,
        MMSExportPleaseConnect,
        MMSImportSettingAvailableYes,
        MMSImportSettingAvailableNo,
        UpdateHere,
        UpdateHereBlock,
        CLIFWupdateNow,
        CLIFWupdateLater,
        CriticalUpdateAvailableContent,
        ApplicationSettingsModelNotMatch,
        ApplicationSettingsExportSuccessed,
        ApplicationSettingsExportFailed,
        ApplicationSettingsImportSuccessed,
        ApplicationSettingsImportFailed,
        ApplicationSettingsMonitorSettingsHaveBeenAppliedToSuccessfully,
        ApplicationSettingsDDMRestart,
        ApplicationSettingsDoYouWantToImportForEaseUseYes,
        ApplicationSettingsDoYouWantToImportForEaseUseNo,
        ApplicationSettingsFileCorrupt,
        ApplicationSettingsImportToFails,
        ApplicationSettingsTheSameMonitorIsDetectedYes,
        ApplicationSettingsTheSameMonitorIsDetectedNo,
        ApplicationSettingsImportCleanEasyMemorySettings,
        NetworkKVMNotificationResume,
        ERRContentTransferDisable,
        ERRClipboardSizeExceed,
        NetworkKVMServiceWait,
        NetworkKVMServiceStarted,
        NetworkKVMERRUnknown,
        NetworkKVMClusterRemovedByTimestamps,
        NetworkKvmKeyResetDescription,
        ERRSETTINGNetworkKVMStopped,
        NetworkKVMBlocked,
        NetworkKVMIsConnected,
        NetworkKVMPINAttemptExceedLimit,
        NetworkKVMSecurityFinishExpiryConfig,
        NetworkKVMUDPFlood,
        // The UI's (071) spellings of the messages above.
        NONE = None,
        ModelNotMatch = ApplicationSettingsModelNotMatch,
        ApplicationSettingsImportFileCorrupted = ApplicationSettingsFileCorrupt,
        ApplicationSettingsImportToxxxxFailed = ApplicationSettingsImportToFails,
        ShowDoYouWantToImportForEaseUse_Yes = ApplicationSettingsDoYouWantToImportForEaseUseYes,
        ShowDoYouWantToImportForEaseUse_No = ApplicationSettingsDoYouWantToImportForEaseUseNo,
        ShowTheSameServiceTag_Yes = ApplicationSettingsTheSameMonitorIsDetectedYes,
        ShowTheSameServiceTag_No = ApplicationSettingsTheSameMonitorIsDetectedNo,
        /// <summary>
        /// This name differs from NetworkKvmKeyExpiredWarning only in case, and both equal 8.
        /// </summary>
        NetworkKVMKeyExpiredWarning = NetworkKvmKeyExpiredWarning,
    }

    public enum ToastTitle : byte
    {
        None,
        ConnectFail,
        ConnectMsg,
        DDCCIOFF,
        NotSupport,
        NewVersionAvailable,
        NORMAL,
        ERROR,
        Basic,
    }

    /// <summary>
    /// Every value is explicit, so NONE (0xFF) can come first. default(USBUpstreamPort) is 0, which
    /// is USB_B1 and not NONE, so an unset field reads as a real port.
    /// </summary>
    public enum USBUpstreamPort
    {
        NONE = 0xFF,
        USB_B1 = 0x00,
        USB_B2 = 0x01,
        USB_C1 = 0x02,
        USB_C2 = 0x03,
        /// <summary>
        /// USBC1 to USBC4 are 0x08 to 0x0B and differ from USB_C1 and USB_C2 at 0x02 and 0x03. The
        /// values 0x04 to 0x07 have no name.
        /// </summary>
        USBC1 = 0x08,
        USBC2 = 0x09,
        USBC3 = 0x0A,
        USBC4 = 0x0B,
        Thunderbolt1 = 0x0C,
        Thunderbolt2 = 0x0D
        ,
        None = NONE                    
    }
    
    /// <summary>
    /// Every value is explicit, so declaration order does not matter. Ordinary functions run from
    /// 0x00 to 0x21 with no gaps, and None is 0xFFFFFF (16777215). default(HotkeyFunTable) is 0,
    /// which is PIPPosition, so an unset field does not read as None.
    /// </summary>
    public enum HotkeyFunTable
    {
        PIPPosition = 0x00,
        PBPZoom = 0x01,
        UnderScan = 0x02,
        VisionEngineToggle = 0x03,
        DarkStablizer = 0x04,
        USBKVMToggleInputSource = 0x05,
        USBSwitch = 0x06,
        Swapping2PIPPBP = 0x07,
        MenuLauncher = 0x08,
        MainMenu = 0x09,
        EAMRU = 0xA,
        NetworkKVMToggleInputSource = 0xB,
        Toggle2InputSource = 0xC,
        ToggleInputSource = 0xD,
        FavoriteHotkeyInput = 0xE,
        BCBrightness1 = 0xF,
        BCBrightness2 = 0x10,
        BCContrast1 = 0x11,
        BCContrast2 = 0x12,
        KVMRestoreMouseCursor = 0x13,

        None = 0xFFFFFF,
        DDMHotkeyW = 0x14,
        HOT_LOCK_UNLOCK_KVC_INPUT = 0x15,
        HOT_NONE = 0x16,
        HOT_USERSET_REVERT_CURSOR = 0x17,
        SwitchNextSourceInput = 0x18,
        switchSOLTARIXHotkeyW = 0x19,
        // The UI's names: no table given, and "keep the current table" in a hotkey box.
        Default = None,
        FN_Switch_ToShortcuMenu = 0x1A,
        // The UI's (071) names for the tables above, and the functions only its hotkey boxes name.
        NULL = None, Undefine = None, MaxValue = None, FuncNameShowMenu = MainMenu,
        SOURCE2 = NetworkKVMToggleInputSource, hhkFistYKeyboardSwitch = NetworkKVMToggleInputSource,
        FN_InputSwitch_DP0 = 0x1B,
        FN_InputSwitch_HDMI1 = 0x1C,
        FN_Go_2_KVM = 0x1D,
        FN_BKVirtualEQ = 0x1E,
        KVM_OSD = 0x1F,
        NetworkKVM = 0x20,
        /// <summary>
        /// This is the highest ordinary value, so the next free one is 0x22.
        /// </summary>
        Action1 = 0x21,
    }
}
