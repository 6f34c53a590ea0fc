namespace DorreTia.Utility
{
    public partial class Hotkey
    {
        /// <summary>
        /// Hotkey functions; the values match HotkeyFunTable where both name one.
        /// </summary>
        public enum HotkeyFun
            {
            BCBrightness1 = 0xF,
            BCBrightness2 = 0x10,
            BCContrast1 = 0x11,
            BCContrast2 = 0x12,
            DarkStablizer = 0x04,
            EAMRU = 0xA,
            ExchangeVideoInCrossKVM_ForNetworkKVM = 0x40,
            FavoriteHotkeyInput = 0xE,
            KVMLockUnlockInput = 0x41,
            KVMResetCursorPosition = 0x42,
            KVMRestoreMouseCursor = 0x13,
            MainMenu = 0x09,
            MenuLauncher = 0x08,
            NetworkKVMToggleInputSource = 0xB,
            PBPZoom = 0x01,
            PIPPosition = 0x00,
            Swapping2PIPPBP = 0x07,
            SwitchPIP_PBP = 0x43,
            Toggle2InputSource = 0xC,
            ToggleInputSource = 0xD,
            USBKVMToggleInputSource = 0x05,
            USBSwitch = 0x06,
            UnderScan = 0x02,
            VisionEngineToggle = 0x03,
        }
    }
}
