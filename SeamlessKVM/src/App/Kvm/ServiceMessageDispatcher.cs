/*
 * Turns decrypted text messages from the service into mouse, keyboard and timestamp events.
 * Dispatch matches each message against one pattern and pulls out an optional term, an injected
 * flag, an action code, dx, dy and a trailing specific field. It then switches on the action code
 * to call one handler. Mouse codes go to the boundary handler, key codes go first to the optional
 * hotkey handler and then to the keyboard handler, and code 257 goes to ServiceTimeHandler, which
 * renews client keys. Only absolute moves are checked against the cluster's active term and run on
 * the WPF dispatcher thread.
 */
using ClusterHost;
using SeamlessKVM.Keyboard;
using ShareMouseUtility;
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Threading;

namespace App.Kvm
{
    /// <summary>
    /// A valid timestamp from the service renews keys to online clients, but only while the core is
    /// running.
    /// </summary>
    internal class ServiceTimeHandler
    {
        private readonly ClusterController _core;
        public ServiceTimeHandler(ClusterController core)
        {
            _core = core;
        }

        /// <summary>
        /// The timestamp's value is used only to compare it with default(DateTime), so any
        /// non-default time with a running core triggers a renewal.
        /// </summary>
        public bool ProcessTimestamp(DateTime downTime)
        {
            if(downTime != default)
            {
                if (_core.IsRunning())
                {
                    _core.RenewKeysToOnlineClients();
                }
            }
            
            // Always reports the message as consumed.
            return true;
        }
    }

    /// <summary>
    /// Keeps no state beyond the handlers passed in at construction. _hotkeyHandler is the only
    /// dependency checked for null before use.
    /// </summary>
    internal class ServiceMessageDispatcher
    {
        private readonly ClusterController _core;
        private readonly BoundaryBase _mouseHandler;
        private readonly KeyboardInputHandler _keyboardHandler;
        private readonly ServiceTimeHandler _shareMouseServiceHandler;
        private IHotkeyHandler _hotkeyHandler;

        public ServiceMessageDispatcher(ClusterController core, BoundaryBase mouseHandler, KeyboardInputHandler keyboardHandler, ServiceTimeHandler shareMouseServiceHandler, IHotkeyHandler hotkeyHandler)
        {
            _core = core;
            _mouseHandler = mouseHandler;
            _keyboardHandler = keyboardHandler;
            _shareMouseServiceHandler = shareMouseServiceHandler;
            _hotkeyHandler = hotkeyHandler;
        }

