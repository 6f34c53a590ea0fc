namespace SOLTARIX.UI.Resources {
    internal partial class Resources {
        
        internal static string HeadsetDeviceSettings_5 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.5", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_6 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.6", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_7 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.7", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_8 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.8", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_9 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.9", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_AutoOff {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.AutoOff", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_AutoOff_hours {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.AutoOff.hours", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_AutoOff_minutes {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.AutoOff.minutes", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_AutoOffDescribe {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.AutoOffDescribe", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_AutoOffInterval_0 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.AutoOffInterval.0", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_AutoOffInterval_1 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.AutoOffInterval.1", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_AutoOffInterval_2 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.AutoOffInterval.2", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_AutoOffInterval_3 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.AutoOffInterval.3", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_AutoOffInterval_4 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.AutoOffInterval.4", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_AutoOffInterval_5 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.AutoOffInterval.5", resourceCulture);
            }
        }
        
        internal static string HeadsetDeviceSettings_AutoOffInterval_6 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.AutoOffInterval.6", resourceCulture);
            }
        }
        
        internal static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        internal static string High {
            get {
                return ResourceManager.GetString("High", resourceCulture);
            }
        }
        
        internal static string Home {
            get {
                return ResourceManager.GetString("Home", resourceCulture);
            }
        }
        
        internal static string HomePage_0 {
            get {
                return ResourceManager.GetString("HomePage.0", resourceCulture);
            }
        }
        
        internal static string Hotkey_0 {
            get {
                return ResourceManager.GetString("Hotkey.0", resourceCulture);
            }
        }
        
        internal static string Hotkey_1 {
            get {
                return ResourceManager.GetString("Hotkey.1", resourceCulture);
            }
        }
        
        internal static string Hotkey_10 {
            get {
                return ResourceManager.GetString("Hotkey.10", resourceCulture);
            }
        }
        
        internal static string Hotkey_11 {
            get {
                return ResourceManager.GetString("Hotkey.11", resourceCulture);
            }
        }
        
        internal static string Hotkey_2 {
            get {
                return ResourceManager.GetString("Hotkey.2", resourceCulture);
            }
        }
        
        internal static string Hotkey_3 {
            get {
                return ResourceManager.GetString("Hotkey.3", resourceCulture);
            }
        }
        
        internal static string Hotkey_4 {
            get {
                return ResourceManager.GetString("Hotkey.4", resourceCulture);
            }
        }
        
        internal static string Hotkey_5 {
            get {
                return ResourceManager.GetString("Hotkey.5", resourceCulture);
            }
        }
        
        internal static string Hotkey_6 {
            get {
                return ResourceManager.GetString("Hotkey.6", resourceCulture);
            }
        }
        
        internal static string hotkey_7 {
            get {
                return ResourceManager.GetString("hotkey.7", resourceCulture);
            }
        }
        
        internal static string hotkey_8 {
            get {
                return ResourceManager.GetString("hotkey.8", resourceCulture);
            }
        }
        
        internal static string hotkey_9 {
            get {
                return ResourceManager.GetString("hotkey.9", resourceCulture);
            }
        }
        
        internal static string Hotkeys {
            get {
                return ResourceManager.GetString("Hotkeys", resourceCulture);
            }
        }
        
        internal static string Hz {
            get {
                return ResourceManager.GetString("Hz", resourceCulture);
            }
        }
        
        internal static string Illumination_0 {
            get {
                return ResourceManager.GetString("Illumination.0", resourceCulture);
            }
        }
        
        internal static string Illumination_1 {
            get {
                return ResourceManager.GetString("Illumination.1", resourceCulture);
            }
        }
        
        internal static string Illumination_2 {
            get {
                return ResourceManager.GetString("Illumination.2", resourceCulture);
            }
        }
        
        internal static string Illumination_3 {
            get {
                return ResourceManager.GetString("Illumination.3", resourceCulture);
            }
        }
        
        internal static string Illumination_4 {
            get {
                return ResourceManager.GetString("Illumination.4", resourceCulture);
            }
        }
        
        internal static string ImpExp_CheckBox_0 {
            get {
                return ResourceManager.GetString("ImpExp_CheckBox.0", resourceCulture);
            }
        }
        
        internal static string ImpExp_Message_0 {
            get {
                return ResourceManager.GetString("ImpExp_Message.0", resourceCulture);
            }
        }
        
        internal static string ImpExp_Message_1 {
            get {
                return ResourceManager.GetString("ImpExp_Message.1", resourceCulture);
            }
        }
        
        internal static string ImpExp_RestartMsg_0 {
            get {
                return ResourceManager.GetString("ImpExp_RestartMsg.0", resourceCulture);
            }
        }
        
        internal static string ImpExp_SuccessMsg_0 {
            get {
                return ResourceManager.GetString("ImpExp_SuccessMsg.0", resourceCulture);
            }
        }
        
        internal static string ImpExp_SuccessMsg_1 {
            get {
                return ResourceManager.GetString("ImpExp_SuccessMsg.1", resourceCulture);
            }
        }
        
        internal static string ImpExp_SuccessMsg_2 {
            get {
                return ResourceManager.GetString("ImpExp_SuccessMsg.2", resourceCulture);
            }
        }
        
        internal static string ImpExp_Title_0 {
            get {
                return ResourceManager.GetString("ImpExp_Title.0", resourceCulture);
            }
        }
        
        internal static string ImpExp_WarningMsg_0 {
            get {
                return ResourceManager.GetString("ImpExp_WarningMsg.0", resourceCulture);
            }
        }
        
        internal static string ImpExp_WarningMsg_1 {
            get {
                return ResourceManager.GetString("ImpExp_WarningMsg.1", resourceCulture);
            }
        }
        
        internal static string ImpExp_WarningMsg_2 {
            get {
                return ResourceManager.GetString("ImpExp_WarningMsg.2", resourceCulture);
            }
        }
        
        internal static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        internal static string ImportFail {
            get {
                return ResourceManager.GetString("ImportFail", resourceCulture);
            }
        }
        
        internal static string ImportFailMsg {
            get {
                return ResourceManager.GetString("ImportFailMsg", resourceCulture);
            }
        }
        
        internal static string Incompatible {
            get {
                return ResourceManager.GetString("Incompatible", resourceCulture);
            }
        }
        
        internal static string IncreaseIndent {
            get {
                return ResourceManager.GetString("IncreaseIndent", resourceCulture);
            }
        }
        
        internal static string IncreaseListLevel {
            get {
                return ResourceManager.GetString("IncreaseListLevel", resourceCulture);
            }
        }
        
        internal static string InputSource {
            get {
                return ResourceManager.GetString("InputSource", resourceCulture);
            }
        }
        
        internal static string InputSource_0 {
            get {
                return ResourceManager.GetString("InputSource.0", resourceCulture);
            }
        }
        
        internal static string InputSource_1 {
            get {
                return ResourceManager.GetString("InputSource.1", resourceCulture);
            }
        }
        
        internal static string InputSource_2 {
            get {
                return ResourceManager.GetString("InputSource.2", resourceCulture);
            }
        }
        
        internal static string InputSource_3 {
            get {
                return ResourceManager.GetString("InputSource.3", resourceCulture);
            }
        }
        
        internal static string InputSource_4 {
            get {
                return ResourceManager.GetString("InputSource.4", resourceCulture);
            }
        }
        
        internal static string InputSource_5 {
            get {
                return ResourceManager.GetString("InputSource.5", resourceCulture);
            }
        }
        
        internal static string InputValidationTooltip_1 {
            get {
                return ResourceManager.GetString("InputValidationTooltip.1", resourceCulture);
            }
        }
        
        internal static string InputValidationTooltip_2 {
            get {
                return ResourceManager.GetString("InputValidationTooltip.2", resourceCulture);
            }
        }
        
        internal static string InputValidationTooltip_3 {
            get {
                return ResourceManager.GetString("InputValidationTooltip.3", resourceCulture);
            }
        }
        
        internal static string InputValidationTooltip_4 {
            get {
                return ResourceManager.GetString("InputValidationTooltip.4", resourceCulture);
            }
        }
        
        internal static string InputValidationTooltip_5 {
            get {
                return ResourceManager.GetString("InputValidationTooltip.5", resourceCulture);
            }
        }
        
        internal static string InsertChart {
            get {
                return ResourceManager.GetString("InsertChart", resourceCulture);
            }
        }
        
        internal static string InsertComment {
            get {
                return ResourceManager.GetString("InsertComment", resourceCulture);
            }
        }
        
        internal static string InsertComment_Duplicate_1_ {
            get {
                return ResourceManager.GetString("InsertComment_Duplicate[1]", resourceCulture);
            }
        }
        
        internal static string InsertRowAbove {
            get {
                return ResourceManager.GetString("InsertRowAbove", resourceCulture);
            }
        }
        
        internal static string IntelGraphicsCommandCenter {
            get {
                return ResourceManager.GetString("IntelGraphicsCommandCenter", resourceCulture);
            }
        }
        
        internal static string IntelManagementAndSecurityStatus {
            get {
                return ResourceManager.GetString("IntelManagementAndSecurityStatus", resourceCulture);
            }
        }
        
        internal static string IntelOptaneMemoryAndStorageManagement {
            get {
                return ResourceManager.GetString("IntelOptaneMemoryAndStorageManagement", resourceCulture);
            }
        }
        
        internal static string InvalidURL {
            get {
                return ResourceManager.GetString("InvalidURL", resourceCulture);
            }
        }
        
        internal static string Inverse {
            get {
                return ResourceManager.GetString("Inverse", resourceCulture);
            }
        }
        
        internal static string ITLockToolTip_0 {
            get {
                return ResourceManager.GetString("ITLockToolTip.0", resourceCulture);
            }
        }
        
        internal static string Keyboard {
            get {
                return ResourceManager.GetString("Keyboard", resourceCulture);
            }
        }
        
        internal static string Keyboard_2 {
            get {
                return ResourceManager.GetString("Keyboard.2", resourceCulture);
            }
        }
        
        internal static string Keyboard_20 {
            get {
                return ResourceManager.GetString("Keyboard.20", resourceCulture);
            }
        }
        
        internal static string Keyboard_21 {
            get {
                return ResourceManager.GetString("Keyboard.21", resourceCulture);
            }
        }
        
        internal static string Keyboard_3 {
            get {
                return ResourceManager.GetString("Keyboard.3", resourceCulture);
            }
        }
        
        internal static string Keyboard_4 {
            get {
                return ResourceManager.GetString("Keyboard.4", resourceCulture);
            }
        }
        
        internal static string Keyboard_5 {
            get {
                return ResourceManager.GetString("Keyboard.5", resourceCulture);
            }
        }
        
        internal static string Keyboard_lock_key {
            get {
                return ResourceManager.GetString("Keyboard_lock_key", resourceCulture);
            }
        }
        
        internal static string KeyCustomization_0 {
            get {
                return ResourceManager.GetString("KeyCustomization.0", resourceCulture);
            }
        }
        
        internal static string KeyCustomization_1 {
            get {
                return ResourceManager.GetString("KeyCustomization.1", resourceCulture);
            }
        }
        
        internal static string KeyCustomization_2 {
            get {
                return ResourceManager.GetString("KeyCustomization.2", resourceCulture);
            }
        }
        
        internal static string KeyCustomization_3 {
            get {
                return ResourceManager.GetString("KeyCustomization.3", resourceCulture);
            }
        }
        
        internal static string KeyCustomization_4 {
            get {
                return ResourceManager.GetString("KeyCustomization.4", resourceCulture);
            }
        }
        
        internal static string KeyCustomization_5 {
            get {
                return ResourceManager.GetString("KeyCustomization.5", resourceCulture);
            }
        }
        
        internal static string KeyCustomization_6 {
            get {
                return ResourceManager.GetString("KeyCustomization.6", resourceCulture);
            }
        }
        
        internal static string KeyCustomization_7 {
            get {
                return ResourceManager.GetString("KeyCustomization.7", resourceCulture);
            }
        }
        
        internal static string KeyCustomization_8 {
            get {
                return ResourceManager.GetString("KeyCustomization.8", resourceCulture);
            }
        }
        
        internal static string Keystroke {
            get {
                return ResourceManager.GetString("Keystroke", resourceCulture);
            }
        }
        
        internal static string KVM {
            get {
                return ResourceManager.GetString("KVM", resourceCulture);
            }
        }
        
        internal static string Kvm_0 {
            get {
                return ResourceManager.GetString("Kvm.0", resourceCulture);
            }
        }
        
        internal static string Kvm_1 {
            get {
                return ResourceManager.GetString("Kvm.1", resourceCulture);
            }
        }
        
        internal static string Kvm_10 {
            get {
                return ResourceManager.GetString("Kvm.10", resourceCulture);
            }
        }
        
        internal static string Kvm_11 {
            get {
                return ResourceManager.GetString("Kvm.11", resourceCulture);
            }
        }
        
        internal static string Kvm_12 {
            get {
                return ResourceManager.GetString("Kvm.12", resourceCulture);
            }
        }
        
        internal static string Kvm_13 {
            get {
                return ResourceManager.GetString("Kvm.13", resourceCulture);
            }
        }
        
        internal static string Kvm_14 {
            get {
                return ResourceManager.GetString("Kvm.14", resourceCulture);
            }
        }
        
        internal static string Kvm_15 {
            get {
                return ResourceManager.GetString("Kvm.15", resourceCulture);
            }
        }
        
        internal static string Kvm_16 {
            get {
                return ResourceManager.GetString("Kvm.16", resourceCulture);
            }
        }
        
        internal static string Kvm_17 {
            get {
                return ResourceManager.GetString("Kvm.17", resourceCulture);
            }
        }
        
        internal static string Kvm_18 {
            get {
                return ResourceManager.GetString("Kvm.18", resourceCulture);
            }
        }
        
        internal static string Kvm_19 {
            get {
                return ResourceManager.GetString("Kvm.19", resourceCulture);
            }
        }
        
        internal static string Kvm_2 {
            get {
                return ResourceManager.GetString("Kvm.2", resourceCulture);
            }
        }
        
        internal static string Kvm_20 {
            get {
                return ResourceManager.GetString("Kvm.20", resourceCulture);
            }
        }
        
        internal static string Kvm_21 {
            get {
                return ResourceManager.GetString("Kvm.21", resourceCulture);
            }
        }
        
        internal static string Kvm_22 {
            get {
                return ResourceManager.GetString("Kvm.22", resourceCulture);
            }
        }
        
        internal static string Kvm_23 {
            get {
                return ResourceManager.GetString("Kvm.23", resourceCulture);
            }
        }
        
        internal static string Kvm_24 {
            get {
                return ResourceManager.GetString("Kvm.24", resourceCulture);
            }
        }
        
        internal static string Kvm_25 {
            get {
                return ResourceManager.GetString("Kvm.25", resourceCulture);
            }
        }
        
        internal static string Kvm_26 {
            get {
                return ResourceManager.GetString("Kvm.26", resourceCulture);
            }
        }
        
        internal static string Kvm_27 {
            get {
                return ResourceManager.GetString("Kvm.27", resourceCulture);
            }
        }
        
        internal static string Kvm_28 {
            get {
                return ResourceManager.GetString("Kvm.28", resourceCulture);
            }
        }
        
        internal static string Kvm_29 {
            get {
                return ResourceManager.GetString("Kvm.29", resourceCulture);
            }
        }
        
        internal static string Kvm_3 {
            get {
                return ResourceManager.GetString("Kvm.3", resourceCulture);
            }
        }
        
        internal static string Kvm_30 {
            get {
                return ResourceManager.GetString("Kvm.30", resourceCulture);
            }
        }
        
        internal static string Kvm_31 {
            get {
                return ResourceManager.GetString("Kvm.31", resourceCulture);
            }
        }
        
        internal static string Kvm_32 {
            get {
                return ResourceManager.GetString("Kvm.32", resourceCulture);
            }
        }
        
        internal static string Kvm_33 {
            get {
                return ResourceManager.GetString("Kvm.33", resourceCulture);
            }
        }
        
        internal static string Kvm_34 {
            get {
                return ResourceManager.GetString("Kvm.34", resourceCulture);
            }
        }
        
        internal static string Kvm_4 {
            get {
                return ResourceManager.GetString("Kvm.4", resourceCulture);
            }
        }
        
        internal static string Kvm_5 {
            get {
                return ResourceManager.GetString("Kvm.5", resourceCulture);
            }
        }
        
        internal static string Kvm_6 {
            get {
                return ResourceManager.GetString("Kvm.6", resourceCulture);
            }
        }
        
        internal static string Kvm_7 {
            get {
                return ResourceManager.GetString("Kvm.7", resourceCulture);
            }
        }
        
        internal static string Kvm_8 {
            get {
                return ResourceManager.GetString("Kvm.8", resourceCulture);
            }
        }
        
        internal static string Kvm_9 {
            get {
                return ResourceManager.GetString("Kvm.9", resourceCulture);
            }
        }
        
        internal static string Landscape {
            get {
                return ResourceManager.GetString("Landscape", resourceCulture);
            }
        }
        
        internal static string Landscape_flipped {
            get {
                return ResourceManager.GetString("Landscape_flipped", resourceCulture);
            }
        }
        
        internal static string Last_checked {
            get {
                return ResourceManager.GetString("Last_checked", resourceCulture);
            }
        }
        
        internal static string Layout {
            get {
                return ResourceManager.GetString("Layout", resourceCulture);
            }
        }
        
        internal static string Learn_more {
            get {
                return ResourceManager.GetString("Learn_more", resourceCulture);
            }
        }
        
        internal static string Learn_more_for_firmware {
            get {
                return ResourceManager.GetString("Learn_more_for_firmware", resourceCulture);
            }
        }
        
        internal static string Learn_more_for_software {
            get {
                return ResourceManager.GetString("Learn_more_for_software", resourceCulture);
            }
        }
        
        internal static string LearnMore {
            get {
                return ResourceManager.GetString("LearnMore", resourceCulture);
            }
        }
        
        internal static string LearnMoreMsg_0 {
            get {
                return ResourceManager.GetString("LearnMoreMsg.0", resourceCulture);
            }
        }
        
        internal static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }
        
        internal static string LeftClick {
            get {
                return ResourceManager.GetString("LeftClick", resourceCulture);
            }
        }
        
        internal static string Level_0 {
            get {
                return ResourceManager.GetString("Level_0", resourceCulture);
            }
        }
        
        internal static string Level_1 {
            get {
                return ResourceManager.GetString("Level_1", resourceCulture);
            }
        }
        
        internal static string Level_2 {
            get {
                return ResourceManager.GetString("Level_2", resourceCulture);
            }
        }
        
        internal static string Level_3 {
            get {
                return ResourceManager.GetString("Level_3", resourceCulture);
            }
        }
        
        internal static string LineartTooltip_0 {
            get {
                return ResourceManager.GetString("LineartTooltip.0", resourceCulture);
            }
        }
        
        internal static string LineartTooltip_1 {
            get {
                return ResourceManager.GetString("LineartTooltip.1", resourceCulture);
            }
        }
        
        internal static string Lock {
            get {
                return ResourceManager.GetString("Lock", resourceCulture);
            }
        }
        
        internal static string Low_battery_level {
            get {
                return ResourceManager.GetString("Low_battery_level", resourceCulture);
            }
        }
        
        internal static string Luminance {
            get {
                return ResourceManager.GetString("Luminance", resourceCulture);
            }
        }
        
        internal static string Mail {
            get {
                return ResourceManager.GetString("Mail", resourceCulture);
            }
        }
        
        internal static string Main {
            get {
                return ResourceManager.GetString("Main", resourceCulture);
            }
        }
        
        internal static string Manual {
            get {
                return ResourceManager.GetString("Manual", resourceCulture);
            }
        }
        
        internal static string ManufactureMonth {
            get {
                return ResourceManager.GetString("ManufactureMonth", resourceCulture);
            }
        }
        
        internal static string Maps {
            get {
                return ResourceManager.GetString("Maps", resourceCulture);
            }
        }
        
        internal static string MaximizeWindow {
            get {
                return ResourceManager.GetString("MaximizeWindow", resourceCulture);
            }
        }
        
        internal static string MaximumValue {
            get {
                return ResourceManager.GetString("MaximumValue", resourceCulture);
            }
        }
        
        internal static string MediaNextTrack {
            get {
                return ResourceManager.GetString("MediaNextTrack", resourceCulture);
            }
        }
        
        internal static string MediaPlayer {
            get {
                return ResourceManager.GetString("MediaPlayer", resourceCulture);
            }
        }
        
        internal static string MediaPlayPause {
            get {
                return ResourceManager.GetString("MediaPlayPause", resourceCulture);
            }
        }
        
        internal static string MediaPreviousTrack {
            get {
                return ResourceManager.GetString("MediaPreviousTrack", resourceCulture);
            }
        }
        
        internal static string Medium {
            get {
                return ResourceManager.GetString("Medium", resourceCulture);
            }
        }
        
        internal static string Mic {
            get {
                return ResourceManager.GetString("Mic", resourceCulture);
            }
        }
        
        internal static string Microsoft365Office {
            get {
                return ResourceManager.GetString("Microsoft365Office", resourceCulture);
            }
        }
        
        internal static string MicrosoftClipchamp {
            get {
                return ResourceManager.GetString("MicrosoftClipchamp", resourceCulture);
            }
        }
        
        internal static string MicrosoftDefender {
            get {
                return ResourceManager.GetString("MicrosoftDefender", resourceCulture);
            }
        }
        
        internal static string MicrosoftStore {
            get {
                return ResourceManager.GetString("MicrosoftStore", resourceCulture);
            }
        }
        
        internal static string MicrosoftTeams {
            get {
                return ResourceManager.GetString("MicrosoftTeams", resourceCulture);
            }
        }
        
        internal static string MicrosoftTeamsWorkSchool {
            get {
                return ResourceManager.GetString("MicrosoftTeamsWorkSchool", resourceCulture);
            }
        }
        
        internal static string MicrosoftToDo {
            get {
                return ResourceManager.GetString("MicrosoftToDo", resourceCulture);
            }
        }
        
        internal static string MiddleClick {
            get {
                return ResourceManager.GetString("MiddleClick", resourceCulture);
            }
        }
        
        internal static string Min {
            get {
                return ResourceManager.GetString("Min", resourceCulture);
            }
        }
        
        internal static string MinimizeWindow {
            get {
                return ResourceManager.GetString("MinimizeWindow", resourceCulture);
            }
        }
        
        internal static string MinimumValue {
            get {
                return ResourceManager.GetString("MinimumValue", resourceCulture);
            }
        }
        
        internal static string MKeyRadioGroup_1 {
            get {
                return ResourceManager.GetString("MKeyRadioGroup.1", resourceCulture);
            }
        }
        
        internal static string MKeyRadioGroup_2 {
            get {
                return ResourceManager.GetString("MKeyRadioGroup.2", resourceCulture);
            }
        }
        
        internal static string MKeyRadioGroup_3 {
            get {
                return ResourceManager.GetString("MKeyRadioGroup.3", resourceCulture);
            }
        }
        
        internal static string MonitorAssetReport_SaveFail {
            get {
                return ResourceManager.GetString("MonitorAssetReport_SaveFail", resourceCulture);
            }
        }
        
        internal static string Mouse {
            get {
                return ResourceManager.GetString("Mouse", resourceCulture);
            }
        }
        
        internal static string Mouse_0 {
            get {
                return ResourceManager.GetString("Mouse.0", resourceCulture);
            }
        }
        
        internal static string Mouse_1 {
            get {
                return ResourceManager.GetString("Mouse.1", resourceCulture);
            }
        }
        
        internal static string Mouse_10 {
            get {
                return ResourceManager.GetString("Mouse.10", resourceCulture);
            }
        }
        
        internal static string Mouse_11 {
            get {
                return ResourceManager.GetString("Mouse.11", resourceCulture);
            }
        }
        
        internal static string Mouse_12 {
            get {
                return ResourceManager.GetString("Mouse.12", resourceCulture);
            }
        }
        
        internal static string Mouse_13 {
            get {
                return ResourceManager.GetString("Mouse.13", resourceCulture);
            }
        }
        
        internal static string Mouse_14 {
            get {
                return ResourceManager.GetString("Mouse.14", resourceCulture);
            }
        }
        
        internal static string Mouse_15 {
            get {
                return ResourceManager.GetString("Mouse.15", resourceCulture);
            }
        }
        
        internal static string Mouse_16 {
            get {
                return ResourceManager.GetString("Mouse.16", resourceCulture);
            }
        }
        
        internal static string Mouse_17 {
            get {
                return ResourceManager.GetString("Mouse.17", resourceCulture);
            }
        }
        
        internal static string Mouse_18 {
            get {
                return ResourceManager.GetString("Mouse.18", resourceCulture);
            }
        }
        
        internal static string Mouse_2 {
            get {
                return ResourceManager.GetString("Mouse.2", resourceCulture);
            }
        }
        
        internal static string Mouse_3 {
            get {
                return ResourceManager.GetString("Mouse.3", resourceCulture);
            }
        }
        
        internal static string Mouse_4 {
            get {
                return ResourceManager.GetString("Mouse.4", resourceCulture);
            }
        }
        
        internal static string Mouse_5 {
            get {
                return ResourceManager.GetString("Mouse.5", resourceCulture);
            }
        }
        
        internal static string Mouse_6 {
            get {
                return ResourceManager.GetString("Mouse.6", resourceCulture);
            }
        }
        
        internal static string Mouse_7 {
            get {
                return ResourceManager.GetString("Mouse.7", resourceCulture);
            }
        }
        
        internal static string Mouse_8 {
            get {
                return ResourceManager.GetString("Mouse.8", resourceCulture);
            }
        }
        
        internal static string Mouse_9 {
            get {
                return ResourceManager.GetString("Mouse.9", resourceCulture);
            }
        }
        
        internal static string MouseDPI_0 {
            get {
                return ResourceManager.GetString("MouseDPI.0", resourceCulture);
            }
        }
        
        internal static string MouseDPI_1 {
            get {
                return ResourceManager.GetString("MouseDPI.1", resourceCulture);
            }
        }
        
        internal static string MouseDPI_2 {
            get {
                return ResourceManager.GetString("MouseDPI.2", resourceCulture);
            }
        }
        
        internal static string MouseDPI_WarningMsg_0 {
            get {
                return ResourceManager.GetString("MouseDPI_WarningMsg.0", resourceCulture);
            }
        }
        
        internal static string MouseDPI_WarningMsg_1 {
            get {
                return ResourceManager.GetString("MouseDPI_WarningMsg.1", resourceCulture);
            }
        }
        
        internal static string MouseDPI_WarningMsg_2 {
            get {
                return ResourceManager.GetString("MouseDPI_WarningMsg.2", resourceCulture);
            }
        }
        
        internal static string MouseDPI_WarningMsg_3 {
            get {
                return ResourceManager.GetString("MouseDPI_WarningMsg.3", resourceCulture);
            }
        }
        
        internal static string MouseDPI_WarningMsg_4 {
            get {
                return ResourceManager.GetString("MouseDPI_WarningMsg.4", resourceCulture);
            }
        }
        
        internal static string MouseSettings_0 {
            get {
                return ResourceManager.GetString("MouseSettings.0", resourceCulture);
            }
        }
        
        internal static string MouseSettings_1 {
            get {
                return ResourceManager.GetString("MouseSettings.1", resourceCulture);
            }
        }
        
        internal static string MouseSettings_2 {
            get {
                return ResourceManager.GetString("MouseSettings.2", resourceCulture);
            }
        }
        
        internal static string MouseSettings_3 {
            get {
                return ResourceManager.GetString("MouseSettings.3", resourceCulture);
            }
        }
        
        internal static string MouseSettings_4 {
            get {
                return ResourceManager.GetString("MouseSettings.4", resourceCulture);
            }
        }
        
        internal static string MouseSettings_5 {
            get {
                return ResourceManager.GetString("MouseSettings.5", resourceCulture);
            }
        }
        
        internal static string MouseSettings_6 {
            get {
                return ResourceManager.GetString("MouseSettings.6", resourceCulture);
            }
        }
        
        internal static string MouseSettings_7 {
            get {
                return ResourceManager.GetString("MouseSettings.7", resourceCulture);
            }
        }
        
        internal static string MouseSettings_8 {
            get {
                return ResourceManager.GetString("MouseSettings.8", resourceCulture);
            }
        }
        
        internal static string MouseTooltip_0 {
            get {
                return ResourceManager.GetString("MouseTooltip.0", resourceCulture);
            }
        }
        
        internal static string MouseTooltip_1 {
            get {
                return ResourceManager.GetString("MouseTooltip.1", resourceCulture);
            }
        }
        
        internal static string MouseTooltip_2 {
            get {
                return ResourceManager.GetString("MouseTooltip.2", resourceCulture);
            }
        }
        
        internal static string Movie {
            get {
                return ResourceManager.GetString("Movie", resourceCulture);
            }
        }
        
        internal static string Movie_HDR {
            get {
                return ResourceManager.GetString("Movie_HDR", resourceCulture);
            }
        }
        
        internal static string MoviesTV {
            get {
                return ResourceManager.GetString("MoviesTV", resourceCulture);
            }
        }
        
        internal static string Multimedia {
            get {
                return ResourceManager.GetString("Multimedia", resourceCulture);
            }
        }
        
        internal static string Multimedia_1 {
            get {
                return ResourceManager.GetString("Multimedia.1", resourceCulture);
            }
        }
        
        internal static string Multimedia_2 {
            get {
                return ResourceManager.GetString("Multimedia.2", resourceCulture);
            }
        }
        
        internal static string Multimedia_3 {
            get {
                return ResourceManager.GetString("Multimedia.3", resourceCulture);
            }
        }
        
        internal static string Multimedia_4 {
            get {
                return ResourceManager.GetString("Multimedia.4", resourceCulture);
            }
        }
        
        internal static string Multimedia_5 {
            get {
                return ResourceManager.GetString("Multimedia.5", resourceCulture);
            }
        }
        
        internal static string Multimedia_6 {
            get {
                return ResourceManager.GetString("Multimedia.6", resourceCulture);
            }
        }
        
        internal static string Multimedia_7 {
            get {
                return ResourceManager.GetString("Multimedia.7", resourceCulture);
            }
        }
        
        internal static string Multimedia_8 {
            get {
                return ResourceManager.GetString("Multimedia.8", resourceCulture);
            }
        }
        
        internal static string MultimediaActions {
            get {
                return ResourceManager.GetString("MultimediaActions", resourceCulture);
            }
        }
        
        internal static string Music {
            get {
                return ResourceManager.GetString("Music", resourceCulture);
            }
        }
        
        internal static string MyHome {
            get {
                return ResourceManager.GetString("MyHome", resourceCulture);
            }
        }
    }
}
