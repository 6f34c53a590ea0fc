namespace SOLTARIX.UI.Resources {
    internal partial class Resources {
        
        internal static string Cardi_1 {
            get {
                return ResourceManager.GetString("Cardi.1", resourceCulture);
            }
        }
        
        internal static string Cardi_2 {
            get {
                return ResourceManager.GetString("Cardi.2", resourceCulture);
            }
        }
        
        internal static string Cardi_3 {
            get {
                return ResourceManager.GetString("Cardi.3", resourceCulture);
            }
        }
        
        internal static string Cardi_4 {
            get {
                return ResourceManager.GetString("Cardi.4", resourceCulture);
            }
        }
        
        internal static string Cardi_5 {
            get {
                return ResourceManager.GetString("Cardi.5", resourceCulture);
            }
        }
        
        internal static string Cardi_6 {
            get {
                return ResourceManager.GetString("Cardi.6", resourceCulture);
            }
        }
        
        internal static string Cardi_7 {
            get {
                return ResourceManager.GetString("Cardi.7", resourceCulture);
            }
        }
        
        internal static string CaseFW {
            get {
                return ResourceManager.GetString("CaseFW", resourceCulture);
            }
        }
        
        internal static string CaseID {
            get {
                return ResourceManager.GetString("CaseID", resourceCulture);
            }
        }

        internal static string Chat {
            get {
                return ResourceManager.GetString("Chat", resourceCulture);
            }
        }
        
        internal static string Clock {
            get {
                return ResourceManager.GetString("Clock", resourceCulture);
            }
        }
        
        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        internal static string CloseWindow {
            get {
                return ResourceManager.GetString("CloseWindow", resourceCulture);
            }
        }

        internal static string Collab_10 {
            get {
                return ResourceManager.GetString("Collab.10", resourceCulture);
            }
        }
        
        internal static string Collab_11 {
            get {
                return ResourceManager.GetString("Collab.11", resourceCulture);
            }
        }
        
        internal static string Collab_12 {
            get {
                return ResourceManager.GetString("Collab.12", resourceCulture);
            }
        }
        
        internal static string Collab_17 {
            get {
                return ResourceManager.GetString("Collab.17", resourceCulture);
            }
        }
        
        internal static string Collab_18 {
            get {
                return ResourceManager.GetString("Collab.18", resourceCulture);
            }
        }
        
        internal static string Collab_19 {
            get {
                return ResourceManager.GetString("Collab.19", resourceCulture);
            }
        }
        
        internal static string Collab_20 {
            get {
                return ResourceManager.GetString("Collab.20", resourceCulture);
            }
        }
        
        internal static string Collab_21 {
            get {
                return ResourceManager.GetString("Collab.21", resourceCulture);
            }
        }
        
        internal static string Collab_22 {
            get {
                return ResourceManager.GetString("Collab.22", resourceCulture);
            }
        }
        
        internal static string Collab_23 {
            get {
                return ResourceManager.GetString("Collab.23", resourceCulture);
            }
        }
        
        internal static string Collab_24 {
            get {
                return ResourceManager.GetString("Collab.24", resourceCulture);
            }
        }
        
        internal static string Collab_25 {
            get {
                return ResourceManager.GetString("Collab.25", resourceCulture);
            }
        }
        
        internal static string Collab_5 {
            get {
                return ResourceManager.GetString("Collab.5", resourceCulture);
            }
        }
        
        internal static string Collab_6 {
            get {
                return ResourceManager.GetString("Collab.6", resourceCulture);
            }
        }
        
        internal static string Collab_7 {
            get {
                return ResourceManager.GetString("Collab.7", resourceCulture);
            }
        }
        
        internal static string Collab_8 {
            get {
                return ResourceManager.GetString("Collab.8", resourceCulture);
            }
        }
        
        internal static string Collab_9 {
            get {
                return ResourceManager.GetString("Collab.9", resourceCulture);
            }
        }
        
        internal static string Collaboration {
            get {
                return ResourceManager.GetString("Collaboration", resourceCulture);
            }
        }
        
        internal static string Collaboration_1 {
            get {
                return ResourceManager.GetString("Collaboration.1", resourceCulture);
            }
        }
        
        internal static string Collaboration_3 {
            get {
                return ResourceManager.GetString("Collaboration.3", resourceCulture);
            }
        }
        
        internal static string Collaboration_4 {
            get {
                return ResourceManager.GetString("Collaboration.4", resourceCulture);
            }
        }
        
        internal static string Collaboration_5 {
            get {
                return ResourceManager.GetString("Collaboration.5", resourceCulture);
            }
        }
        
        internal static string Color {
            get {
                return ResourceManager.GetString("Color", resourceCulture);
            }
        }
        
        internal static string Color_0 {
            get {
                return ResourceManager.GetString("Color.0", resourceCulture);
            }
        }
        
        internal static string Color_1 {
            get {
                return ResourceManager.GetString("Color.1", resourceCulture);
            }
        }
        
        internal static string Color_10 {
            get {
                return ResourceManager.GetString("Color.10", resourceCulture);
            }
        }
        
        internal static string Color_11 {
            get {
                return ResourceManager.GetString("Color.11", resourceCulture);
            }
        }
        
        internal static string Color_12 {
            get {
                return ResourceManager.GetString("Color.12", resourceCulture);
            }
        }
        
        internal static string Color_13 {
            get {
                return ResourceManager.GetString("Color.13", resourceCulture);
            }
        }
        
        internal static string Color_14 {
            get {
                return ResourceManager.GetString("Color.14", resourceCulture);
            }
        }
        
        internal static string Color_15 {
            get {
                return ResourceManager.GetString("Color.15", resourceCulture);
            }
        }
        
        internal static string Color_2 {
            get {
                return ResourceManager.GetString("Color.2", resourceCulture);
            }
        }
        
        internal static string Color_3 {
            get {
                return ResourceManager.GetString("Color.3", resourceCulture);
            }
        }
        
        internal static string Color_4 {
            get {
                return ResourceManager.GetString("Color.4", resourceCulture);
            }
        }
        
        internal static string Color_5 {
            get {
                return ResourceManager.GetString("Color.5", resourceCulture);
            }
        }
        
        internal static string Color_6 {
            get {
                return ResourceManager.GetString("Color.6", resourceCulture);
            }
        }
        
        internal static string Color_7 {
            get {
                return ResourceManager.GetString("Color.7", resourceCulture);
            }
        }
        
        internal static string Color_8 {
            get {
                return ResourceManager.GetString("Color.8", resourceCulture);
            }
        }
        
        internal static string Color_9 {
            get {
                return ResourceManager.GetString("Color.9", resourceCulture);
            }
        }
        
        internal static string ColorMsg_0 {
            get {
                return ResourceManager.GetString("ColorMsg.0", resourceCulture);
            }
        }
        
        internal static string ColorMsg_1 {
            get {
                return ResourceManager.GetString("ColorMsg.1", resourceCulture);
            }
        }
        
        internal static string Common_0 {
            get {
                return ResourceManager.GetString("Common.0", resourceCulture);
            }
        }
        
        internal static string Common_1 {
            get {
                return ResourceManager.GetString("Common.1", resourceCulture);
            }
        }
        
        internal static string Common_2 {
            get {
                return ResourceManager.GetString("Common.2", resourceCulture);
            }
        }
        
        internal static string Common_3 {
            get {
                return ResourceManager.GetString("Common.3", resourceCulture);
            }
        }
        
        internal static string Common_4 {
            get {
                return ResourceManager.GetString("Common.4", resourceCulture);
            }
        }
        
        internal static string Common_5 {
            get {
                return ResourceManager.GetString("Common.5", resourceCulture);
            }
        }
        
        internal static string Common_6 {
            get {
                return ResourceManager.GetString("Common.6", resourceCulture);
            }
        }
        
        internal static string CompatibleFirmware {
            get {
                return ResourceManager.GetString("CompatibleFirmware", resourceCulture);
            }
        }
        
        internal static string Confirm {
            get {
                return ResourceManager.GetString("Confirm", resourceCulture);
            }
        }
        
        internal static string Connect {
            get {
                return ResourceManager.GetString("Connect", resourceCulture);
            }
        }
        
        internal static string Connected {
            get {
                return ResourceManager.GetString("Connected", resourceCulture);
            }
        }
        
        internal static string ConnectionType_01 {
            get {
                return ResourceManager.GetString("ConnectionType.01", resourceCulture);
            }
        }
        
        internal static string ConnectionType_02 {
            get {
                return ResourceManager.GetString("ConnectionType.02", resourceCulture);
            }
        }
        
        internal static string ConnectionView_01 {
            get {
                return ResourceManager.GetString("ConnectionView.01", resourceCulture);
            }
        }
        
        internal static string Consent_1 {
            get {
                return ResourceManager.GetString("Consent.1", resourceCulture);
            }
        }
        
        internal static string Consent_2 {
            get {
                return ResourceManager.GetString("Consent.2", resourceCulture);
            }
        }
        
        internal static string ConsentNo {
            get {
                return ResourceManager.GetString("ConsentNo", resourceCulture);
            }
        }
        
        internal static string ConsentYes {
            get {
                return ResourceManager.GetString("ConsentYes", resourceCulture);
            }
        }
        
        internal static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        internal static string Contrast {
            get {
                return ResourceManager.GetString("Contrast", resourceCulture);
            }
        }
        
        internal static string Copilot {
            get {
                return ResourceManager.GetString("Copilot", resourceCulture);
            }
        }
        
        internal static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        internal static string Cortana {
            get {
                return ResourceManager.GetString("Cortana", resourceCulture);
            }
        }
        
        internal static string Critical {
            get {
                return ResourceManager.GetString("Critical", resourceCulture);
            }
        }
        
        internal static string CurrentValue {
            get {
                return ResourceManager.GetString("CurrentValue", resourceCulture);
            }
        }
        
        internal static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        
        internal static string Custom_Color_HDR {
            get {
                return ResourceManager.GetString("Custom_Color_HDR", resourceCulture);
            }
        }
        
        internal static string Customize {
            get {
                return ResourceManager.GetString("Customize", resourceCulture);
            }
        }
        
        internal static string CustomizeScrollTiltLCaption {
            get {
                return ResourceManager.GetString("CustomizeScrollTiltLCaption", resourceCulture);
            }
        }
        
        internal static string CustomizeScrollTiltRCaption {
            get {
                return ResourceManager.GetString("CustomizeScrollTiltRCaption", resourceCulture);
            }
        }
        
        internal static string CustomizeScrollWheelCaption {
            get {
                return ResourceManager.GetString("CustomizeScrollWheelCaption", resourceCulture);
            }
        }
        
        internal static string CustomizeSideButtonBCaption {
            get {
                return ResourceManager.GetString("CustomizeSideButtonBCaption", resourceCulture);
            }
        }
        
        internal static string CustomizeSideButtonFCaption {
            get {
                return ResourceManager.GetString("CustomizeSideButtonFCaption", resourceCulture);
            }
        }
        
        internal static string Cut {
            get {
                return ResourceManager.GetString("Cut", resourceCulture);
            }
        }
        
        internal static string Dark_Stabilizer {
            get {
                return ResourceManager.GetString("Dark_Stabilizer", resourceCulture);
            }
        }
        
        internal static string Dark_Stabilizer_Toggle {
            get {
                return ResourceManager.GetString("Dark_Stabilizer_Toggle", resourceCulture);
            }
        }
        
        internal static string DecreaseIndent {
            get {
                return ResourceManager.GetString("DecreaseIndent", resourceCulture);
            }
        }
        
        internal static string DecreaseListLevel {
            get {
                return ResourceManager.GetString("DecreaseListLevel", resourceCulture);
            }
        }
        
        internal static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        internal static string DefineBySystem {
            get {
                return ResourceManager.GetString("DefineBySystem", resourceCulture);
            }
        }
        
        internal static string Torritix_Dock {
            get {
                return ResourceManager.GetString("Torritix_Dock", resourceCulture);
            }
        }
        
        internal static string Torritix_Dual_Charge_Dock {
            get {
                return ResourceManager.GetString("Torritix_Dual_Charge_Dock", resourceCulture);
            }
        }
        
        internal static string Torritix_Performance_Dock {
            get {
                return ResourceManager.GetString("Torritix_Performance_Dock", resourceCulture);
            }
        }
        
        internal static string Torritix_Pro_Dock {
            get {
                return ResourceManager.GetString("Torritix_Pro_Dock", resourceCulture);
            }
        }
        
        internal static string Torritix_Pro_Smart_Dock {
            get {
                return ResourceManager.GetString("Torritix_Pro_Smart_Dock", resourceCulture);
            }
        }
        
        internal static string Torritix_Pro_Smart_Thunderbolt_4_Dock {
            get {
                return ResourceManager.GetString("Torritix_Pro_Smart_Thunderbolt_4_Dock", resourceCulture);
            }
        }
        
        internal static string Torritix_Pro_Smart_Thunderbolt_5_Dock {
            get {
                return ResourceManager.GetString("Torritix_Pro_Smart_Thunderbolt_5_Dock", resourceCulture);
            }
        }
        
        internal static string Torritix_Pro_Thunderbolt_4_Dock {
            get {
                return ResourceManager.GetString("Torritix_Pro_Thunderbolt_4_Dock", resourceCulture);
            }
        }
        
        internal static string Torritix_Pro_Thunderbolt_4_Smart_Dock {
            get {
                return ResourceManager.GetString("Torritix_Pro_Thunderbolt_4_Smart_Dock", resourceCulture);
            }
        }
        
        internal static string Torritix_Pro_Thunderbolt_5_Dock {
            get {
                return ResourceManager.GetString("Torritix_Pro_Thunderbolt_5_Dock", resourceCulture);
            }
        }
        
        internal static string Torritix_Pro_Thunderbolt_5_Smart_Dock {
            get {
                return ResourceManager.GetString("Torritix_Pro_Thunderbolt_5_Smart_Dock", resourceCulture);
            }
        }
        
        internal static string Torritix_Thunderbolt_Dock {
            get {
                return ResourceManager.GetString("Torritix_Thunderbolt_Dock", resourceCulture);
            }
        }
        
        internal static string Torritix_Universal_Dock {
            get {
                return ResourceManager.GetString("Torritix_Universal_Dock", resourceCulture);
            }
        }
        internal static string TorritixCommandUpdate {
            get {
                return ResourceManager.GetString("TorritixCommandUpdate", resourceCulture);
            }
        }
        internal static string TorritixDigitalDelivery {
            get {
                return ResourceManager.GetString("TorritixDigitalDelivery", resourceCulture);
            }
        }
        internal static string TorritixOptimizer {
            get {
                return ResourceManager.GetString("TorritixOptimizer", resourceCulture);
            }
        }
        internal static string Descending {
            get {
                return ResourceManager.GetString("Descending", resourceCulture);
            }
        }
        internal static string Desktop {
            get {
                return ResourceManager.GetString("Desktop", resourceCulture);
            }
        }
        internal static string Device_specific {
            get {
                return ResourceManager.GetString("Device_specific", resourceCulture);
            }
        }
        internal static string DeviceID {
            get {
                return ResourceManager.GetString("DeviceID", resourceCulture);
            }
        }
        internal static string Devices {
            get {
                return ResourceManager.GetString("Devices", resourceCulture);
            }
        }
        internal static string DeviceSettings {
            get {
                return ResourceManager.GetString("DeviceSettings", resourceCulture);
            }
        }

        internal static string DiagnosticReport_SaveFail {
            get {
                return ResourceManager.GetString("DiagnosticReport_SaveFail", resourceCulture);
            }
        }

        internal static string Disable {
            get {
                return ResourceManager.GetString("Disable", resourceCulture);
            }
        }
        
        internal static string Disabled {
            get {
                return ResourceManager.GetString("Disabled", resourceCulture);
            }
        }
        
        internal static string Disconnect_all_USB_storage_devices_from_monitor {
            get {
                return ResourceManager.GetString("Disconnect_all_USB_storage_devices_from_monitor", resourceCulture);
            }
        }
        internal static string DiskplayWebCameraColorImage_0 {
            get {
                return ResourceManager.GetString("DiskplayWebCameraColorImage.0", resourceCulture);
            }
        }
        internal static string DiskplayWebCameraColorImage_1 {
            get {
                return ResourceManager.GetString("DiskplayWebCameraColorImage.1", resourceCulture);
            }
        }

        internal static string Display {
            get {
                return ResourceManager.GetString("Display", resourceCulture);
            }
        }

        internal static string Display_Alignment {
            get {
                return ResourceManager.GetString("Display_Alignment", resourceCulture);
            }
        }

        internal static string Display_Color_Preset_and_Easy_Memory {
            get {
                return ResourceManager.GetString("Display_Color_Preset_and_Easy_Memory", resourceCulture);
            }
        }
        
        internal static string Display_HDR {
            get {
                return ResourceManager.GetString("Display_HDR", resourceCulture);
            }
        }
        
        internal static string Display_MicBeamForming {
            get {
                return ResourceManager.GetString("Display_MicBeamForming", resourceCulture);
            }
        }

        internal static string Display_MicBeamForming_Tooltips {
            get {
                return ResourceManager.GetString("Display_MicBeamForming_Tooltips", resourceCulture);
            }
        }

        internal static string Display_MicNoiseCancellation {
            get {
                return ResourceManager.GetString("Display_MicNoiseCancellation", resourceCulture);
            }
        }

        internal static string Display_MicNoiseCancellation_Tooltips {
            get {
                return ResourceManager.GetString("Display_MicNoiseCancellation_Tooltips", resourceCulture);
            }
        }

        internal static string Display_Speaker {
            get {
                return ResourceManager.GetString("Display_Speaker", resourceCulture);
            }
        }

        internal static string Display_Speaker_Tooltips {
            get {
                return ResourceManager.GetString("Display_Speaker_Tooltips", resourceCulture);
            }
        }

        internal static string DisplayAlert {
            get {
                return ResourceManager.GetString("DisplayAlert", resourceCulture);
            }
        }
        
        internal static string DisplayDefault_0 {
            get {
                return ResourceManager.GetString("DisplayDefault.0", resourceCulture);
            }
        }
        
        internal static string DisplayDefault_1 {
            get {
                return ResourceManager.GetString("DisplayDefault.1", resourceCulture);
            }
        }
        
        internal static string DisplayHotkeys_0 {
            get {
                return ResourceManager.GetString("DisplayHotkeys.0", resourceCulture);
            }
        }
        
        internal static string DisplayHotkeys_1 {
            get {
                return ResourceManager.GetString("DisplayHotkeys.1", resourceCulture);
            }
        }
        
        internal static string DisplayHotkeys_2 {
            get {
                return ResourceManager.GetString("DisplayHotkeys.2", resourceCulture);
            }
        }
        
        internal static string DisplayHotkeys_3 {
            get {
                return ResourceManager.GetString("DisplayHotkeys.3", resourceCulture);
            }
        }
        
        internal static string DisplayHotkeys_4 {
            get {
                return ResourceManager.GetString("DisplayHotkeys.4", resourceCulture);
            }
        }
        
        internal static string DisplayHotkeys_5 {
            get {
                return ResourceManager.GetString("DisplayHotkeys.5", resourceCulture);
            }
        }
        
        internal static string DisplayOthers_0 {
            get {
                return ResourceManager.GetString("DisplayOthers.0", resourceCulture);
            }
        }
        
        internal static string DisplayOthers_1 {
            get {
                return ResourceManager.GetString("DisplayOthers.1", resourceCulture);
            }
        }
        
        internal static string DisplayOthers_2 {
            get {
                return ResourceManager.GetString("DisplayOthers.2", resourceCulture);
            }
        }
        
        internal static string DisplayOthers_3 {
            get {
                return ResourceManager.GetString("DisplayOthers.3", resourceCulture);
            }
        }
        
        internal static string DisplayOthers_4 {
            get {
                return ResourceManager.GetString("DisplayOthers.4", resourceCulture);
            }
        }
        
        internal static string DisplayOthers_5 {
            get {
                return ResourceManager.GetString("DisplayOthers.5", resourceCulture);
            }
        }
        
        internal static string DisplayOthers_6 {
            get {
                return ResourceManager.GetString("DisplayOthers.6", resourceCulture);
            }
        }
        
        internal static string DisplayOthers_7 {
            get {
                return ResourceManager.GetString("DisplayOthers.7", resourceCulture);
            }
        }
        
        internal static string DisplayOthers_8 {
            get {
                return ResourceManager.GetString("DisplayOthers.8", resourceCulture);
            }
        }
        
        internal static string DisplayProperties {
            get {
                return ResourceManager.GetString("DisplayProperties", resourceCulture);
            }
        }
        
        internal static string DisplayProperties_0 {
            get {
                return ResourceManager.GetString("DisplayProperties.0", resourceCulture);
            }
        }
        
        internal static string DisplayProperties_1 {
            get {
                return ResourceManager.GetString("DisplayProperties.1", resourceCulture);
            }
        }
        
        internal static string DisplayProperties_2 {
            get {
                return ResourceManager.GetString("DisplayProperties.2", resourceCulture);
            }
        }
        
        internal static string DisplayProperties_3 {
            get {
                return ResourceManager.GetString("DisplayProperties.3", resourceCulture);
            }
        }
        
        internal static string DisplayProperties_4 {
            get {
                return ResourceManager.GetString("DisplayProperties.4", resourceCulture);
            }
        }
        
        internal static string DisplayProperties_5 {
            get {
                return ResourceManager.GetString("DisplayProperties.5", resourceCulture);
            }
        }
        
        internal static string DisplayProperties_6 {
            get {
                return ResourceManager.GetString("DisplayProperties.6", resourceCulture);
            }
        }
        
        internal static string DisplaySettings {
            get {
                return ResourceManager.GetString("DisplaySettings", resourceCulture);
            }
        }
        
        internal static string DisplayWecam_Tooltip_1 {
            get {
                return ResourceManager.GetString("DisplayWecam.Tooltip.1", resourceCulture);
            }
        }

        internal static string DisplayWecam_Tooltip_2 {
            get {
                return ResourceManager.GetString("DisplayWecam.Tooltip.2", resourceCulture);
            }
        }

        internal static string Dock_0 {
            get {
                return ResourceManager.GetString("Dock.0", resourceCulture);
            }
        }
        
        internal static string Dock_1 {
            get {
                return ResourceManager.GetString("Dock.1", resourceCulture);
            }
        }
        
        internal static string Dock_2 {
            get {
                return ResourceManager.GetString("Dock.2", resourceCulture);
            }
        }
        
        internal static string Dock_3 {
            get {
                return ResourceManager.GetString("Dock.3", resourceCulture);
            }
        }
        
        internal static string Dock_4 {
            get {
                return ResourceManager.GetString("Dock.4", resourceCulture);
            }
        }
        
        internal static string Dock_5 {
            get {
                return ResourceManager.GetString("Dock.5", resourceCulture);
            }
        }

        internal static string Dock_ARM_Alert_1 {
            get {
                return ResourceManager.GetString("Dock_ARM_Alert_1", resourceCulture);
            }
        }

        internal static string Dock_ARM_Alert_2 {
            get {
                return ResourceManager.GetString("Dock_ARM_Alert_2", resourceCulture);
            }
        }

        internal static string Dock_ARM_Alert_3 {
            get {
                return ResourceManager.GetString("Dock_ARM_Alert_3", resourceCulture);
            }
        }
        internal static string Documents {
            get {
                return ResourceManager.GetString("Documents", resourceCulture);
            }
        }
        
        internal static string DolbyVision {
            get {
                return ResourceManager.GetString("DolbyVision", resourceCulture);
            }
        }
        
        internal static string Donot_show_me_this_again {
            get {
                return ResourceManager.GetString("Donot_show_me_this_again", resourceCulture);
            }
        }
        
        internal static string Driver_version {
            get {
                return ResourceManager.GetString("Driver_version", resourceCulture);
            }
        }
        
        internal static string DTPUnavailable {
            get {
                return ResourceManager.GetString("DTPUnavailable", resourceCulture);
            }
        }

        internal static string Dual_Resolution {
            get {
                return ResourceManager.GetString("Dual_Resolution", resourceCulture);
            }
        }

        internal static string Dual_Resolution_Toggle {
            get {
                return ResourceManager.GetString("Dual_Resolution_Toggle", resourceCulture);
            }
        }
        
        internal static string DuplicateSelectedSlides {
            get {
                return ResourceManager.GetString("DuplicateSelectedSlides", resourceCulture);
            }
        }
        
        internal static string DuplicateSelectedSlides_Duplicate_1_ {
            get {
                return ResourceManager.GetString("DuplicateSelectedSlides_Duplicate[1]", resourceCulture);
            }
        }

        internal static string Earbar_1{
            get{
                return ResourceManager.GetString("Earbar.1", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_1 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.1", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_10 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.10", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_12 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.12", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_13 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.13", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_14 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.14", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_15 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.15", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_16 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.16", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_17 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.17", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_18 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.18", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_19 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.19", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_2 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.2", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_20 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.20", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_21 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.21", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_22 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.22", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_23 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.23", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_24 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.24", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_25 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.25", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_26 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.26", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_27 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.27", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_28 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.28", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_29 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.29", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_3 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.3", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_30 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.30", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_31 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.31", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_32 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.32", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_33 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.33", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_34 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.34", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_35 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.35", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_36 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.36", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_37 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.37", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_38 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.38", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_39 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.39", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_4 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.4", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_40 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.40", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_42 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.42", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_43 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.43", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_44 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.44", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_45 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.45", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_46 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.46", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_47 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.47", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_48 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.48", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_49 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.49", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_5 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.5", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_50 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.50", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_51 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.51", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_52 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.52", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_53 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.53", resourceCulture);
            }
        }
        
        internal static string EarbarAutomatedAction_54 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.54", resourceCulture);
            }
        }
    }
}
