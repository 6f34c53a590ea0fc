/*
 * Converts hotkeys between three shapes: the protobuf HotkeyInfo (modifier flags plus a
 * VirtualKey), DDMHotkey (flags plus a WinForms Keys value) and flat integer lists of Keys. It
 * also parses a DDMHotkey from a JSON registration. Key translation goes through a new KeyMapper
 * on each call. Most conversions end in IsUsableHotkey, which applies one rule: a hotkey with no
 * modifiers and no key is usable, and otherwise its main key must be set and must pass
 * GetWinKeyExclusiveSpecial. Null hotkeys and lists yield false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json;
using System.Windows.Forms;
using App.Kvm;
using ClusterHost;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Keyboard;

namespace SeamlessKVM.Utils
{
    public class HotkeyFormatUtils
    {
        public static Keys ToWinKey(VirtualKey key)
        {
            return new KeyMapper().GetKeys(key);
        }

        public static VirtualKey ToKvmKey(Keys key)
        {
            return new KeyMapper().GetVirtualKey(key);
        }

        /// <summary>
        /// Rejects the listed keys, leaving keyOut as Keys.None; every other value, including
        /// Keys.None itself, is echoed back as valid, which is why callers test for None
        /// separately.
        /// </summary>
        public static bool GetWinKeyExclusiveSpecial(Keys keyIn, out Keys keyOut)
        {
            bool bValid = false;
            keyOut = default(Keys);

            switch (keyIn)
            {
                case Keys.Back:
                case Keys.Tab:
                case Keys.Enter:
                case Keys.Pause:
                case Keys.Capital:
                case Keys.Escape:
                case Keys.Space:
                case Keys.PrintScreen:
                case Keys.LWin:
                case Keys.RWin:
                case Keys.Apps:
                case Keys.NumLock:
                case Keys.Scroll:
                case Keys.LShiftKey:
                case Keys.RShiftKey:
                case Keys.LControlKey:
                case Keys.RControlKey:
                case Keys.LMenu:
                case Keys.RMenu:
                case Keys.Shift:
                case Keys.Control:
                case Keys.Alt:
                    break;
                default:
                    keyOut = keyIn; bValid = true;
                    break;
            }
            return bValid;
        }

        public static bool GetVirtualKeyExclusiveSpecial(VirtualKey keyIn, out VirtualKey keyOut)
        {
            // Round-trips through Keys so the same special-key list applies to a VirtualKey; a
            // rejected key gives InvalidKey.
            Keys keysIn = ToWinKey(keyIn);
            if (!GetWinKeyExclusiveSpecial(keysIn, out var keysOut))
            {
                keyOut = VirtualKey.InvalidKey;
                return false;
            }
            keyOut = ToKvmKey(keysOut);
            return true;
        }

        /// <summary>
        /// Entries of -1 are skipped, and values that are not defined Keys members are counted and
        /// left out, while the defined ones are still returned. Example: [-1, 65, 999999] gives
        /// [Keys.A] and false.
        /// </summary>
        public static bool ToKeyList(List<int> intKeys,  out List<Keys> keys)
        {
            keys = new List<Keys>();
            if (intKeys == null)
                return false;
            int errKeys = 0;
            foreach (int intkey in intKeys)
            {
                if (intkey == -1) // None
                    continue;
                if (Enum.IsDefined(typeof(Keys), intkey))
                {
                    keys.Add((Keys)intkey);
                }
                else
                    errKeys++;
            }
            return errKeys == 0;
        }
        

        /// <summary>
        /// hotkeyfunc is set before any check, and an empty hotkey succeeds with an empty list.
        /// Modifiers go first in Control, Alt, Shift order, then the main key, so Ctrl+Shift+A
        /// gives [Keys.Control, Keys.Shift, Keys.A] as ints.
        /// </summary>
        public static bool ToKeyList(HotkeyInfo hotkeyInfo, out int hotkeyfunc, out List<int> keys)
        {
            hotkeyfunc = 0;
            keys = new List<int>();

            if (hotkeyInfo == null)
                return false;

            hotkeyfunc = (int)hotkeyInfo.HotkeyFunc;

            if (IsEmpty(hotkeyInfo))
                return true;

            if (hotkeyInfo.IsControl)
                keys.Add((int)Keys.Control);
            if (hotkeyInfo.IsAlt)
                keys.Add((int)Keys.Alt);
            if (hotkeyInfo.IsShift)
                keys.Add((int)Keys.Shift);

            // When the main key fails, the method returns false, but any modifiers already added
            // stay in keys.
            if (hotkeyInfo.VkCode == VirtualKey.InvalidKey)
            {
                Debug.WriteLine("ToKeyList invalid virtual key");
                return false;
            }
            Keys key = ToWinKey(hotkeyInfo.VkCode);
            if (key == Keys.None)
            {
                Debug.WriteLine("ToKeyList ToWinKey error");
                return false;
            }
            if (!GetWinKeyExclusiveSpecial(key, out var keysOut))
            {
                Debug.WriteLine("ToKeyList GetWinKeyExclusiveSpecial error");
                return false;
            }
            keys.Add((int)keysOut);
            return true;
        }

        /// <summary>
        /// Builds the same layout as the HotkeyInfo overload, taking the WinForms key directly.
        /// </summary>
        public static bool ToKeyList(DDMHotkey hotkey, out List<int> keys)
        {
            keys = new List<int>();

            if (hotkey == null)
                return false;

            if (IsEmpty(hotkey))
                return true;

            if (hotkey.isControl)
                keys.Add((int)Keys.Control);
            if (hotkey.isAlt)
                keys.Add((int)Keys.Alt);
            if (hotkey.isShift)
                keys.Add((int)Keys.Shift);

            // Keys.None must be rejected here, since the special-key filter would let it through.
            if (hotkey.key == Keys.None)
            {
                Debug.WriteLine("ToKeyList invalid key");
                return false;
            }
            Keys key = hotkey.key;
            if (!GetWinKeyExclusiveSpecial(key, out var keysOut))
            {
                Debug.WriteLine("ToKeyList GetWinKeyExclusiveSpecial error");
                return false;
            }
            keys.Add((int)keysOut);
            return true;
        }

        public static bool ToDDMHotkey(HotkeyInfo hotkeyInfo, out int hotkeyfunc, out DDMHotkey hotkey)
        {
            hotkeyfunc = 0;
            hotkey = new DDMHotkey();

            if (hotkeyInfo == null)
                return false;

            hotkeyfunc = (int)hotkeyInfo.HotkeyFunc;

            hotkey.isControl = hotkeyInfo.IsControl;
            hotkey.isAlt = hotkeyInfo.IsAlt;
            hotkey.isShift = hotkeyInfo.IsShift;
            hotkey.key = ToWinKey(hotkeyInfo.VkCode);

            // keyExclusiveSpecial holds the key when it is allowed and Keys.None when it is on the
            // special list; the bool result is ignored because IsUsableHotkey decides the outcome.
            GetWinKeyExclusiveSpecial(hotkey.key, out var keyExclusiveSpecial);
            hotkey.keyExclusiveSpecial = keyExclusiveSpecial;

            return IsUsableHotkey(hotkey);
        }

        public static bool ToDDMHotkey(object obj, out DDMHotkey hotkey)
        {
            hotkey = new DDMHotkey();

            if (obj == null)
                return false;

            try
            {
                // The object's ToString text is read as JSON; a null result or a false
                // bRegistryResult fails, and parse errors are logged and return false.
                HotkeyRegistration? ddmo = JsonSerializer.Deserialize<HotkeyRegistration>(obj.ToString());
                if (ddmo == null)
                    return false;
                if (!ddmo.bRegistryResult)
                    return false;
                hotkey = new DDMHotkey(ddmo.Hotkey);
                return IsUsableHotkey(hotkey);
            }
            catch (Exception e)
            {
                SKvmLogger.Error(e, "ToDDMHotkeyKeyList fail");
                return false;
            }
        }

        public static bool ToHotkeyInfo(DDMHotkey hotkey, HotkeyInfo.Types.HotkeyFuncTable hotkeyFunc, int timestamp, out HotkeyInfo hotkeyInfo)
        {
            // Defaults are filled in before the null check, so even a failed call returns a
            // HotkeyInfo carrying the function and timestamp.
            hotkeyInfo = new HotkeyInfo();
            hotkeyInfo.HotkeyFunc = hotkeyFunc;
            hotkeyInfo.IsControl = false;
            hotkeyInfo.IsAlt = false;
            hotkeyInfo.IsShift = false;
            hotkeyInfo.VkCode = VirtualKey.InvalidKey;
            hotkeyInfo.Timestamp = timestamp;

            if (hotkey == null)
                return false;

            hotkeyInfo.HotkeyFunc = hotkeyFunc;
            hotkeyInfo.IsControl = hotkey.isControl;
            hotkeyInfo.IsAlt = hotkey.isAlt;
            hotkeyInfo.IsShift = hotkey.isShift;
            hotkeyInfo.VkCode = ToKvmKey(hotkey.key);

            return IsUsableHotkey(hotkeyInfo);
        }

        public static bool ToHotkeyInfo(List<Keys> keys, HotkeyInfo.Types.HotkeyFuncTable hotkeyFunc, int timestamp, out HotkeyInfo hotkeyInfo)
        {
            hotkeyInfo = new HotkeyInfo();
            hotkeyInfo.HotkeyFunc = hotkeyFunc;
            hotkeyInfo.IsControl = false;
            hotkeyInfo.IsAlt = false;
            hotkeyInfo.IsShift = false;
            hotkeyInfo.VkCode = VirtualKey.InvalidKey;
            hotkeyInfo.Timestamp = timestamp;
            // A null or empty list fails, though hotkeyInfo still holds the defaults.
            if (keys == null || !(keys.Count > 0))
                return false;
            // Modifier values set their flags, and any other key becomes VkCode, so with several
            // non-modifier keys the last one wins. Example: [Keys.Control, Keys.A] sets IsControl
            // and maps A.
            foreach (Keys key in keys)
            {
                switch (key)
                {
                    case Keys.Control:
                        hotkeyInfo.IsControl = true;
                        break;
                    case Keys.Alt:
                        hotkeyInfo.IsAlt = true;
                        break;
                    case Keys.Shift:
                        hotkeyInfo.IsShift = true;
                        break;
                    default:
                        hotkeyInfo.VkCode = ToKvmKey(key);
                        break;
                }
            }

            return IsUsableHotkey(hotkeyInfo);
        }

        public static bool IsEmpty(HotkeyInfo hotkeyInfo)
        {
            // Null does not count as empty, so null fails both IsEmpty and IsUsableHotkey.
            if (hotkeyInfo == null)
                return false;
            if (!hotkeyInfo.IsControl && !hotkeyInfo.IsAlt && !hotkeyInfo.IsShift && hotkeyInfo.VkCode == VirtualKey.InvalidKey)
                return true;
            return false;
        }

        public static bool IsEmpty(DDMHotkey ddmHotkey)
        {
            if (ddmHotkey == null)
                return false;
            if (!ddmHotkey.isControl && !ddmHotkey.isAlt && !ddmHotkey.isShift && ddmHotkey.key == Keys.None)
                return true;
            return false;
        }

        public static bool IsUsableHotkey(HotkeyInfo hotkeyInfo)
        {
            if (hotkeyInfo == null)
                return false;
            if (IsEmpty(hotkeyInfo))
                return true;
            VirtualKey keyOut;
            // A zero VkCode is rejected; otherwise the key is usable only if its Windows key is
            // off the special list.
            if (((int)hotkeyInfo.VkCode != 0) && GetVirtualKeyExclusiveSpecial(hotkeyInfo.VkCode, out keyOut))
                return true;

            return false;
        }

        /// <summary>
        /// An empty DDMHotkey counts as usable; otherwise the key must be set and not special.
        /// </summary>
        public static bool IsUsableHotkey(DDMHotkey ddmHotkey)
        {
            if (ddmHotkey == null)
                return false;
            if (IsEmpty(ddmHotkey))
                return true;
            Keys keyOut;
            // Because GetWinKeyExclusiveSpecial accepts Keys.None, this check is what rejects
            // modifier-only hotkeys such as Ctrl+Shift with no key.
            if ((ddmHotkey.key != Keys.None) && GetWinKeyExclusiveSpecial(ddmHotkey.key, out keyOut))
                return true;
            return false;
        }
    }
}
