using System.Windows.Forms;
using static SeamlessKVM.Common.Proto.HotkeyInfo.Types;

namespace SeamlessKVM.Keyboard
{
    /// <summary>
    /// Tracks which modifier keys are held and matches key presses against the registered hotkeys.
    /// </summary>
    public class SpecialKeyTracker
    {
        private readonly object _lock = new object();
        private readonly HashSet<Keys> _downSpecialKeys = new HashSet<Keys>();
        private readonly Dictionary<HotkeyFuncTable, DDMHotkey> _hotkeys = new Dictionary<HotkeyFuncTable, DDMHotkey>();

        public bool IsControlKey(Keys key) => key is Keys.ControlKey or Keys.LControlKey or Keys.RControlKey or Keys.Control;
        public bool IsShiftKey(Keys key) => key is Keys.ShiftKey or Keys.LShiftKey or Keys.RShiftKey or Keys.Shift;
        public bool IsAltKey(Keys key) => key is Keys.Menu or Keys.LMenu or Keys.RMenu or Keys.Alt;
        public bool IsWindowsKey(Keys key) => key is Keys.LWin or Keys.RWin;

        private bool IsSpecialKey(Keys key) => IsControlKey(key) || IsShiftKey(key) || IsAltKey(key) || IsWindowsKey(key);

        public void setSpecialKey(Keys key)
        {
            if (!IsSpecialKey(key)) return;
            lock (_lock) _downSpecialKeys.Add(key);
        }

        public void unsetSpecialKey(Keys key)
        {
            if (!IsSpecialKey(key)) return;
            lock (_lock) _downSpecialKeys.Remove(key);
        }

        public List<Keys> getDownSpecialKeys()
        {
            lock (_lock) return _downSpecialKeys.ToList();
        }

        public void clearSpecialDownKeys()
        {
            lock (_lock) _downSpecialKeys.Clear();
        }

        public void setHotkey(HotkeyFuncTable func, DDMHotkey hotkey)
        {
            lock (_lock) _hotkeys[func] = new DDMHotkey(hotkey);
        }

        public Dictionary<HotkeyFuncTable, DDMHotkey> getHotkeys()
        {
            lock (_lock) return new Dictionary<HotkeyFuncTable, DDMHotkey>(_hotkeys);
        }

        /// <summary>
        /// The hotkey whose key is the pressed one and whose modifiers are exactly the held ones;
        /// None when there is no such hotkey.
        /// </summary>
        public HotkeyFuncTable GetHitHotkey(Keys key)
        {
            lock (_lock)
            {
                bool control = _downSpecialKeys.Any(IsControlKey);
                bool shift = _downSpecialKeys.Any(IsShiftKey);
                bool alt = _downSpecialKeys.Any(IsAltKey);
                foreach (var (func, hotkey) in _hotkeys)
                {
                    if (hotkey.key == Keys.None || hotkey.key != key) continue;
                    if (hotkey.isControl == control && hotkey.isShift == shift && hotkey.isAlt == alt)
                        return func;
                }
                return HotkeyFuncTable.None;
            }
        }
    }
}
