using DorreTia.Utility;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Utils;

namespace DorreTia.UISetting
{
    /// <summary>
    /// Turns a network KVM hotkey into the display manager's function and key combination.
    /// </summary>
    public static class HotkeyFormatHelper
    {
        public static bool ToHotkeyWinform(HotkeyInfo hotkeyInfo, out HotkeyFunTable hotkeyFunc, out HotkeyWinform hotkeyWinform)
        {
            hotkeyWinform = new HotkeyWinform();
            bool ok = HotkeyFormatUtils.ToKeyList(hotkeyInfo, out int func, out List<int> keys);
            hotkeyFunc = (HotkeyFunTable)func;
            if (ok)
                hotkeyWinform.setHotkeyBykeyList(keys);
            return ok;
        }
    }
}
