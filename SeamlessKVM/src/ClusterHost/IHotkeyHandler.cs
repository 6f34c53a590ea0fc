using System.Windows.Forms;
using SeamlessKVM.Keyboard;
using ShareMouseUtility.KVM;
using static SeamlessKVM.Common.Proto.HotkeyInfo.Types;

namespace ClusterHost
{
    /// <summary>
    /// Sees every key before the input handler and raises the cluster hotkeys it recognises.
    /// </summary>
    internal interface IHotkeyHandler : IKeyboardHookHandler
    {
        bool Enable { get; set; }
        event EventHandler<HotkeyFuncTable> HotkeyPressed;
        event EventHandler<HotkeyFuncTable> DoHotkey;
        bool SetHotkey(HotkeyFuncTable func, DDMHotkey hotkey);
        bool ClearHotkey(HotkeyFuncTable func);
    }
}
