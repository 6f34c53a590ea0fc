/*
 * Represents one hotkey combination: a base key code, three modifier flags and
 * keyExclusiveSpecial, the Keys value used when showing the combination. It converts to and from
 * the int key list kept by settings storage, where modifiers are stored as the Keys.Control,
 * Keys.Shift and Keys.Alt codes and the base key follows. getDisplayString formats text such as
 * "Ctrl+Shift+5", and the modifier flags can be filled from the live keyboard state.
 * getKeyExclusiveSpecial separates ordinary keys from modifier and system keys.
 */
using DorreTia.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DorreTia.UISetting
{
    public class HotkeyWinform
    {
        /// <summary>
        /// Base key of the hotkey.
        /// </summary>
        public int key { get; set; }



        public int win32ID { get; set; }

        /// <summary>
        /// The state of combination key
        /// </summary>
        public bool isControl { get; set; } = false;
        public bool isAlt { get; set; } = false;
        public bool isShift { get; set; } = false;


        /// <summary>
        /// The Keys value shown to the user; Keys.None or -1 means no hotkey in getDisplayString.
        /// </summary>
        public Keys keyExclusiveSpecial { get; set; }

        public HotkeyWinform()
        {
            keyExclusiveSpecial = Keys.None;
        }

        /// <summary>
        /// True only with no modifier and a positive key, so key 0 or -1 counts as not a single
        /// key.
        /// </summary>
        public bool IsSingleKey()
        {
            if (!isAlt && !isControl && !isShift && key > 0)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Matches on key code and the three modifiers only; keyExclusiveSpecial and win32ID are
        /// not compared. IsSameKey gives the same result.
        /// </summary>
        public bool CompareKey(HotkeyWinform hk2)
        {
            if (this.key == hk2.key && this.isControl == hk2.isControl && this.isAlt == hk2.isAlt && this.isShift == hk2.isShift)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Leaves the state that IsDefault reports as true.
        /// </summary>
        public void Clear()
        {
            key = 0;
            isControl = false;
            isAlt = false;
            isShift = false;
            keyExclusiveSpecial = Keys.None;
        }

        /// <summary>
        /// A stale keyExclusiveSpecial makes this false even when key and modifiers are empty.
        /// </summary>
        public bool IsDefault()
        {
            if (key == 0 && isControl == false && isAlt == false && isShift == false && keyExclusiveSpecial == Keys.None)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Samples the keyboard through WPF at call time; either the left or the right key counts
        /// as pressed.
        /// </summary>
        public void updateSpecialKeyState()
        {
            isControl = isControlKeyPress();
            isAlt = isAltKeyPress();
            isShift = isShiftKeyPress();
        }

        public bool isShiftKeyPress()
        {
            return System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) ||
                System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift);
        }

        public bool isControlKeyPress()
        {
            return System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl);
        }

        public bool isAltKeyPress()
        {
            return System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftAlt) ||
                System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightAlt);
        }


        public void setKeyExclusiveSpecial(Keys keyIn)
        {
            keyExclusiveSpecial = keyIn;
        }

        public void setKeyExclusiveSpecial(string keyIn)
        {

            // Accepts a Keys name or numeric text; anything else makes Enum.Parse throw
            // ArgumentException.
            keyExclusiveSpecial = (Keys)Enum.Parse(typeof(Keys), keyIn);
        }

        public void setKeyExclusiveSpecial(int keyIn)
        {
            // -1 maps to Keys.None; any other number is parsed through its text, even with no
            // named Keys value. For example, 65 becomes Keys.A.
            if (keyIn == -1)
                keyExclusiveSpecial = Keys.None;
            else
                keyExclusiveSpecial = (Keys)Enum.Parse(typeof(Keys), keyIn.ToString());
        }

        public void setKeyExclusiveSpecial()
        {

            // Copies key into keyExclusiveSpecial; here -1 becomes (Keys)(-1) rather than None,
            // which getDisplayString also treats as no hotkey.
            keyExclusiveSpecial = (Keys)Enum.Parse(typeof(Keys), key.ToString());
        }

        /// <summary>
        /// Returns false for modifier and other special keys; otherwise passes the key through.
        /// </summary>
        /// <param name="keyIn"></param>
        /// <param name="keyOut"></param>
        /// <returns></returns>
        public bool getKeyExclusiveSpecial(Keys keyIn, out Keys keyOut)
        {
            bool ret = false;
            keyOut = Keys.None;
            switch (keyIn)
            {
                case Keys.Back:
                case Keys.Tab:
                case Keys.Enter:
                case Keys.Pause:
                case Keys.CapsLock:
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
                case Keys.Control:
                case Keys.Shift:
                case Keys.Alt:
                    break;
                default:
                    keyOut = keyIn;
                    ret = true;
                    break;
            }
            return ret;

        }
        /// <summary>
        /// The text is built from keyExclusiveSpecial, not key, in the order Ctrl, Shift, Alt, key.
        /// Example: Ctrl and Shift with Keys.D5 give "+Ctrl+Shift+5", and dropping the leading '+'
        /// leaves "Ctrl+Shift+5"; Keys.NumPad3 shows as "Num3".
        /// </summary>
        public string getDisplayString()
        {
            string sRet = "";
            string sKEyExcSp = this.keyExclusiveSpecial.ToString();
            switch (keyExclusiveSpecial)
            {
                case Keys.D0:
                case Keys.D1:
                case Keys.D2:
                case Keys.D3:
                case Keys.D4:
                case Keys.D5:
                case Keys.D6:
                case Keys.D7:
                case Keys.D8:
                case Keys.D9:
                    // Only the digit names reach here, and each holds a single 'D', so only the
                    // prefix is removed.
                    sKEyExcSp = sKEyExcSp.Replace("D", "");
                    break;
                case Keys.NumPad0:
                case Keys.NumPad1:
                case Keys.NumPad2:
                case Keys.NumPad3:
                case Keys.NumPad4:
                case Keys.NumPad5:
                case Keys.NumPad6:
                case Keys.NumPad7:
                case Keys.NumPad8:
                case Keys.NumPad9:
                    sKEyExcSp = sKEyExcSp.Replace("Pad", "");
                    break;

            }

            if (isControl)
                sRet += "+Ctrl";
            if (isShift)
                sRet += "+Shift";
            if (isAlt)
                sRet += "+Alt";
            if (sKEyExcSp.Length > 0)
                sRet += "+" + sKEyExcSp;   //append sKEyExcSp
            if (sRet.Length > 1)
                sRet = sRet.Substring(1, sRet.Length - 1);
            // This check comes last, so a None or -1 key returns the localized no-hotkey text even
            // when modifier flags are set.
            if (keyExclusiveSpecial == Keys.None || keyExclusiveSpecial == (Keys)(-1))
                return DorreTia.Utility.LanguageLibrary.FindResourceString("InputSourceHotkeyNone");

            return sRet;
        }


        /// <summary>
        /// Order is Control, Shift, Alt, then key, the form setHotkeyBykeyList reads back. Example:
        /// Ctrl+F5 gives [131072, 116]. A key of 0 is left out, but -1 is added.
        /// </summary>
        public List<int> getKeyList()
        {
            List<int> ret = new List<int>();
            if (isControl == true)
                ret.Add((int)Keys.Control);
            if (isShift == true)
                ret.Add((int)Keys.Shift);
            if (isAlt == true)
                ret.Add((int)Keys.Alt);
            if (key != 0)  //Keys.None must equal to 0
                ret.Add(key);
            return ret;
        }

        public int getKeyListCount()
        {
            return getKeyList().Count;
        }

        /// <summary>
        /// List Keys of composed Special/general key and special/general key to set HotkeyWinform.
        /// </summary>
        /// <param name="lsKeys"></param>
        public void setHotkeyBykeyList(List<int> lsKeys)
        {
            // Clears first, so modifiers missing from the list end up false; a null list leaves
            // the cleared state. When the list holds several non-modifier entries the last one
            // wins, and keyExclusiveSpecial mirrors it.
            Clear();
            if (lsKeys != null)
            {
                foreach (int hotKey in lsKeys)
                {
                    if (hotKey == (int)Keys.Control)
                    {
                        isControl = true;
                    }
                    else if (hotKey == (int)Keys.Shift)
                    {
                        isShift = true;
                    }
                    else if (hotKey == (int)Keys.Alt)
                    {
                        isAlt = true;
                    }
                    else
                    {
                        key = hotKey;
                        //Try to get Special key from key
                        try
                        {
                            keyExclusiveSpecial = (Keys)key;
                        }
                        catch
                        {
                        }
                    }
                }
            }

        }
        internal bool IsSameKey(HotkeyWinform other)
        {
            bool ret = false;
            if (other.isControl == this.isControl && other.isAlt == this.isAlt && other.isShift == this.isShift && other.key == this.key)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Lets controls and string formatting show the same text as getDisplayString.
        /// </summary>
        public override string ToString()
        {
            return getDisplayString();
        }
    }
}
