/*
 * Captures a hotkey chord typed into a WPF text box, shows it, and sends it to the WinForms side
 * for registration through ClassMessage, then handles the reply that arrives on
 * DDMHandler.RecieveEvent. Key-down (TextBox_PreviewKeyDown) rebuilds hk from the pressed key and
 * the current modifier state and updates the text. Key-up (tbHotkey_KeyUp) decides whether to warn
 * about a single key, report a conflict, leave, or send hk for registration. GotFocus and
 * LostFocus attach and detach BasicRecieveEvent. A static 500 ms timer, shared by every instance,
 * gives hit testing back to the window's hotkey boxes after key handling turns it off.
 */
using DorreTia.Communication;
using BRANOVIO._0_UX.DorreTia.Utility;
using BRANOVIO._0_UX.ViewPage;
using DorreTia;
using DorreTia.Communication;
using DorreTia.UISetting;
using DorreTia.Utility;
using DDMExtension.DDMHandler;
using DDMextension.SeamlessKVM;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xaml;
using Keys = System.Windows.Forms.Keys;
namespace BRANOVIO._0_UX.UI.UIComponent
{
    public partial class HotkeyTextbox : UserControl
    {
        /// <summary>
        /// Raised by tbHotkey_KeyUp just before hk is sent with JOB_REGISTRY_DDM_HOTKEY, with
        /// EndRegisterHotKey raised right after, while the control is disabled.
        /// </summary>
        public EventHandler BeginRegisterHotKey;
        public EventHandler EndRegisterHotKey;

        /// <summary>
        /// Snapshot taken from ClassDDMHotKeySetting. It stays null until InitText, updateHotkey or
        /// the later part of key-up loads it, yet key-up reads it near its start.
        /// </summary>
        private DDMHotKeySetting hkDDM { get; set; }
        /// <summary>
        /// Backed by the SetName dependency property, so it can be bound in XAML. Its int value is
        /// the function id that every message to WinForms carries and that BasicRecieveEvent
        /// matches replies against.
        /// </summary>
        public HotkeyFunTable HotkeyType
        {
            get { return (HotkeyFunTable)GetValue(SetName); }
            set { SetValue(SetName, value); }
        }
        /// <summary>
        /// Reads and writes _T with no other effect.
        /// </summary>
        public HotkeyTextbox.Type T
        {
            get { return _T; }
            set { _T = value; }
        }
        /// <summary>
        /// Static, so one dialog is shared by all instances. It is replaced with a new
        /// ShowMsgDialog after each dialog completes.
        /// </summary>
        private static ShowMsgDialog showMsgDialog = new ShowMsgDialog();
        /// <summary>
        /// True only while setTextboxValue writes Text, so a key-down arriving during that write
        /// returns early.
        /// </summary>
        private bool blockHandlers = false;
        /// <summary>
        /// Static, so one flag covers every instance: GotFocus subscribes only while it is false,
        /// and LostFocus clears it.
        /// </summary>
        private static bool EventRegedit = false;
        /// <summary>
        /// Registered under the name "HotkeyType", which is the CLR property that reads and writes
        /// it.
        /// </summary>
        public static readonly DependencyProperty SetName = DependencyProperty.Register("HotkeyType", typeof(HotkeyFunTable), typeof(HotkeyTextbox), new PropertyMetadata(null));
        /// <summary>
        /// Counts subscriptions made in GotFocus across all instances. It is only written to the
        /// log.
        /// </summary>
        private static int registryCt = 0;
        private HotkeyTextbox.Type _T;

        /// <summary>
        /// Static and shared. Each Stop-then-Start pushes the tick back to 500 ms after the latest
        /// key or focus activity.
        /// </summary>
        private static DispatcherTimer timerUnfocus = new DispatcherTimer();
        /// <summary>
        /// The chord being edited. Key-down fills it, key-up sends it, and InitText replaces it
        /// with the stored binding.
        /// </summary>
        private HotkeyWinform hk = new HotkeyWinform();
        private bool isEdit = false;
        /// <summary>
        /// Last chord sent by the "different key" branch of key-up. It is cleared on every key-down
        /// that passes the early guards.
        /// </summary>
        private HotkeyWinform hkSend = new HotkeyWinform();
        /// <summary>
        /// Stored binding for HotkeyType as last reloaded. Shift+Tab sends it again unchanged.
        /// </summary>
        private HotkeyWinform hkCur = new HotkeyWinform();
        /// <summary>
        /// Time of the last accepted single-key key-up. Both key handlers drop input that arrives
        /// within DDMConfig.HotekeyInvokeDelay of it.
        /// </summary>
        private DateTime onSingleKeyLastInvoked = DateTime.MinValue;
        /// <summary>
        /// Set by showconflictMsg while its dialog runs. The single-key path of key-up clears it
        /// once and returns.
        /// </summary>
        private bool conflict = false;
        /// <summary>
        /// Set by an accepted key-down and cleared by the single-key path of key-up. Its value
        /// feeds the conflict check there.
        /// </summary>
        private bool bKeyDown = false;
        /// <summary>
        /// Remembers that Shift went down, so that a later Tab is treated as Shift+Tab. Only that
        /// Tab clears it.
        /// </summary>
        private bool bShift = false;