        /// <summary>
        /// Parses "[term:]injected,action,dx,dy,specific"; the term prefix is optional, e.g.
        /// "12:false,1,4,-2,0" is a relative move.
        /// </summary>
        public void Dispatch(string message)
        {
            // The regex is built anew on each call. The injected flag matches true or false in any
            // letter case, dx and dy may be negative, spaces are allowed only after the last three
            // commas, and specific takes the rest of the line with at least one character. For
            // example, "TRUE,2, 0, 0,x" matches with no term.
            var regex = new Regex(@"^((?<term>\d+):)?(?<injected>(true|false)),\s*(?<action>\d+),\s*(?<dx>-?\d+),\s*(?<dy>-?\d+),\s*(?<specific>.+)$", RegexOptions.IgnoreCase);
            var match = regex.Match(message);
            if (!match.Success)
            {
                SKvmLogger.Error("Unrecognized message " + message);
                return;
            }

            // An absent term, or one too large for a uint such as "99999999999", throws inside the
            // try, is swallowed and leaves term at 0. The absolute-move case treats 0 as current
            // and does not filter it.
            ulong term = 0;
            try
            {
                if (!string.IsNullOrEmpty(match.Result("${term}")))
                    term = Convert.ToUInt32(match.Result("${term}"));
            }
            catch
            {
            }

            // Convert.ToBoolean accepts true or false in any case, matching the IgnoreCase
            // pattern. Action, dx and dy are parsed outside any catch, so a digit run beyond Int32
            // range throws out of Dispatch.
            bool injected = Convert.ToBoolean(match.Result("${injected}"));
            int action = Convert.ToInt32(match.Result("${action}"));
            int dx = Convert.ToInt32(match.Result("${dx}"));
            int dy = Convert.ToInt32(match.Result("${dy}"));
            bool consumed = false;

            // Actions not listed are parsed and then ignored.
            switch (action)
            {
                case 2://左键按下
                    consumed = _mouseHandler.OnMouseLeftButtonDown(injected);
                    break;

                case 4://左键抬起
                    consumed = _mouseHandler.OnMouseLeftButtonUp(injected);
                    break;

                case 1: //鼠标移动
                    consumed = _mouseHandler.OnMouseMoveN(dx, dy);
                    break;
                case 2048://鼠标按键掩码
                    {
                        // For 2048 the specific field must be an integer bitmask. A non-numeric
                        // value throws a FormatException out of Dispatch.
                        int buttonState = Convert.ToInt32(match.Result("${specific}"));
                        consumed = _mouseHandler.OnButtonState(buttonState, injected);
                    }
                    break;

                case 8://右键按下
                    consumed = _mouseHandler.OnMouseRightButtonDown(injected);
                    break;

                case 16://右键抬起
                    consumed = _mouseHandler.OnMouseRightButtonUp(injected);
                    break;
                case 32://中键按下
                    consumed = _mouseHandler.OnMouseMiddleButtonDown(injected);
                    break;

                case 64://中键抬起
                    consumed = _mouseHandler.OnMouseMiddleButtonUp(injected);
                    break;

                case 32768:
                    // Absolute moves stamped with an older term than the active one are dropped;
                    // they run on the WPF dispatcher thread and wait for it.
                    if (term != 0 && term < _core.GetCluster().ActiveTerm)
                        SKvmLogger.Warning($"Ignore older mouse move from service {term}:({dx},{dy})");
                    else
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Invoke blocks until the lambda has run, so consumed is set before
                            // the switch ends.
                            consumed = _mouseHandler.OnMouseMoveAbsolute(dx, dy);
                        }, DispatcherPriority.Normal);
                    break;
                case 65280:
                    {
                        uint keyCode = Convert.ToUInt32(match.Result("${specific}"));
                        // A hotkey handler gets first chance at each key; only keys it does not
                        // consume reach the keyboard handler.
                        consumed = _hotkeyHandler?.KeyDown((Keys)keyCode) ?? false;
                        if (!consumed)
                            consumed = _keyboardHandler.OnKeyDown((Keys)keyCode, injected);
                    }
                    break;
                // Codes 65280, 65282, 65284 and 65288 follow the same hotkey-then-keyboard order
                // for key down, key up, system key down and system key up. Each casts the specific
                // field straight to Keys.
                case 65282:
                    {
                        uint keyCode = Convert.ToUInt32(match.Result("${specific}"));
                        consumed = _hotkeyHandler?.KeyUp((Keys)keyCode) ?? false;
                        if (!consumed)
                            consumed = _keyboardHandler.OnKeyUp((Keys)keyCode, injected);
                    }
                    break;
                case 65284:
                    {
                        uint keyCode = Convert.ToUInt32(match.Result("${specific}"));
                        consumed = _hotkeyHandler?.SysKeyDown((Keys)keyCode) ?? false;
                        if (!consumed)
                            consumed = _keyboardHandler.OnSysKeyDown((Keys)keyCode, injected);
                    }
                    break;
                case 65288:
                    {
                        uint keyCode = Convert.ToUInt32(match.Result("${specific}"));
                        consumed = _hotkeyHandler?.SysKeyUp((Keys)keyCode) ?? false;
                        if (!consumed)
                            consumed = _keyboardHandler.OnSysKeyUp((Keys)keyCode, injected);
                    }
                    break;
                // The specific field holds a time string converted by DateTimeUtils.
                // ProcessTimestamp only checks whether the result differs from the default value.
                case 257:
                    {
                        // A default DateTime is ignored by ProcessTimestamp.
                        var downTime = DateTimeUtils.ToDateTime(match.Result("${specific}"));
                        consumed = _shareMouseServiceHandler.ProcessTimestamp(downTime);
                    }
                    break;
            }
        }
    }
}
