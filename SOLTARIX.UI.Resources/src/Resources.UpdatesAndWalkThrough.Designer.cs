namespace SOLTARIX.UI.Resources
{
    using System;
    
    
    internal partial class Resources {
        
        internal static string Shutdown {
            get {
                return ResourceManager.GetString("Shutdown", resourceCulture);
            }
        }
        
        internal static string SignOut {
            get {
                return ResourceManager.GetString("SignOut", resourceCulture);
            }
        }
        
        internal static string Sleep {
            get {
                return ResourceManager.GetString("Sleep", resourceCulture);
            }
        }
        
        internal static string slot {
            get {
                return ResourceManager.GetString("slot", resourceCulture);
            }
        }
        
        internal static string Slow {
            get {
                return ResourceManager.GetString("Slow", resourceCulture);
            }
        }
        
        internal static string SmartHDR {
            get {
                return ResourceManager.GetString("SmartHDR", resourceCulture);
            }
        }
        
        internal static string Smooth {
            get {
                return ResourceManager.GetString("Smooth", resourceCulture);
            }
        }
        
        internal static string SnippingTool {
            get {
                return ResourceManager.GetString("SnippingTool", resourceCulture);
            }
        }
        
        internal static string Software_update {
            get {
                return ResourceManager.GetString("Software_update", resourceCulture);
            }
        }
        
        internal static string Software_version {
            get {
                return ResourceManager.GetString("Software_version", resourceCulture);
            }
        }
        
        internal static string SolitaireCasualGames {
            get {
                return ResourceManager.GetString("SolitaireCasualGames", resourceCulture);
            }
        }
        
        internal static string SortAtoZ {
            get {
                return ResourceManager.GetString("SortAtoZ", resourceCulture);
            }
        }
        
        internal static string SortByName {
            get {
                return ResourceManager.GetString("SortByName", resourceCulture);
            }
        }
        
        internal static string Soundbar_0 {
            get {
                return ResourceManager.GetString("Soundbar.0", resourceCulture);
            }
        }
        
        internal static string Soundbar_1 {
            get {
                return ResourceManager.GetString("Soundbar.1", resourceCulture);
            }
        }
        
        internal static string SoundOutput {
            get {
                return ResourceManager.GetString("SoundOutput", resourceCulture);
            }
        }
        
        internal static string SoundRecorder {
            get {
                return ResourceManager.GetString("SoundRecorder", resourceCulture);
            }
        }
        
        internal static string Spatial_Audio {
            get {
                return ResourceManager.GetString("Spatial_Audio", resourceCulture);
            }
        }
        
        internal static string Spatial_Audio_Tooltips {
            get {
                return ResourceManager.GetString("Spatial_Audio_Tooltips", resourceCulture);
            }
        }
        
        internal static string SpeakerAudioPreset_0 {
            get {
                return ResourceManager.GetString("SpeakerAudioPreset.0", resourceCulture);
            }
        }
        
        internal static string SpeakerAudioPreset_1 {
            get {
                return ResourceManager.GetString("SpeakerAudioPreset.1", resourceCulture);
            }
        }
        
        internal static string SpeakerAudioPreset_2 {
            get {
                return ResourceManager.GetString("SpeakerAudioPreset.2", resourceCulture);
            }
        }
        
        internal static string SpeakerAudioPreset_3 {
            get {
                return ResourceManager.GetString("SpeakerAudioPreset.3", resourceCulture);
            }
        }
        
        internal static string SpeakerAudioPreset_4 {
            get {
                return ResourceManager.GetString("SpeakerAudioPreset.4", resourceCulture);
            }
        }
        
        internal static string SpeakerAudioSettings_0 {
            get {
                return ResourceManager.GetString("SpeakerAudioSettings.0", resourceCulture);
            }
        }
        
        internal static string SpeakerAudioSettings_1 {
            get {
                return ResourceManager.GetString("SpeakerAudioSettings.1", resourceCulture);
            }
        }
        
        internal static string SpeakerAudioSettings_2 {
            get {
                return ResourceManager.GetString("SpeakerAudioSettings.2", resourceCulture);
            }
        }
        
        internal static string SpeakerAudioSettings_3 {
            get {
                return ResourceManager.GetString("SpeakerAudioSettings.3", resourceCulture);
            }
        }
        
        internal static string SpeakerAudioSettings_4 {
            get {
                return ResourceManager.GetString("SpeakerAudioSettings.4", resourceCulture);
            }
        }
        
        internal static string SpeakerInteractions_0 {
            get {
                return ResourceManager.GetString("SpeakerInteractions.0", resourceCulture);
            }
        }
        
        internal static string SpeakerInteractions_1 {
            get {
                return ResourceManager.GetString("SpeakerInteractions.1", resourceCulture);
            }
        }
        
        internal static string SpeakerInteractions_2 {
            get {
                return ResourceManager.GetString("SpeakerInteractions.2", resourceCulture);
            }
        }
        
        internal static string SpeakerInteractions_3 {
            get {
                return ResourceManager.GetString("SpeakerInteractions.3", resourceCulture);
            }
        }
        
        internal static string SpeakerInteractions_4 {
            get {
                return ResourceManager.GetString("SpeakerInteractions.4", resourceCulture);
            }
        }
        
        internal static string SpeakerInteractions_5 {
            get {
                return ResourceManager.GetString("SpeakerInteractions.5", resourceCulture);
            }
        }
        
        internal static string SpeakerToolTip_0 {
            get {
                return ResourceManager.GetString("SpeakerToolTip.0", resourceCulture);
            }
        }
        
        internal static string SpeakerToolTip_1 {
            get {
                return ResourceManager.GetString("SpeakerToolTip.1", resourceCulture);
            }
        }
        
        internal static string SpeakerToolTip_2 {
            get {
                return ResourceManager.GetString("SpeakerToolTip.2", resourceCulture);
            }
        }
        
        internal static string Spotify {
            get {
                return ResourceManager.GetString("Spotify", resourceCulture);
            }
        }
        
        internal static string Standard {
            get {
                return ResourceManager.GetString("Standard", resourceCulture);
            }
        }
        
        internal static string Steady_Vision {
            get {
                return ResourceManager.GetString("Steady_Vision", resourceCulture);
            }
        }
        
        internal static string StickyNotes {
            get {
                return ResourceManager.GetString("StickyNotes", resourceCulture);
            }
        }
        
        internal static string Stop_Preview {
            get {
                return ResourceManager.GetString("Stop_Preview", resourceCulture);
            }
        }
        
        internal static string Strikethrough {
            get {
                return ResourceManager.GetString("Strikethrough", resourceCulture);
            }
        }
        
        internal static string Strikethrough_Duplicate_1_ {
            get {
                return ResourceManager.GetString("Strikethrough_Duplicate[1]", resourceCulture);
            }
        }
        
        internal static string Sub {
            get {
                return ResourceManager.GetString("Sub", resourceCulture);
            }
        }
        
        internal static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }
        
        internal static string SuggestedActions {
            get {
                return ResourceManager.GetString("SuggestedActions", resourceCulture);
            }
        }
        
        internal static string Super_Fast {
            get {
                return ResourceManager.GetString("Super_Fast", resourceCulture);
            }
        }
        
        internal static string SupportAssist {
            get {
                return ResourceManager.GetString("SupportAssist", resourceCulture);
            }
        }
        
        internal static string SwitchApplication {
            get {
                return ResourceManager.GetString("SwitchApplication", resourceCulture);
            }
        }
        
        internal static string SwitchApplications {
            get {
                return ResourceManager.GetString("SwitchApplications", resourceCulture);
            }
        }
        
        internal static string TaskView {
            get {
                return ResourceManager.GetString("TaskView", resourceCulture);
            }
        }
        
        internal static string Terminal {
            get {
                return ResourceManager.GetString("Terminal", resourceCulture);
            }
        }
        
        internal static string TextSizeMinus {
            get {
                return ResourceManager.GetString("TextSizeMinus", resourceCulture);
            }
        }
        
        internal static string TextSizeMinus_Duplicate_1_ {
            get {
                return ResourceManager.GetString("TextSizeMinus_Duplicate[1]", resourceCulture);
            }
        }
        
        internal static string TextSizePlus {
            get {
                return ResourceManager.GetString("TextSizePlus", resourceCulture);
            }
        }
        
        internal static string TextSizePlus_Duplicate_1_ {
            get {
                return ResourceManager.GetString("TextSizePlus_Duplicate[1]", resourceCulture);
            }
        }
        
        internal static string Third_Party_Licenses {
            get {
                return ResourceManager.GetString("Third_Party_Licenses", resourceCulture);
            }
        }
        
        internal static string ThirdPartyLicense_Title {
            get {
                return ResourceManager.GetString("ThirdPartyLicense.Title", resourceCulture);
            }
        }
        
        internal static string Timer__30min {
            get {
                return ResourceManager.GetString("Timer__30min", resourceCulture);
            }
        }
        
        internal static string Timer__40min {
            get {
                return ResourceManager.GetString("Timer__40min", resourceCulture);
            }
        }
        
        internal static string Timer__50min {
            get {
                return ResourceManager.GetString("Timer__50min", resourceCulture);
            }
        }
        
        internal static string Timer__60min {
            get {
                return ResourceManager.GetString("Timer__60min", resourceCulture);
            }
        }
        
        internal static string Timer__90min {
            get {
                return ResourceManager.GetString("Timer__90min", resourceCulture);
            }
        }
        
        internal static string Tips {
            get {
                return ResourceManager.GetString("Tips", resourceCulture);
            }
        }
        
        internal static string Toggle_Vision_Engine {
            get {
                return ResourceManager.GetString("Toggle_Vision_Engine", resourceCulture);
            }
        }
        
        internal static string Tooltip_0 {
            get {
                return ResourceManager.GetString("Tooltip.0", resourceCulture);
            }
        }
        
        internal static string Tooltip_1 {
            get {
                return ResourceManager.GetString("Tooltip.1", resourceCulture);
            }
        }
        
        internal static string Tooltip_2 {
            get {
                return ResourceManager.GetString("Tooltip.2", resourceCulture);
            }
        }
        
        internal static string Tooltip_3 {
            get {
                return ResourceManager.GetString("Tooltip.3", resourceCulture);
            }
        }
        
        internal static string Tooltip_4 {
            get {
                return ResourceManager.GetString("Tooltip.4", resourceCulture);
            }
        }
        
        internal static string Tooltip_5 {
            get {
                return ResourceManager.GetString("Tooltip.5", resourceCulture);
            }
        }
        
        internal static string Tooltip_6 {
            get {
                return ResourceManager.GetString("Tooltip.6", resourceCulture);
            }
        }
        
        internal static string Tooltip_7 {
            get {
                return ResourceManager.GetString("Tooltip.7", resourceCulture);
            }
        }
        
        internal static string Tooltips_Schedule {
            get {
                return ResourceManager.GetString("Tooltips_Schedule", resourceCulture);
            }
        }
        
        internal static string TranslateSelectedText {
            get {
                return ResourceManager.GetString("TranslateSelectedText", resourceCulture);
            }
        }
        
        internal static string TranslateSelectedText_Duplicate_1_ {
            get {
                return ResourceManager.GetString("TranslateSelectedText_Duplicate[1]", resourceCulture);
            }
        }
        
        internal static string TravelHub_Alert_1 {
            get {
                return ResourceManager.GetString("TravelHub_Alert_1", resourceCulture);
            }
        }
        
        internal static string UI_Orientation_0 {
            get {
                return ResourceManager.GetString("UI_Orientation.0", resourceCulture);
            }
        }
        
        internal static string UI_Orientation_1 {
            get {
                return ResourceManager.GetString("UI_Orientation.1", resourceCulture);
            }
        }
        
        internal static string UI_Orientation_2 {
            get {
                return ResourceManager.GetString("UI_Orientation.2", resourceCulture);
            }
        }
        
        internal static string UI_Orientation_3 {
            get {
                return ResourceManager.GetString("UI_Orientation.3", resourceCulture);
            }
        }
        
        internal static string UnableToLoadSoltarix {
            get {
                return ResourceManager.GetString("UnableToLoadSoltarix", resourceCulture);
            }
        }
        
        internal static string Undo {
            get {
                return ResourceManager.GetString("Undo", resourceCulture);
            }
        }
        
        internal static string Unpair {
            get {
                return ResourceManager.GetString("Unpair", resourceCulture);
            }
        }
        
        internal static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        internal static string Update_Available_Version {
            get {
                return ResourceManager.GetString("Update_Available_Version", resourceCulture);
            }
        }
        
        internal static string Update_BatteryLow_Alert {
            get {
                return ResourceManager.GetString("Update_BatteryLow_Alert", resourceCulture);
            }
        }
        
        internal static string Update_BatteryLow_Alert2 {
            get {
                return ResourceManager.GetString("Update_BatteryLow_Alert2", resourceCulture);
            }
        }
        
        internal static string Update_Display_Alert {
            get {
                return ResourceManager.GetString("Update_Display_Alert", resourceCulture);
            }
        }
        
        internal static string Update_Display_Alert_2 {
            get {
                return ResourceManager.GetString("Update_Display_Alert_2", resourceCulture);
            }
        }
        
        internal static string Update_Display_Alert_3 {
            get {
                return ResourceManager.GetString("Update_Display_Alert_3", resourceCulture);
            }
        }
        
        internal static string Update_Display_Interval {
            get {
                return ResourceManager.GetString("Update_Display_Interval", resourceCulture);
            }
        }
        
        internal static string Update_Dock_Alert {
            get {
                return ResourceManager.GetString("Update_Dock_Alert", resourceCulture);
            }
        }
        
        internal static string Update_Dock_Alert_2 {
            get {
                return ResourceManager.GetString("Update_Dock_Alert_2", resourceCulture);
            }
        }
        
        internal static string Update_Firmware_update_of_multiple_USB_wireless_receivers {
            get {
                return ResourceManager.GetString("Update_Firmware_update_of_multiple_USB_wireless_receivers", resourceCulture);
            }
        }
        
        internal static string Update_Firmware_update_of_multiple_USB_wireless_receivers2 {
            get {
                return ResourceManager.GetString("Update_Firmware_update_of_multiple_USB_wireless_receivers2", resourceCulture);
            }
        }
        
        internal static string Update_Mouse_Alert {
            get {
                return ResourceManager.GetString("Update_Mouse_Alert", resourceCulture);
            }
        }
        
        internal static string Update_Mouse_Alert2 {
            get {
                return ResourceManager.GetString("Update_Mouse_Alert2", resourceCulture);
            }
        }
        
        internal static string Update_PCBatteryLow_Alert {
            get {
                return ResourceManager.GetString("Update_PCBatteryLow_Alert", resourceCulture);
            }
        }
        
        internal static string Update_Webcam_Alert {
            get {
                return ResourceManager.GetString("Update_Webcam_Alert", resourceCulture);
            }
        }
        
        internal static string Update_Webcam_Alert2 {
            get {
                return ResourceManager.GetString("Update_Webcam_Alert2", resourceCulture);
            }
        }
        
        internal static string UpdateFirmware {
            get {
                return ResourceManager.GetString("UpdateFirmware", resourceCulture);
            }
        }
        
        internal static string Updates {
            get {
                return ResourceManager.GetString("Updates", resourceCulture);
            }
        }
        
        internal static string Updates_0 {
            get {
                return ResourceManager.GetString("Updates.0", resourceCulture);
            }
        }
        
        internal static string Updates_1 {
            get {
                return ResourceManager.GetString("Updates.1", resourceCulture);
            }
        }
        
        internal static string Updates_2 {
            get {
                return ResourceManager.GetString("Updates.2", resourceCulture);
            }
        }
        
        internal static string Updates_3 {
            get {
                return ResourceManager.GetString("Updates.3", resourceCulture);
            }
        }
        
        internal static string Updates_4 {
            get {
                return ResourceManager.GetString("Updates.4", resourceCulture);
            }
        }
        
        internal static string Updates_5 {
            get {
                return ResourceManager.GetString("Updates.5", resourceCulture);
            }
        }
        
        internal static string Updates_6 {
            get {
                return ResourceManager.GetString("Updates.6", resourceCulture);
            }
        }
        
        internal static string URL {
            get {
                return ResourceManager.GetString("URL", resourceCulture);
            }
        }
        
        internal static string USB {
            get {
                return ResourceManager.GetString("USB", resourceCulture);
            }
        }
        
        internal static string USB_only {
            get {
                return ResourceManager.GetString("USB_only", resourceCulture);
            }
        }
        
        internal static string USBC {
            get {
                return ResourceManager.GetString("USBC", resourceCulture);
            }
        }
        
        internal static string USBKVM {
            get {
                return ResourceManager.GetString("USBKVM", resourceCulture);
            }
        }
        
        internal static string USBKVM_Tips {
            get {
                return ResourceManager.GetString("USBKVM.Tips", resourceCulture);
            }
        }
        
        internal static string USBWirelessReceiver {
            get {
                return ResourceManager.GetString("USBWirelessReceiver", resourceCulture);
            }
        }
        
        internal static string VbarText_DisplayOthers {
            get {
                return ResourceManager.GetString("VbarText_DisplayOthers", resourceCulture);
            }
        }
        
        internal static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        internal static string Vibrant {
            get {
                return ResourceManager.GetString("Vibrant", resourceCulture);
            }
        }
        
        internal static string Video {
            get {
                return ResourceManager.GetString("Video", resourceCulture);
            }
        }
        
        internal static string VideoSwap {
            get {
                return ResourceManager.GetString("VideoSwap", resourceCulture);
            }
        }
        
        internal static string ViewOnePage {
            get {
                return ResourceManager.GetString("ViewOnePage", resourceCulture);
            }
        }
        
        internal static string ViewOnePage_Duplicate_1_ {
            get {
                return ResourceManager.GetString("ViewOnePage_Duplicate[1]", resourceCulture);
            }
        }
        
        internal static string ViewPageWidth {
            get {
                return ResourceManager.GetString("ViewPageWidth", resourceCulture);
            }
        }
        
        internal static string ViewPageWidth_Duplicate_1_ {
            get {
                return ResourceManager.GetString("ViewPageWidth_Duplicate[1]", resourceCulture);
            }
        }
        
        internal static string VisionEngine {
            get {
                return ResourceManager.GetString("VisionEngine", resourceCulture);
            }
        }
        
        internal static string VisionEngine_Bino {
            get {
                return ResourceManager.GetString("VisionEngine_Bino", resourceCulture);
            }
        }
        
        internal static string VisionEngine_Chroma {
            get {
                return ResourceManager.GetString("VisionEngine_Chroma", resourceCulture);
            }
        }
        
        internal static string VisionEngine_Clear {
            get {
                return ResourceManager.GetString("VisionEngine_Clear", resourceCulture);
            }
        }
        
        internal static string VisionEngine_Crosshair {
            get {
                return ResourceManager.GetString("VisionEngine_Crosshair", resourceCulture);
            }
        }
        
        internal static string VisionEngine_Night {
            get {
                return ResourceManager.GetString("VisionEngine_Night", resourceCulture);
            }
        }
        
        internal static string VisionEngine_Steady {
            get {
                return ResourceManager.GetString("VisionEngine_Steady", resourceCulture);
            }
        }
        
        internal static string Voice {
            get {
                return ResourceManager.GetString("Voice", resourceCulture);
            }
        }
        
        internal static string VoiceTyping {
            get {
                return ResourceManager.GetString("VoiceTyping", resourceCulture);
            }
        }
        
        internal static string Volume {
            get {
                return ResourceManager.GetString("Volume", resourceCulture);
            }
        }
        
        internal static string VolumeDown {
            get {
                return ResourceManager.GetString("VolumeDown", resourceCulture);
            }
        }
        
        internal static string VolumeMute {
            get {
                return ResourceManager.GetString("VolumeMute", resourceCulture);
            }
        }
        
        internal static string VolumeUp {
            get {
                return ResourceManager.GetString("VolumeUp", resourceCulture);
            }
        }
        
        internal static string Wait_apply_the_changes {
            get {
                return ResourceManager.GetString("Wait_apply_the_changes", resourceCulture);
            }
        }
        
        internal static string Wait_DevMgr {
            get {
                return ResourceManager.GetString("Wait_DevMgr", resourceCulture);
            }
        }
        
        internal static string Wait_DTH {
            get {
                return ResourceManager.GetString("Wait_DTH", resourceCulture);
            }
        }
        
        internal static string Wait_NoDevice {
            get {
                return ResourceManager.GetString("Wait_NoDevice", resourceCulture);
            }
        }
        
        internal static string WalkThrough_0 {
            get {
                return ResourceManager.GetString("WalkThrough.0", resourceCulture);
            }
        }
        
        internal static string WalkThrough_1 {
            get {
                return ResourceManager.GetString("WalkThrough.1", resourceCulture);
            }
        }
        
        internal static string WalkThrough_2 {
            get {
                return ResourceManager.GetString("WalkThrough.2", resourceCulture);
            }
        }
        
        internal static string WalkThroughAirAudio_Main_0 {
            get {
                return ResourceManager.GetString("WalkThroughAirAudio_Main.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughAirAudio_Main_1 {
            get {
                return ResourceManager.GetString("WalkThroughAirAudio_Main.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughAirAudio_Main_2 {
            get {
                return ResourceManager.GetString("WalkThroughAirAudio_Main.2", resourceCulture);
            }
        }
        
        internal static string WalkThroughAirAudio_Main_3 {
            get {
                return ResourceManager.GetString("WalkThroughAirAudio_Main.3", resourceCulture);
            }
        }
        
        internal static string WalkThroughAirAudio_Sub_0 {
            get {
                return ResourceManager.GetString("WalkThroughAirAudio_Sub.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughAirAudio_Sub_1 {
            get {
                return ResourceManager.GetString("WalkThroughAirAudio_Sub.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughAirAudio_Sub_2 {
            get {
                return ResourceManager.GetString("WalkThroughAirAudio_Sub.2", resourceCulture);
            }
        }
        
        internal static string WalkThroughAirAudio_Sub_3 {
            get {
                return ResourceManager.GetString("WalkThroughAirAudio_Sub.3", resourceCulture);
            }
        }
        
        internal static string WalkThroughAirAudio_Sub_4 {
            get {
                return ResourceManager.GetString("WalkThroughAirAudio_Sub.4", resourceCulture);
            }
        }
        
        internal static string WalkThroughAirAudio_Sub_5 {
            get {
                return ResourceManager.GetString("WalkThroughAirAudio_Sub.5", resourceCulture);
            }
        }
        
        internal static string WalkThroughAirAudio_Sub_6 {
            get {
                return ResourceManager.GetString("WalkThroughAirAudio_Sub.6", resourceCulture);
            }
        }
        
        internal static string WalkThroughAirAudio_Sub_7 {
            get {
                return ResourceManager.GetString("WalkThroughAirAudio_Sub.7", resourceCulture);
            }
        }
        
        internal static string WalkThroughSOLTARIX_Main_0 {
            get {
                return ResourceManager.GetString("WalkThroughSOLTARIX_Main.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughSOLTARIX_Main_1 {
            get {
                return ResourceManager.GetString("WalkThroughSOLTARIX_Main.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughSOLTARIX_Main_2 {
            get {
                return ResourceManager.GetString("WalkThroughSOLTARIX_Main.2", resourceCulture);
            }
        }
        
        internal static string WalkThroughSOLTARIX_Main_3 {
            get {
                return ResourceManager.GetString("WalkThroughSOLTARIX_Main.3", resourceCulture);
            }
        }
        
        internal static string WalkThroughSOLTARIX_Main_4 {
            get {
                return ResourceManager.GetString("WalkThroughSOLTARIX_Main.4", resourceCulture);
            }
        }
        
        internal static string WalkThroughSOLTARIX_Main_5 {
            get {
                return ResourceManager.GetString("WalkThroughSOLTARIX_Main.5", resourceCulture);
            }
        }
        
        internal static string WalkThroughSOLTARIX_Sub_0 {
            get {
                return ResourceManager.GetString("WalkThroughSOLTARIX_Sub.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughSOLTARIX_Sub_1 {
            get {
                return ResourceManager.GetString("WalkThroughSOLTARIX_Sub.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughSOLTARIX_Sub_2 {
            get {
                return ResourceManager.GetString("WalkThroughSOLTARIX_Sub.2", resourceCulture);
            }
        }
        
        internal static string WalkThroughSOLTARIX_Sub_3 {
            get {
                return ResourceManager.GetString("WalkThroughSOLTARIX_Sub.3", resourceCulture);
            }
        }
        
        internal static string WalkThroughSOLTARIX_Sub_4 {
            get {
                return ResourceManager.GetString("WalkThroughSOLTARIX_Sub.4", resourceCulture);
            }
        }
        
        internal static string WalkThroughSOLTARIX_Sub_5 {
            get {
                return ResourceManager.GetString("WalkThroughSOLTARIX_Sub.5", resourceCulture);
            }
        }
        
        internal static string WalkThroughDisplay_Main_0 {
            get {
                return ResourceManager.GetString("WalkThroughDisplay_Main.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughDisplay_Main_1 {
            get {
                return ResourceManager.GetString("WalkThroughDisplay_Main.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughDisplay_Main_2 {
            get {
                return ResourceManager.GetString("WalkThroughDisplay_Main.2", resourceCulture);
            }
        }
        
        internal static string WalkThroughDisplay_Sub_0 {
            get {
                return ResourceManager.GetString("WalkThroughDisplay_Sub.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughDisplay_Sub_1 {
            get {
                return ResourceManager.GetString("WalkThroughDisplay_Sub.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughDisplay_Sub_2 {
            get {
                return ResourceManager.GetString("WalkThroughDisplay_Sub.2", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWH3024_Main_0 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWH3024_Main.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWH3024_Main_1 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWH3024_Main.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWH3024_Sub_0 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWH3024_Sub.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWH3024_Sub_1 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWH3024_Sub.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWH5024_Main_0 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWH5024_Main.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWH5024_Main_1 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWH5024_Main.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWH5024_Main_2 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWH5024_Main.2", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWH5024_Sub_0 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWH5024_Sub.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWH5024_Sub_1 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWH5024_Sub.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWH5024_Sub_2 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWH5024_Sub.2", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL3024_Main_0 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL3024_Main.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL3024_Main_1 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL3024_Main.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL3024_Sub_0 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL3024_Sub.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL3024_Sub_1 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL3024_Sub.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL5024_Main_0 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL5024_Main.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL5024_Main_1 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL5024_Main.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL5024_Main_2 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL5024_Main.2", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL5024_Sub_0 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL5024_Sub.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL5024_Sub_1 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL5024_Sub.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL5024_Sub_2 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL5024_Sub.2", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL7024_Main_0 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL7024_Main.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL7024_Main_1 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL7024_Main.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL7024_Main_2 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL7024_Main.2", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL7024_Main_3 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL7024_Main.3", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL7024_Sub_0 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL7024_Sub.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL7024_Sub_1 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL7024_Sub.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL7024_Sub_2 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL7024_Sub.2", resourceCulture);
            }
        }
        
        internal static string WalkThroughHeadsetWL7024_Sub_3 {
            get {
                return ResourceManager.GetString("WalkThroughHeadsetWL7024_Sub.3", resourceCulture);
            }
        }
        
        internal static string WalkThroughKB_Main_0 {
            get {
                return ResourceManager.GetString("WalkThroughKB_Main.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughKB_Main_1 {
            get {
                return ResourceManager.GetString("WalkThroughKB_Main.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughKB_Main_2 {
            get {
                return ResourceManager.GetString("WalkThroughKB_Main.2", resourceCulture);
            }
        }
        
        internal static string WalkThroughKB_Sub_0 {
            get {
                return ResourceManager.GetString("WalkThroughKB_Sub.0", resourceCulture);
            }
        }
        
        internal static string WalkThroughKB_Sub_1 {
            get {
                return ResourceManager.GetString("WalkThroughKB_Sub.1", resourceCulture);
            }
        }
        
        internal static string WalkThroughKB_Sub_2 {
            get {
                return ResourceManager.GetString("WalkThroughKB_Sub.2", resourceCulture);
            }
        }
    }
}