        public HotkeyTextbox()
        {
            this.InitializeComponent();
            // Starting two seconds in the past lets the first key pass the delay checks whenever
            // DDMConfig.HotekeyInvokeDelay is shorter than two seconds.
            this.onSingleKeyLastInvoked = DateTime.Now.AddSeconds(-2.0);
            // Every constructed instance sets the interval and adds its own Tick handler to the
            // shared timer, so one tick runs Unfocustimer_Tick once per instance.
            timerUnfocus.Interval = TimeSpan.FromMilliseconds(500.0);
            timerUnfocus.Tick += Unfocustimer_Tick;
        }

        private void tbHotkey_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // While FormHandler reports a key held and Tab is not down, marking the event handled
            // cancels the focus loss, so the box keeps focus mid-chord. Tab still lets focus move.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(delegate
            {
                if (FormHandler.GetInstance().keyIsDown && !Keyboard.IsKeyDown(Key.Tab))
                {
                    e.Handled = true;
                }
            }));
        }

        private void DisableOtherHotkeyTextBoxes()
        {
            this.ChangeFocusabilityOfOtherHotkeyTextBoxes(false);
        }
        /// <summary>
        /// Runs before the text box sees the key. Every key is marked handled, so the text changes
        /// only through setTextboxValue.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
			// Turns on event queueing in RegisterSOLTARIXHotkey for the duration of the key.
			// tbHotkey_KeyUp and tbHotkey_Unloaded turn it off.
			RegisterSOLTARIXHotkey.GetInstance().SetQueueEvents(true);
            Keys id = Keys.None;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(delegate
            {
                // Turns off hit testing on every HotkeyTextbox in the window, this one included,
                // until the timer tick turns it back on.
                this.ChangeFocusabilityOfOtherHotkeyTextBoxes(false);
            }));
            FormHandler.GetInstance().keyIsDown = true;
            timerUnfocus.Stop();
            timerUnfocus.Start();
            // Shift followed by Tab sends the stored hkCur again for this function. It returns
            // without marking the event handled and without touching hk.
            if (this.bShift && e.Key == Key.Tab)
            {
                this.bShift = false;
                ClassMessage.sendMessage2Winform(TargetJob.JOB_REGISTRY_DDM_HOTKEY, (int)this.HotkeyType, 0, this.hkCur);
                return;
            }
            // Shift alone falls through, so it is handled like any other key and ends up as
            // modifier state.
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                this.bShift = true;
            }
            else if (e.Key == Key.Tab)
            {
                // A plain Tab moves focus to the next element and is never recorded as a hotkey.
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
                base.MoveFocus(request);
                return;
            }
            if (this.blockHandlers)
            {
                return;
            }
            // Rate limit on repeated input. For example, with a 500 ms delay and the last
            // single-key key-up at 10.0 s, a key at 10.3 s is logged, marked handled and dropped.
            if (DateTime.Now - this.onSingleKeyLastInvoked <= DDMConfig.HotekeyInvokeDelay)
            {
                Logger.LogLine(LogLevel.WARN, string.Format("{0} {1} DateTime.Now({2}) - onSingleKeyLastInvoked({3}) <= DDMConfig.HotekeyInvokeDelay({4})", new object[]
                {
                    base.GetType().Name,
                    MethodBase.GetCurrentMethod().Name,
                    DateTime.Now,
                    this.onSingleKeyLastInvoked,
                    DDMConfig.HotekeyInvokeDelay
                }));
                e.Handled = true;
                return;
            }
            this.bKeyDown = true;
            this.isEdit = true;
            Logger.LogLine(LogLevel.INFO, string.Format("Hotkey {0} PreviewKeyDown.", this.HotkeyType.ToString()));
            // Asks WinForms to unregister the chord currently in hk for this function before hk is
            // rebuilt below.
            MISC.sendHotkeyUnregistry2Winform(this.hk, (int)this.HotkeyType);
            this.hkSend.Clear();
            e.Handled = true;
            // Keys pressed with Alt arrive as Key.System, with the real key in SystemKey.
            Key keyPressed = (e.Key != Key.System) ? e.Key : e.SystemKey;
            // Converts through the Win32 virtual-key code, whose numbers the WinForms Keys values
            // share.
            Keys keyPressedBar = (Keys)KeyInterop.VirtualKeyFromKey(keyPressed);
            // Backspace or Escape clears the binding. The key is set to -1 with no special key,
            // that empty chord is sent for registration, and the text shows its display string.
            if (keyPressedBar == Keys.Back || keyPressedBar == Keys.Escape)
            {
                this.hk.keyExclusiveSpecial = Keys.None;
                this.hk.key = -1;

                // add new key to DDM
                ClassMessage.sendMessage2Winform(TargetJob.JOB_REGISTRY_DDM_HOTKEY, (int)this.HotkeyType, 0, this.hk);

                setTextboxValue(sender, this.hk);
            }
            else if (keyPressedBar == Keys.Return || keyPressedBar == Keys.LWin || keyPressedBar == Keys.RWin)
            {
                ClassMessage.sendMessage2Winform(TargetJob.JOB_REGISTRY_DDM_HOTKEY, (int)this.HotkeyType, 0, this.hk);
                this.hk.keyExclusiveSpecial = Keys.None;
                this.hk.key = -1;
                timerUnfocus.Stop();
                timerUnfocus.Start();
            }
            else
            {
                // A fresh HotkeyWinform is built for every key, and updateSpecialKeyState fills in
                // the Ctrl, Alt and Shift flags.
                this.hk = new HotkeyWinform();
                this.hk.updateSpecialKeyState();
                bool isCtrl = this.hk.isControl;
                bool isAlt = this.hk.isAlt;
                bool isShift = this.hk.isShift;
                // Blocks the UI thread for 50 ms when no modifier was reported.
                if (!isCtrl && !isAlt && !isShift)
                {
                    Thread.Sleep(50);// wait for new key state
                }
                string exclusiveSpecialString = "";
                // While RegisterSOLTARIXHotkey reports a hotkey as pressed, the key is not stored; hk
                // keeps only its modifier state.
                if (RegisterSOLTARIXHotkey.GetInstance().IsHotkeyPressed)
                {// Don't update hotkey if pressed.

                }
                else
                {
                    // getKeyExclusiveSpecial decides from the virtual key whether it can be stored
                    // and returns the id. When it returns false, hk keeps only its modifier flags.
                    if (this.hk.getKeyExclusiveSpecial(keyPressedBar, out id))
                    {
                        this.hk.key = (int)keyPressedBar;
                        this.hk.setKeyExclusiveSpecial(id);
                        exclusiveSpecialString = id.ToString();
                    }                    
                }

                // The text changes only when IsValidHotkey accepts hk.
                if (IsValidHotkey(this.hk))
                    setTextboxValue(sender, this.hk);
                
                Logger.LogLine(LogLevel.INFO, string.Format("tbHotkey_PreviewKeyDown1 hk   , isShift = {0}, isControl = {1}, isAlt = {2}, key = {3},dkekeekekej keyExclusiveSpecial={4}", new object[]
                {
                    this.hk.isShift,
                    this.hk.isControl,
                    this.hk.isAlt,
                    this.hk.key.ToString(),
                    this.hk.keyExclusiveSpecial.ToString()
                }));
                Logger.LogLine(LogLevel.INFO, $"tbHotkey_PreviewKeyDown1 hk={hk}");
            }
            Logger.LogLine(LogLevel.INFO, "TextBox_PreviewKeyDown: " + keyPressedBar.ToString() + " " + keyPressed.ToString());
            // Restarting the timer again after the key has been processed delays the hit-testing
            // restore until 500 ms after this point.
            timerUnfocus.Stop();
            timerUnfocus.Start();
            return;
        }

        /// <summary>
        /// Assumes the sender is a TextBox. blockHandlers is raised around the write so that no
        /// key-down handling runs while it happens.
        /// </summary>
        void setTextboxValue(object sender, HotkeyWinform hkWinf)
        {
            string displayString = hkWinf.getDisplayString();
            this.blockHandlers = true;
            (sender as TextBox).Text = displayString;
            this.blockHandlers = false;
            Logger.LogLine(LogLevel.INFO, string.Format("setTextboxValue, sTbHotkey={0}", displayString));
        }

        /// <summary>
        /// Detaches the reply handler and clears the static EventRegedit, so that the next box to
        /// gain focus can subscribe. Focus loss is reported with FN_Switch_ToShortcuMenu, the same
        /// value InitText treats as "no type given".
        /// </summary>
        private void tbHotkey_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                Logger.LogLine(LogLevel.WARN, string.Format("Hotkey at {0} LostFocus.", this.HotkeyType.ToString()));
                Logger.LogLine(LogLevel.WARN,
                    "-----------------------------------------------LostFocus -= BasicRecieveEvent" + this.HotkeyType.ToString() +
                    ", registryCt:" + registryCt.ToString());
                DDMHandler.GetInstance().RecieveEvent -= this.BasicRecieveEvent;
                EventRegedit = false;
                this.isEdit = false;
                // Clearing this lets tbHotkey_PreviewLostKeyboardFocus stop holding focus in any
                // box.
                FormHandler.GetInstance().keyIsDown = false;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(delegate
                   {
                       MISC.sendHotkeyFocusChanged2Winform(false, HotkeyFunTable.FN_Switch_ToShortcuMenu);
                       timerUnfocus.Stop();
                       timerUnfocus.Start();
                   }));
            }
        }

        private void tbHotkey_GotFocus(object sender, RoutedEventArgs e)
        {
            this.isEdit = false;
            Logger.LogLine(LogLevel.WARN, string.Format("Hotkey at {0} GotFocus Unregistry2Winform.", this.HotkeyType.ToString()));
            MISC.sendHotkeyFocusChanged2Winform(true, HotkeyType);
            // Because EventRegedit is static, a second box gaining focus before the first has lost
            // it does not subscribe.
            if (!EventRegedit)
            {
                // Each -= removes one earlier subscription of this instance's handler, and does
                // nothing once none remain. So up to ten stale subscriptions are dropped, and the
                // single += below leaves exactly one.
                for (int i = 0; i < 10; i++)
                {
                    DDMHandler.GetInstance().RecieveEvent -= this.BasicRecieveEvent;
                }
                DDMHandler.GetInstance().RecieveEvent += this.BasicRecieveEvent;

                registryCt++;
                EventRegedit = true;
                Logger.LogLine(LogLevel.WARN,
                    "-----------------------------------------------GotFocus += BasicRecieveEvent" + this.HotkeyType.ToString() +
                    ", registryCt:" + registryCt.ToString());
            }
        }

        /// <summary>
        /// Chooses how to leave the box by HotkeyType. Types from FN_InputSwitch_DP0 through
        /// FN_InputSwitch_HDMI1, by the enum's numeric order, send FOCUS_EQINPUTHOTKEY. The two
        /// KVM-related types send FOCUS_KVMHOTKEY, and every other type asks FullUIForm to force
        /// the unfocus.
        /// </summary>
        public void hkUnfocus()
        {
            if (HotkeyType >= HotkeyFunTable.FN_InputSwitch_DP0 && HotkeyType <= HotkeyFunTable.FN_InputSwitch_HDMI1)
            {
                CommunityDataStruct ds = new CommunityDataStruct();
                ds.AddVal("Job", (byte)UIWinCommand.FOCUS_EQINPUTHOTKEY);
                ClassApp2AppCommunication.GetInstance().Send(ds);
            }
            else if (HotkeyType == HotkeyFunTable.FN_Go_2_KVM || HotkeyType == HotkeyFunTable.FN_BKVirtualEQ)
            {
                CommunityDataStruct ds = new CommunityDataStruct();
                ds.AddVal("Job", (byte)UIWinCommand.FOCUS_KVMHOTKEY);
                ClassApp2AppCommunication.GetInstance().Send(ds);
            }

            else FormHandler.GetInstance().FullUIForm.forceHKUnfocus();
        }

        /// <summary>
        /// Runs for every instance that subscribed. Each one stops the shared timer and gives hit
        /// testing back to the hotkey boxes in its own window.
        /// </summary>
        private void Unfocustimer_Tick(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(delegate
            {
                timerUnfocus.Stop();
                ChangeFocusabilityOfOtherHotkeyTextBoxes(true);
            }));
        }

        /// <summary>
        /// IsHitTestVisible set to false blocks mouse hits on the boxes, while keyboard focus, for
        /// example through Tab, can still reach them. The search also finds this box itself.
        /// </summary>
        private void ChangeFocusabilityOfOtherHotkeyTextBoxes(bool canFocus)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                IEnumerable<HotkeyTextbox> values = FindVisualChildren<HotkeyTextbox>(window);
                using (IEnumerator<HotkeyTextbox> enumerator = values.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        HotkeyTextbox hotkeyTextbox = enumerator.Current;
                        hotkeyTextbox.IsHitTestVisible = canFocus;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first pre-order walk: each match is yielded before its descendants, and the search
        /// continues inside matches. For Window &gt; Grid &gt; (A, B), it yields A, then anything
        /// inside A, then B. A null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    T typedChild = child as T;
                    if (typedChild != null)
                    {
                        yield return typedChild;
                    }
                    foreach (T descendant in HotkeyTextbox.FindVisualChildren<T>(child))
                    {
                        yield return descendant;
                    }
                }
            }
            yield break;

        }
        /// <summary>
        /// Decides what a released key means, in this order: Tab moves focus, a single key goes
        /// through the warning flow, an empty chord reports a conflict, Enter leaves, and anything
        /// else may be sent for registration. It is async void, so the catch below is the only
        /// place errors land.
        /// </summary>
        private async void tbHotkey_KeyUp(object sender, KeyEventArgs e)
        {
            // Ends the queueing that TextBox_PreviewKeyDown started.
            RegisterSOLTARIXHotkey.GetInstance().SetQueueEvents(false);
            FormHandler.GetInstance().keyIsDown = false;
            if (e.Key == Key.Tab)
            {
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
                base.MoveFocus(request);
                return;
            }
            try
            {
                this.isEdit = true;
                Key key = ((e.Key != Key.System) ? e.Key : e.SystemKey);
                Keys keys = (Keys)KeyInterop.VirtualKeyFromKey(key);
                Logger.LogLine(LogLevel.WARN, "key:" + key.ToString());
                Logger.LogLine(LogLevel.WARN, "Hotkey_KeyUp.");
                // The binding stored before this key-up, taken from the hkDDM snapshot. It is
                // compared with hk in the single-key checks.
                HotkeyWinform hksetting = this.hkDDM.GetKey(this.HotkeyType);
                RegisterSOLTARIXHotkey.GetInstance().HkType = this.HotkeyType;
                Logger.LogLine(LogLevel.WARN, $"[Hotkey_KeyUp] HotkeyType={this.HotkeyType} hk={this.hk.getDisplayString()}");
                if (this.hk.IsSingleKey())
                {
                    if (DateTime.Now - this.onSingleKeyLastInvoked <= DDMConfig.HotekeyInvokeDelay)
                    {
                        Logger.LogLine(LogLevel.WARN, string.Format("{0} {1} DateTime.Now({2}) - onSingleKeyLastInvoked({3}) <= DDMConfig.HotekeyInvokeDelay({4})", new object[]
                        {

                            GetType().Name,
                            MethodBase.GetCurrentMethod().Name,
                            DateTime.Now,
                            this.onSingleKeyLastInvoked,
                            DDMConfig.HotekeyInvokeDelay
                        }));
                        e.Handled = true;
                        return;
                    }
                    this.onSingleKeyLastInvoked = DateTime.Now;
                    // A key-up with no accepted key-down before it, whose hk holds a key that
                    // differs from the stored one, is reported as a conflict instead of being
                    // registered.
                    if (!this.bKeyDown && this.hk.key != -1 && this.hk.key != hksetting.key)
                    {
                        this.showconflictMsg("HKconflictMsg", -1, -1, null);
                        return;
                    }
                    // a workaround to cope with the case that the numpad enter on the monitor 
                    // would report the KeyCode as numpad period with KeyData KeyCodeis as Enter
                    // to distuiguish between the KeyCode passed by the hotkey
                    // compare the KeyCode and the keyExclusiveSpecial
                    if (this.hk.CompareKey(hksetting))
                    {
                        // If the single key equals the stored one, it is sent again and the box is
                        // left without any warning.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(delegate
                        {
                            ClassMessage.sendMessage2Winform(TargetJob.JOB_REGISTRY_DDM_HOTKEY, (int)this.HotkeyType, 0, this.hk);
                        }));
                        this.hkUnfocus();
                        return;
                    }
                    this.bKeyDown = false;
                    // A conflict dialog is already running, so this key-up only clears the flag.
                    if (this.conflict)
                    {
                        this.conflict = false;
                        return;
                    }
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(delegate
                    {
                        // The other boxes stay unclickable while the single-key warning dialog is
                        // open.
                        this.ChangeFocusabilityOfOtherHotkeyTextBoxes(false);
                    }));
                    showMsgDialog.SetButton("Yes", "No");
                    this.hkUnfocus();
                    MyResult res = await showMsgDialog.ShowDialog("HKTitle", "HKSingleKeyWarn", true, "", "");
                    // The shared dialog is replaced after use, so the next caller starts with
                    // fresh buttons.
                    showMsgDialog = new ShowMsgDialog();
                    MISC.sendHotkeyFocusChanged2Winform(true, this.HotkeyType);
                    this.hkUnfocus();
                    Logger.LogLine(LogLevel.INFO, "showMsgDialog HKSingleKeyWarn");
                    // Subscribes again if no box holds the subscription, so the registration reply
                    // can reach this box.
                    if (!EventRegedit) DDMHandler.GetInstance().RecieveEvent += this.BasicRecieveEvent;
                    timerUnfocus.Stop();
                    timerUnfocus.Start();
                    // "No" restores the stored binding through InitText with reg set to true,
                    // which also sends it again, and stops listening. "Yes" falls through to the
                    // registration below.
                    if (res == MyResult.No)
                    {
                        this.InitText(HotkeyFunTable.FN_Switch_ToShortcuMenu, true);
                        DDMHandler.GetInstance().RecieveEvent -= this.BasicRecieveEvent;
                        return;
                    }
                    MISC.sendHotkeyFocusChanged2Winform(false, HotkeyFunTable.FN_Switch_ToShortcuMenu);
                }
                else if (this.hk.key == -1 && keys != Keys.Back && keys != Keys.Escape && keys != Keys.Return && keys != Keys.LShiftKey && keys != Keys.RShiftKey)
                {
                    this.showconflictMsg("HKconflictMsg", -1, -1, null);
                    return;
                }
                else if (keys == Keys.Return)
                {
                    this.hkUnfocus();
                    return;
                }
                // Reloads the settings, so that hkCur reflects any change since InitText.
                this.hkDDM = ClassDDMHotKeySetting.GetInstance().DDMHotKeySettings;
                this.hkCur = this.hkDDM.GetKey(this.HotkeyType);
                Logger.LogLine(LogLevel.WARN, string.Concat(new string[]
                {
                    "[Hotkey_KeyUp] hkCur=",
                    this.hkCur.getDisplayString(),
                    " hk=",
                    this.hk.getDisplayString()
                }));
                if (this.IsValidHotkey(this.hk))
                {
                    // Sends when hk differs from the stored binding or the stored binding uses
                    // Ctrl or Shift, and hk also differs from hkSend. For example, with Alt+F2
                    // stored and Alt+F2 typed, the first part is false and the else branch runs.
                    // Both branches send the same message; only this one records hkSend.
                    if ((!this.hk.CompareKey(this.hkCur) || this.hkCur.isControl || this.hkCur.isShift) && !this.hk.CompareKey(this.hkSend))
                    {
                        Logger.LogLine(LogLevel.INFO, string.Format("[Hotkey_KeyUp] hkSend {0} KeyUp, Send hkSend:{1}.", this.HotkeyType.ToString(), this.hkSend.getDisplayString()));
                        Logger.LogLine(LogLevel.INFO, string.Format("[Hotkey_KeyUp] Hotkey {0} KeyUp, Send hk:{1}.", this.HotkeyType.ToString(), this.hk.getDisplayString()));
                        // The control stays disabled while the message goes out, with
                        // BeginRegisterHotKey and EndRegisterHotKey raised around the send.
                        base.IsEnabled = false;
                        this.hkUnfocus();
                        BeginRegisterHotKey?.Invoke(this, EventArgs.Empty);
                        ClassMessage.sendMessage2Winform(TargetJob.JOB_REGISTRY_DDM_HOTKEY, (int)this.HotkeyType, 0, this.hk);
                        this.hkSend = this.hk;
                        EndRegisterHotKey?.Invoke(this, EventArgs.Empty);
                        base.IsEnabled = true;
                        Logger.LogLine(LogLevel.INFO, string.Format("[Hotkey_KeyUp] Hotkey {0} KeyUp, Sent hk:{1}.", this.HotkeyType.ToString(), this.hk.getDisplayString()));
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.INFO, "Hotkey SAME.");
                        Logger.LogLine(LogLevel.INFO, string.Format("[Hotkey_KeyUp] SAME. hkSend {0} KeyUp, Send hkSend:{1}.", this.HotkeyType.ToString(), this.hkSend.getDisplayString()));
                        Logger.LogLine(LogLevel.INFO, string.Format("[Hotkey_KeyUp] SAME. Hotkey {0} KeyUp, Send hk:{1}.", this.HotkeyType.ToString(), this.hk.getDisplayString()));
                        Logger.LogLine(LogLevel.INFO, string.Format("[Hotkey_KeyUp] SAME. hkCur {0} KeyUp, Send hk:{1}.", this.HotkeyType.ToString(), this.hkCur.getDisplayString()));
                        base.IsEnabled = false;
                        this.hkUnfocus();
                        BeginRegisterHotKey?.Invoke(this, EventArgs.Empty);
                        ClassMessage.sendMessage2Winform(TargetJob.JOB_REGISTRY_DDM_HOTKEY, (int)this.HotkeyType, 0, this.hk);
                        EndRegisterHotKey?.Invoke(this, EventArgs.Empty);
                        base.IsEnabled = true;
                        Logger.LogLine(LogLevel.INFO, string.Format("[Hotkey_KeyUp] SAME. hkCur {0} KeyUp, Sent hk:{1}.", this.HotkeyType.ToString(), this.hkCur.getDisplayString()));
                    }
                }
                timerUnfocus.Stop();
                timerUnfocus.Start();
            }
            catch
            {
                Logger.LogLine(LogLevel.INFO, " Hotkey KeyUp Fail.");
            }
        }

        /// <summary>
        /// The default FN_Switch_ToShortcuMenu means "keep the current HotkeyType", so that value
        /// can never be assigned through this method. The work is queued with BeginInvoke, so when
        /// called on the UI thread, hk and the text change only after the caller returns to the
        /// dispatcher.
        /// </summary>
        internal void InitText(HotkeyFunTable type = HotkeyFunTable.FN_Switch_ToShortcuMenu, bool reg = false)
        {
            if (type != HotkeyFunTable.FN_Switch_ToShortcuMenu) this.HotkeyType = type;
            string text = "None";
            this.hkDDM = ClassDDMHotKeySetting.GetInstance().DDMHotKeySettings;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(delegate
            {
                this.hk = this.hkDDM.GetKey(this.HotkeyType);
                this.hk.setKeyExclusiveSpecial(this.hk.key);
                text = this.hk.getDisplayString();
                // The initial "None" is always overwritten. An empty display string becomes the
                // localized InputSourceHotkeyNone text.
                text = ((text.Length == 0) ? LanguageLibrary.FindResourceString("InputSourceHotkeyNone") : text);
                this.tbHotkey.Text = text;
                // When reg is true, the stored binding is sent for registration again and focus
                // loss is reported.
                if (reg)
                {
                    ClassMessage.sendMessage2Winform(TargetJob.JOB_REGISTRY_DDM_HOTKEY, (int)this.HotkeyType, 0, this.hk);
                    MISC.sendHotkeyFocusChanged2Winform(false, HotkeyFunTable.FN_Switch_ToShortcuMenu);
                }
            }));
        }

        /// <summary>
        /// Returns hk as it stands, which may be mid-edit.
        /// </summary>
        internal HotkeyWinform GetKey()
        {
            return this.hk;
        }

        /// <summary>
        /// Handles a registration reply. The conflict dialog appears only when registration failed
        /// and the new chord differs from the stored one or the stored one uses Ctrl or Shift.
        /// </summary>
        private void updateHotkey(RegistryResult res)
        {
            this.InitText(HotkeyFunTable.FN_Switch_ToShortcuMenu, false);
            this.hkDDM = ClassDDMHotKeySetting.GetInstance().DDMHotKeySettings;
            this.hkCur = this.hkDDM.GetKey(this.HotkeyType);
            if (!this.hk.CompareKey(this.hkCur) || this.hkCur.isControl || this.hkCur.isShift)
            {
                if (!res.bRegistryResult)
                {
                    this.showconflictMsg("HKconflictMsg", -1, -1, null);
                }
            }
        }

        /// <summary>
        /// Detaches GotFocus while the dialog runs, so focus returning to the box neither
        /// subscribes nor reports, and attaches it again once the dialog ends. Valid old and new
        /// function ids give a Yes/No choice; otherwise only a close button is shown.
        /// </summary>
        private async void showconflictMsg(string msg, int oldfunc = -1, int newfunc = -1, HotkeyWinform tiggerhk = null)
        {
            try
            {
                this.isEdit = true;
                this.conflict = true;
                this.tbHotkey.GotFocus -= this.tbHotkey_GotFocus;
                this.hkUnfocus();
                DDMHandler.GetInstance().RecieveEvent -= this.BasicRecieveEvent;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(delegate
                {
                    this.ChangeFocusabilityOfOtherHotkeyTextBoxes(false);
                }));
                if (oldfunc != -1 && newfunc != -1)
                {
                    showMsgDialog.SetButton("Yes", "No");
                    MyResult res = await showMsgDialog.ShowDialog("HKTitle", msg, true, "", "");
                    MISC.sendHotkeyFocusChanged2Winform(true, this.HotkeyType);
                    Logger.LogLine(LogLevel.WARN, "showMsgDialog HKSingleKeyWarn");
                    this.tbHotkey.GotFocus += this.tbHotkey_GotFocus;
                    CommunityDataStruct args = new CommunityDataStruct();
                    args.AddVal("Job", (byte)UIWinCommand.CONFLICTHOTKEY);
                    // "Yes" asks WinForms to move the trigger chord from the old function to the
                    // new one. "No" asks for the new function to be restored.
                    if (res == MyResult.Yes)
                    {
                        args.AddVal("res", "replace");
                        args.AddVal("old", oldfunc);
                        args.AddVal("new", newfunc);
                        args.AddVal("hk", tiggerhk);
                    }
                    else
                    {
                        args.AddVal("res", "restore");
                        args.AddVal("new", newfunc);
                        // On restore, hkCur is also unregistered when it is a multi-key chord that
                        // has a key.
                        if (!hkCur.IsSingleKey() && hkCur.key != -1)
                            MISC.sendHotkeyUnregistry2Winform(hkCur, (int)HotkeyType);
                    }
                    UI2WinformCommunication.GetInstance().Send(args);
                }
                else
                {
                    showMsgDialog.SetButton("swClose", "");
                    MyResult res = await showMsgDialog.ShowDialog("HKTitle", msg, true, "", "");
                    MISC.sendHotkeyFocusChanged2Winform(true, this.HotkeyType);
                    Logger.LogLine(LogLevel.INFO, "showMsgDialog confilt with another hotkey configured in other application");
                    this.tbHotkey.GotFocus += this.tbHotkey_GotFocus;
                }
                timerUnfocus.Stop();
                timerUnfocus.Start();
                showMsgDialog = new ShowMsgDialog();
                this.conflict = false;
                this.hkUnfocus();
                MISC.sendHotkeyFocusChanged2Winform(false, HotkeyFunTable.FN_Switch_ToShortcuMenu);
                timerUnfocus.Stop();
                timerUnfocus.Start();
            }
            catch (Exception)
            {
                // If anything fails, the shared dialog is closed.
                showMsgDialog.CloseDialog();
            }
        }

        /// <summary>
        /// Receives both replies and conflict notices from DDMHandler. Any failure, such as a
        /// missing key or a wrong cast, is only logged.
        /// </summary>
        private void BasicRecieveEvent(CommunityDataStruct args)
        {
            try
            {
                TargetJob Job = (TargetJob)args.Value["Job"];
                switch (Job)
                {
                    case TargetJob.JOB_MESSAGE_OBJECT:
                        MessageObject mob;
                        if (MessageObject.parseMessage(args, out mob))
                        {
                            switch (mob.job)
                            {
                                case TargetJob.REGISTRY_DDM_HOTKEY_RES:
                                    // Only replies for this box's function are handled; replies
                                    // for other functions are ignored.
                                    if (mob.param1 == (int)this.HotkeyType)
                                    {
                                        int retcode = mob.param2;
                                        // The result arrives as JSON text in mob.obj and is
                                        // deserialized to RegistryResult.
                                        var res = JsonConvert.DeserializeObject<RegistryResult>(mob.obj.ToString());
                                        res.hk.setKeyExclusiveSpecial(res.hk.key);
                                        this.updateHotkey(res);
                                        this.isEdit = true;
                                        // After a single-key reply, the box stops listening.
                                        if(this.hk.IsSingleKey())
                                        {
                                            DDMHandler.GetInstance().RecieveEvent -= this.BasicRecieveEvent;
                                        }
                                    }
                                    break;
                            }
                        }
                        break;
                    case TargetJob.CONFILCTHOTKEY:
                        Logger.LogLine(LogLevel.WARN, "showconflictMsg");
                        // The casts assume that "old" and "new" hold ints and that "hk" holds a
                        // HotkeyWinform. Anything else throws into the catch below.
                        int functionType = (int)args.Value["old"];
                        int newType = (int)args.Value["new"];
                        HotkeyWinform hk = (HotkeyWinform)args.Value["hk"];
                        this.showconflictMsg("HKconflictMsg2", functionType, newType, hk);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.WARN, string.Format("{0} BasicRecieveEvent exception, e = {1}", GetType().Name, ex.ToString()));
            }
        }

        /// <summary>
        /// Accepts a chord with any key, special key or win32ID. For example, key 0, Keys.None and
        /// win32ID 0 gives false, while a cleared hk with key -1 gives true.
        /// </summary>
        private bool IsValidHotkey(HotkeyWinform hkTest)
        {
            return (hkTest.key != 0 || hkTest.keyExclusiveSpecial != Keys.None || hkTest.win32ID != 0) ;
        }

        /// <summary>
        /// This handler and the three below it refuse every drag and drop, so nothing can be
        /// dropped into the box as text.
        /// </summary>
        private void tbPreviewDragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void tbDrop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void tbPreviewDragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void tbPreviewDrop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Checks every HotkeyFunTable value except this box's own and returns the first whose
        /// stored binding matches hk under CompareKey. When nothing matches, conflictFunc stays
        /// FN_Switch_ToShortcuMenu. hkDDM must already be loaded.
        /// </summary>
        private bool IsConflictWithOthers(HotkeyWinform hk, out HotkeyFunTable conflictFunc)
        {
            conflictFunc = HotkeyFunTable.FN_Switch_ToShortcuMenu;
            foreach (HotkeyFunTable hkTable in Enum.GetValues(typeof(HotkeyFunTable)))
            {
                if (hkTable != this.HotkeyType)
                {
                    HotkeyWinform hkBackground = this.hkDDM.GetKey(hkTable);
                    if (hk.CompareKey(hkBackground))
                    {
                        conflictFunc = hkTable;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Clears the focus flag and the event queueing in RegisterSOLTARIXHotkey when the control
        /// leaves the tree.
        /// </summary>
        private void tbHotkey_Unloaded(object sender, RoutedEventArgs e)
        {
            RegisterSOLTARIXHotkey.GetInstance().bIsHotkeyOnFocus = false;
            RegisterSOLTARIXHotkey.GetInstance().SetQueueEvents(false);
        }

        public enum Type
        {
            File,
            Folder
        }
    }
}
