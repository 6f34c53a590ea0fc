/*
 * Declares modifier-key bit flags and a contract for reading hotkey settings: by property, by
 * function lookup, or by a reverse lookup from a key.
 */
namespace DorreTia.UISetting
{
    public enum ModifierKeys : uint
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4,
        Win = 8
    }
    public interface IDDMHotKeySetting
    {
        public HotkeyWinform hkUSBKVMToggleInputSource { get; set; }

        public HotkeyWinform hkKVMRestoreMouseCursor { get; set; }
        public HotkeyWinform GetKey(Utility.HotkeyFunTable function);
        public Utility.HotkeyFunTable FindHKFunc(HotkeyWinform hk);
    }
}
