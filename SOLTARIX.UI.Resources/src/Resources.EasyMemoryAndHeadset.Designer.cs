namespace SOLTARIX.UI.Resources {
    internal partial class Resources {

        internal static string EarbarAutomatedAction_55 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.55", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_56 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.56", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_57 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.57", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_58 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.58", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_59 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.59", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_6 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.6", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_60 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.60", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_61 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.61", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_62 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.62", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_63 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.63", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_64 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.64", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_65 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.65", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_66 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.66", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_67 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.67", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_68 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.68", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_69 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.69", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_7 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.7", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_70 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.70", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_71 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.71", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_72 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.72", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_8 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.8", resourceCulture);
            }
        }

        internal static string EarbarAutomatedAction_9 {
            get {
                return ResourceManager.GetString("EarbarAutomatedAction.9", resourceCulture);
            }
        }

        internal static string EarBudActiveCall {
            get {
                return ResourceManager.GetString("EarBudActiveCall", resourceCulture);
            }
        }

        internal static string EarBudANCMode {
            get {
                return ResourceManager.GetString("EarBudANCMode", resourceCulture);
            }
        }

        internal static string EarBudAnswerCall {
            get {
                return ResourceManager.GetString("EarBudAnswerCall", resourceCulture);
            }
        }

        internal static string EarBudControls {
            get {
                return ResourceManager.GetString("EarBudControls", resourceCulture);
            }
        }

        internal static string EarBudCycleNoiseControl {
            get {
                return ResourceManager.GetString("EarBudCycleNoiseControl", resourceCulture);
            }
        }

        internal static string EarBudDoublePress {
            get {
                return ResourceManager.GetString("EarBudDoublePress", resourceCulture);
            }
        }

        internal static string EarBudEndCall {
            get {
                return ResourceManager.GetString("EarBudEndCall", resourceCulture);
            }
        }

        internal static string EarBudIncomingCall {
            get {
                return ResourceManager.GetString("EarBudIncomingCall", resourceCulture);
            }
        }

        internal static string EarBudInfoTip_01 {
            get {
                return ResourceManager.GetString("EarBudInfoTip.01", resourceCulture);
            }
        }

        internal static string EarBudInfoTip_02 {
            get {
                return ResourceManager.GetString("EarBudInfoTip.02", resourceCulture);
            }
        }

        internal static string EarBudInfoTip_04 {
            get {
                return ResourceManager.GetString("EarBudInfoTip.04", resourceCulture);
            }
        }

        internal static string EarBudInfoTip_SidetoneToolTip {
            get {
                return ResourceManager.GetString("EarBudInfoTip.SidetoneToolTip", resourceCulture);
            }
        }

        internal static string EarBudMuteUnmute {
            get {
                return ResourceManager.GetString("EarBudMuteUnmute", resourceCulture);
            }
        }

        internal static string EarBudNextTrack {
            get {
                return ResourceManager.GetString("EarBudNextTrack", resourceCulture);
            }
        }

        internal static string EarBudNone {
            get {
                return ResourceManager.GetString("EarBudNone", resourceCulture);
            }
        }

        internal static string EarBudPlayPause {
            get {
                return ResourceManager.GetString("EarBudPlayPause", resourceCulture);
            }
        }

        internal static string EarBudPressAndHold {
            get {
                return ResourceManager.GetString("EarBudPressAndHold", resourceCulture);
            }
        }

        internal static string EarBudPreviousTrack {
            get {
                return ResourceManager.GetString("EarBudPreviousTrack", resourceCulture);
            }
        }

        internal static string EarBudRejectCall {
            get {
                return ResourceManager.GetString("EarBudRejectCall", resourceCulture);
            }
        }

        internal static string Earbuds_Alert_1 {
            get {
                return ResourceManager.GetString("Earbuds_Alert_1", resourceCulture);
            }
        }

        internal static string EarBudSinglePress {
            get {
                return ResourceManager.GetString("EarBudSinglePress", resourceCulture);
            }
        }

        internal static string EarBudTriplePress {
            get {
                return ResourceManager.GetString("EarBudTriplePress", resourceCulture);
            }
        }

        internal static string EasyArrange {
            get {
                return ResourceManager.GetString("EasyArrange", resourceCulture);
            }
        }

        internal static string EasyMemory {
            get {
                return ResourceManager.GetString("EasyMemory", resourceCulture);
            }
        }

        internal static string EasyMemory_43 {
            get {
                return ResourceManager.GetString("EasyMemory.43", resourceCulture);
            }
        }

        internal static string EasyMemory_44 {
            get {
                return ResourceManager.GetString("EasyMemory.44", resourceCulture);
            }
        }

        internal static string EasyMemory_45 {
            get {
                return ResourceManager.GetString("EasyMemory.45", resourceCulture);
            }
        }

        internal static string EazyMemory_0 {
            get {
                return ResourceManager.GetString("EazyMemory.0", resourceCulture);
            }
        }

        internal static string EazyMemory_1 {
            get {
                return ResourceManager.GetString("EazyMemory.1", resourceCulture);
            }
        }

        internal static string EazyMemory_10 {
            get {
                return ResourceManager.GetString("EazyMemory.10", resourceCulture);
            }
        }

        internal static string EazyMemory_11 {
            get {
                return ResourceManager.GetString("EazyMemory.11", resourceCulture);
            }
        }

        internal static string EazyMemory_12 {
            get {
                return ResourceManager.GetString("EazyMemory.12", resourceCulture);
            }
        }

        internal static string EazyMemory_13 {
            get {
                return ResourceManager.GetString("EazyMemory.13", resourceCulture);
            }
        }

        internal static string EazyMemory_14 {
            get {
                return ResourceManager.GetString("EazyMemory.14", resourceCulture);
            }
        }

        internal static string EazyMemory_15 {
            get {
                return ResourceManager.GetString("EazyMemory.15", resourceCulture);
            }
        }

        internal static string EazyMemory_16 {
            get {
                return ResourceManager.GetString("EazyMemory.16", resourceCulture);
            }
        }

        internal static string EazyMemory_17 {
            get {
                return ResourceManager.GetString("EazyMemory.17", resourceCulture);
            }
        }

        internal static string EazyMemory_18 {
            get {
                return ResourceManager.GetString("EazyMemory.18", resourceCulture);
            }
        }

        internal static string EazyMemory_19 {
            get {
                return ResourceManager.GetString("EazyMemory.19", resourceCulture);
            }
        }

        internal static string EazyMemory_2 {
            get {
                return ResourceManager.GetString("EazyMemory.2", resourceCulture);
            }
        }

        internal static string EazyMemory_20 {
            get {
                return ResourceManager.GetString("EazyMemory.20", resourceCulture);
            }
        }

        internal static string EazyMemory_21 {
            get {
                return ResourceManager.GetString("EazyMemory.21", resourceCulture);
            }
        }

        internal static string EazyMemory_22 {
            get {
                return ResourceManager.GetString("EazyMemory.22", resourceCulture);
            }
        }

        internal static string EazyMemory_23 {
            get {
                return ResourceManager.GetString("EazyMemory.23", resourceCulture);
            }
        }

        internal static string EazyMemory_24 {
            get {
                return ResourceManager.GetString("EazyMemory.24", resourceCulture);
            }
        }

        internal static string EazyMemory_25 {
            get {
                return ResourceManager.GetString("EazyMemory.25", resourceCulture);
            }
        }

        internal static string EazyMemory_26 {
            get {
                return ResourceManager.GetString("EazyMemory.26", resourceCulture);
            }
        }

        internal static string EazyMemory_27 {
            get {
                return ResourceManager.GetString("EazyMemory.27", resourceCulture);
            }
        }

        internal static string EazyMemory_28 {
            get {
                return ResourceManager.GetString("EazyMemory.28", resourceCulture);
            }
        }

        internal static string EazyMemory_29 {
            get {
                return ResourceManager.GetString("EazyMemory.29", resourceCulture);
            }
        }

        internal static string EazyMemory_3 {
            get {
                return ResourceManager.GetString("EazyMemory.3", resourceCulture);
            }
        }

        internal static string EazyMemory_30 {
            get {
                return ResourceManager.GetString("EazyMemory.30", resourceCulture);
            }
        }

        internal static string EazyMemory_31 {
            get {
                return ResourceManager.GetString("EazyMemory.31", resourceCulture);
            }
        }

        internal static string EazyMemory_32 {
            get {
                return ResourceManager.GetString("EazyMemory.32", resourceCulture);
            }
        }

        internal static string EazyMemory_33 {
            get {
                return ResourceManager.GetString("EazyMemory.33", resourceCulture);
            }
        }

        internal static string EazyMemory_34 {
            get {
                return ResourceManager.GetString("EazyMemory.34", resourceCulture);
            }
        }

        internal static string EazyMemory_35 {
            get {
                return ResourceManager.GetString("EazyMemory.35", resourceCulture);
            }
        }

        internal static string EazyMemory_36 {
            get {
                return ResourceManager.GetString("EazyMemory.36", resourceCulture);
            }
        }

        internal static string EazyMemory_37 {
            get {
                return ResourceManager.GetString("EazyMemory.37", resourceCulture);
            }
        }

        internal static string EazyMemory_38 {
            get {
                return ResourceManager.GetString("EazyMemory.38", resourceCulture);
            }
        }

        internal static string EazyMemory_39 {
            get {
                return ResourceManager.GetString("EazyMemory.39", resourceCulture);
            }
        }

        internal static string EazyMemory_4 {
            get {
                return ResourceManager.GetString("EazyMemory.4", resourceCulture);
            }
        }

        internal static string EazyMemory_40 {
            get {
                return ResourceManager.GetString("EazyMemory.40", resourceCulture);
            }
        }

        internal static string EazyMemory_41 {
            get {
                return ResourceManager.GetString("EazyMemory.41", resourceCulture);
            }
        }

        internal static string EazyMemory_42 {
            get {
                return ResourceManager.GetString("EazyMemory.42", resourceCulture);
            }
        }

        internal static string EazyMemory_5 {
            get {
                return ResourceManager.GetString("EazyMemory.5", resourceCulture);
            }
        }

        internal static string EazyMemory_6 {
            get {
                return ResourceManager.GetString("EazyMemory.6", resourceCulture);
            }
        }

        internal static string EazyMemory_7 {
            get {
                return ResourceManager.GetString("EazyMemory.7", resourceCulture);
            }
        }

        internal static string EazyMemory_8 {
            get {
                return ResourceManager.GetString("EazyMemory.8", resourceCulture);
            }
        }

        internal static string EazyMemory_9 {
            get {
                return ResourceManager.GetString("EazyMemory.9", resourceCulture);
            }
        }

        internal static string EazyMemory_Profile_NA {
            get {
                return ResourceManager.GetString("EazyMemory_Profile_NA", resourceCulture);
            }
        }

        internal static string EazyMemorySettings_0 {
            get {
                return ResourceManager.GetString("EazyMemorySettings.0", resourceCulture);
            }
        }

        internal static string EazyMemorySettings_1 {
            get {
                return ResourceManager.GetString("EazyMemorySettings.1", resourceCulture);
            }
        }

        internal static string EazyMemorySettings_2 {
            get {
                return ResourceManager.GetString("EazyMemorySettings.2", resourceCulture);
            }
        }

        internal static string EazyMemorySettings_3 {
            get {
                return ResourceManager.GetString("EazyMemorySettings.3", resourceCulture);
            }
        }

        internal static string EazyMemorySettings_4 {
            get {
                return ResourceManager.GetString("EazyMemorySettings.4", resourceCulture);
            }
        }

        internal static string EazyMemorySettings_5 {
            get {
                return ResourceManager.GetString("EazyMemorySettings.5", resourceCulture);
            }
        }

        internal static string EazyMemorySettings_6 {
            get {
                return ResourceManager.GetString("EazyMemorySettings.6", resourceCulture);
            }
        }

        internal static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }

        internal static string EMail {
            get {
                return ResourceManager.GetString("EMail", resourceCulture);
            }
        }

        internal static string Enable_shortcut_reminder_for_Quick_Accesswidget {
            get {
                return ResourceManager.GetString("Enable_shortcut_reminder_for_Quick_Accesswidget", resourceCulture);
            }
        }

        internal static string End {
            get {
                return ResourceManager.GetString("End", resourceCulture);
            }
        }

        internal static string EOL_0 {
            get {
                return ResourceManager.GetString("EOL.0", resourceCulture);
            }
        }

        internal static string Erase {
            get {
                return ResourceManager.GetString("Erase", resourceCulture);
            }
        }

        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        internal static string ErrorMsg_0 {
            get {
                return ResourceManager.GetString("ErrorMsg.0", resourceCulture);
            }
        }

        internal static string Excel_1 {
            get {
                return ResourceManager.GetString("Excel.1", resourceCulture);
            }
        }

        internal static string Excel_10 {
            get {
                return ResourceManager.GetString("Excel.10", resourceCulture);
            }
        }

        internal static string Excel_11 {
            get {
                return ResourceManager.GetString("Excel.11", resourceCulture);
            }
        }

        internal static string Excel_12 {
            get {
                return ResourceManager.GetString("Excel.12", resourceCulture);
            }
        }

        internal static string Excel_13 {
            get {
                return ResourceManager.GetString("Excel.13", resourceCulture);
            }
        }

        internal static string Excel_14 {
            get {
                return ResourceManager.GetString("Excel.14", resourceCulture);
            }
        }

        internal static string Excel_15 {
            get {
                return ResourceManager.GetString("Excel.15", resourceCulture);
            }
        }

        internal static string Excel_16 {
            get {
                return ResourceManager.GetString("Excel.16", resourceCulture);
            }
        }

        internal static string Excel_2 {
            get {
                return ResourceManager.GetString("Excel.2", resourceCulture);
            }
        }

        internal static string Excel_3 {
            get {
                return ResourceManager.GetString("Excel.3", resourceCulture);
            }
        }

        internal static string Excel_4 {
            get {
                return ResourceManager.GetString("Excel.4", resourceCulture);
            }
        }

        internal static string Excel_5 {
            get {
                return ResourceManager.GetString("Excel.5", resourceCulture);
            }
        }

        internal static string Excel_6 {
            get {
                return ResourceManager.GetString("Excel.6", resourceCulture);
            }
        }

        internal static string Excel_7 {
            get {
                return ResourceManager.GetString("Excel.7", resourceCulture);
            }
        }

        internal static string Excel_8 {
            get {
                return ResourceManager.GetString("Excel.8", resourceCulture);
            }
        }

        internal static string Excel_9 {
            get {
                return ResourceManager.GetString("Excel.9", resourceCulture);
            }
        }

        internal static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }

        internal static string Extreme {
            get {
                return ResourceManager.GetString("Extreme", resourceCulture);
            }
        }

        internal static string EzArrange_1 {
            get {
                return ResourceManager.GetString("EzArrange.1", resourceCulture);
            }
        }

        internal static string EzArrange_10 {
            get {
                return ResourceManager.GetString("EzArrange.10", resourceCulture);
            }
        }

        internal static string EzArrange_11 {
            get {
                return ResourceManager.GetString("EzArrange.11", resourceCulture);
            }
        }

        internal static string Family {
            get {
                return ResourceManager.GetString("Family", resourceCulture);
            }
        }

        internal static string Fast {
            get {
                return ResourceManager.GetString("Fast", resourceCulture);
            }
        }

        internal static string FeedbackHub {
            get {
                return ResourceManager.GetString("FeedbackHub", resourceCulture);
            }
        }

        internal static string File_corrupted {
            get {
                return ResourceManager.GetString("File_corrupted", resourceCulture);
            }
        }

        internal static string File_corruptedMsg {
            get {
                return ResourceManager.GetString("File_corruptedMsg", resourceCulture);
            }
        }

        internal static string Find {
            get {
                return ResourceManager.GetString("Find", resourceCulture);
            }
        }

        internal static string Find_Duplicate_1_ {
            get {
                return ResourceManager.GetString("Find_Duplicate[1]", resourceCulture);
            }
        }

        internal static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }

        internal static string Firmware_update {
            get {
                return ResourceManager.GetString("Firmware_update", resourceCulture);
            }
        }

        internal static string FirmwareVersion {
            get {
                return ResourceManager.GetString("FirmwareVersion", resourceCulture);
            }
        }

        internal static string Forward {
            get {
                return ResourceManager.GetString("Forward", resourceCulture);
            }
        }

        internal static string ForwardEmail {
            get {
                return ResourceManager.GetString("ForwardEmail", resourceCulture);
            }
        }

        internal static string Frame_Rate {
            get {
                return ResourceManager.GetString("Frame_Rate", resourceCulture);
            }
        }

        internal static string Fullscreen {
            get {
                return ResourceManager.GetString("Fullscreen", resourceCulture);
            }
        }

        internal static string Fullscreen_1 {
            get {
                return ResourceManager.GetString("Fullscreen.1", resourceCulture);
            }
        }

        internal static string Game {
            get {
                return ResourceManager.GetString("Game", resourceCulture);
            }
        }

        internal static string Game_Enhance_Mode {
            get {
                return ResourceManager.GetString("Game_Enhance_Mode", resourceCulture);
            }
        }

        internal static string Game_HDR {
            get {
                return ResourceManager.GetString("Game_HDR", resourceCulture);
            }
        }

        internal static string GameBar {
            get {
                return ResourceManager.GetString("GameBar", resourceCulture);
            }
        }

        internal static string Gaming {
            get {
                return ResourceManager.GetString("Gaming", resourceCulture);
            }
        }

        internal static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }

        internal static string GetHelp {
            get {
                return ResourceManager.GetString("GetHelp", resourceCulture);
            }
        }

        internal static string GetStarted {
            get {
                return ResourceManager.GetString("GetStarted", resourceCulture);
            }
        }

        internal static string GoToBottomOfDataRegion {
            get {
                return ResourceManager.GetString("GoToBottomOfDataRegion", resourceCulture);
            }
        }

        internal static string GoToTopOfDataRegion {
            get {
                return ResourceManager.GetString("GoToTopOfDataRegion", resourceCulture);
            }
        }

        internal static string HDR {
            get {
                return ResourceManager.GetString("HDR", resourceCulture);
            }
        }

        internal static string HDRPeak1000 {
            get {
                return ResourceManager.GetString("HDRPeak1000", resourceCulture);
            }
        }

        internal static string Headset_speakerphone_and_soundbar_mute_unmute {
            get {
                return ResourceManager.GetString("Headset_speakerphone_and_soundbar_mute_unmute", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_0 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.0", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_1 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.1", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_10 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.10", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_11 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.11", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_12 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.12", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_13 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.13", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_14 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.14", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_15 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.15", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_16 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.16", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_17 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.17", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_18 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.18", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_19 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.19", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_2 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.2", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_20 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.20", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_21 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.21", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_22 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.22", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_22_1 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.22_1", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_23 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.23", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_24 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.24", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_25 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.25", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_26 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.26", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_27 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.27", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_28 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.28", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_29 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.29", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_3 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.3", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_30 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.30", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_4 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.4", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_5 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.5", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_6 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.6", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_7 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.7", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_8 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.8", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_9 {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.9", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_Collaboration {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.Collaboration", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_CollaborationToolTip {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.CollaborationToolTip", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_Multimedia {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.Multimedia", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_MultimediaPresets {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.MultimediaPresets", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_MultimediaPresetsToolTip {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.MultimediaPresetsToolTip", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_MultimediaToolTip {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.MultimediaToolTip", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_NoiseControl {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.NoiseControl", resourceCulture);
            }
        }

        internal static string HeadsetAudioSettings_SidetoneToolTip {
            get {
                return ResourceManager.GetString("HeadsetAudioSettings.SidetoneToolTip", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_0 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.0", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_1 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.1", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_10 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.10", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_11 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.11", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_12 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.12", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_13 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.13", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_14 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.14", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_2 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.2", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_3 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.3", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_4 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.4", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_5 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.5", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_6 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.6", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_7 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.7", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_8 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.8", resourceCulture);
            }
        }

        internal static string HeadsetAutomatedActions_9 {
            get {
                return ResourceManager.GetString("HeadsetAutomatedActions.9", resourceCulture);
            }
        }

        internal static string HeadsetDeviceSettings_0 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.0", resourceCulture);
            }
        }

        internal static string HeadsetDeviceSettings_1 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.1", resourceCulture);
            }
        }

        internal static string HeadsetDeviceSettings_10 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.10", resourceCulture);
            }
        }

        internal static string HeadsetDeviceSettings_11 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.11", resourceCulture);
            }
        }

        internal static string HeadsetDeviceSettings_2 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.2", resourceCulture);
            }
        }

        internal static string HeadsetDeviceSettings_3 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.3", resourceCulture);
            }
        }

        internal static string HeadsetDeviceSettings_4 {
            get {
                return ResourceManager.GetString("HeadsetDeviceSettings.4", resourceCulture);
            }
        }
    }
}
