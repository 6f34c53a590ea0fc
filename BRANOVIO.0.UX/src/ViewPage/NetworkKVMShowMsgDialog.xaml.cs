/*
 * Shows a localized message dialog with Yes and No style buttons and returns the user's choice as
 * a MyResult. ShowNetworkDataAccess shows the dialog at once. ShowDialog first waits up to about
 * ten seconds for any other content dialog to close and returns Nothing if it never does. Both
 * methods set the shared DDMHandler content-dialog flag around ShowAsync, and CloseDialog also
 * clears that flag. Button clicks and Enter set Result and queue a close, so the waiting show
 * method returns that Result. The content grid's width is rescaled when its size changes and when
 * DDMHandler sends a resize event.
 */
using DorreTia;
using DorreTia.Communication;
using DorreTia.UISetting;
using DDMextension.SeamlessKVM;
using BRANOVIO._0_UX.DorreTia.Utility;
using DorreTia.Utility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace BRANOVIO._0_UX.ViewPage
{
    public partial class NetworkKVMShowMsgDialog : ModernWpf.Controls.ContentDialog
    {
        /// <summary>
        /// Used by the ButtonValue overload of SetButton: the member name is the resource key for
        /// the label, and None hides the button.
        /// </summary>
        public enum ButtonValue
        {
            OK = 0,
            Yes = 1,
            No = 2,
            None = 3
        }
        /// <summary>
        /// Reset to Nothing before each show and set by the button and key handlers; it stays
        /// Nothing when the dialog closes any other way.
        /// </summary>
        public MyResult Result { get; set; } = MyResult.Nothing;
        /// <summary>
        /// Seconds left in ShowDialog's wait for another dialog; reset to 10 on each call.
        /// </summary>
        int Timeout = 10;
        /// <summary>
        /// Only passed to MISC.ClosePreviousPopup before each show.
        /// </summary>
        Window parentWnd = null;
        PersonalizeSetting personalizeSetting = new PersonalizeSetting();

        public NetworkKVMShowMsgDialog()
        {
            InitializeComponent();

            Opacity = 1;

            this.ContentGrid.SizeChanged += ContentGrid_SizeChanged;

            // This subscription lets the content grid be rescaled when a resize job arrives.
            DDMExtension.DDMHandler.DDMHandler.GetInstance().RecieveEvent += BasicRecieveEvent;
        }
        


        private void ContentGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A gap under one pixel between Width and the rendered ActualWidth means the scale is
            // already applied, so the handler returns and the width does not keep growing.
            // Example: ActualWidth 400 with ResizedScale 1.25 sets Width to 500; on the next pass
            // ActualWidth is 500, diff is 0, and it returns.
            double diff = Math.Abs(ContentGrid.Width - ContentGrid.ActualWidth);
            const double threshold = 1;

            // If Width is NaN because it was never set, both comparisons are false and the scale
            // is applied.
            if (diff >= 0 && diff < threshold)
                return;

            this.ContentGrid.Width = this.ContentGrid.ActualWidth * UI.UISetting.ResizedScale;
        }



        private void initThemePage()
        {
            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Reads the current theme setting on the UI thread and stores it in
                // personalizeSetting.
                personalizeSetting = ClassPersonalizeSetting.GetInstance().GetPersonalizeSetting();
                if (personalizeSetting.Theme == ColorTheme.LightMode)
                {
                }
                else if (personalizeSetting.Theme == ColorTheme.DarkMode)
                {
                }
            }));
        }

        public void SetParentWnd(Window wnd)
        {
            this.parentWnd = wnd;
        }

        public async Task<MyResult> ShowNetworkDataAccess(string title, string content, ButtonValue btn1Text = ButtonValue.No, ButtonValue btn2Text = ButtonValue.Yes)
        {
            try
            {
                Logger.LogLine(LogLevel.Debug, "ShowMsgDialog ShowDialog");
               
                // Any earlier popup on the parent window is closed before this one opens.
                MISC.ClosePreviousPopup(parentWnd);

                // In the enum overload btn1Text labels btnNo and btn2Text labels btnYes, so the
                // defaults show No and Yes. Its work is queued on the dispatcher, so when called
                // on the UI thread it runs after the direct btnNo visibility changes below and
                // overrides them.
                SetButton(btn1Text, btn2Text); 

                Result = MyResult.Nothing;

                if (title != "HKTitle")
                {
                    btnNo.Visibility = Visibility.Collapsed;
                }
                else
                {
                    btnNo.Visibility = Visibility.Visible;
                }

                // The string overload maps the other way: btnYes shows OK and btnNo is hidden, and
                // this queued call runs after the earlier one.
                if (title == "SettingCheckUpdates" || title == "ProfileTitle") SetButton("OK", "");

                // An empty title key skips the lookup, and the title is then collapsed below.
                DialogTitle.Text = (title == "" ? "" : LanguageLibrary.FindResourceString(title));

                string _msg = LanguageLibrary.FindResourceString(content);

                DialogContent.Text = _msg;

                if (String.IsNullOrWhiteSpace(DialogTitle.Text))
                {
                    DialogTitle.Visibility = Visibility.Collapsed;
                }
                else
                {
                    DialogTitle.Visibility = Visibility.Visible;
                }

                // The shared flag marks a content dialog as open while ShowAsync is awaited;
                // ShowDialog polls this flag.
                DDMExtension.DDMHandler.DDMHandler.setContentDialogShow(true);

                await this.ShowAsync();

                DDMExtension.DDMHandler.DDMHandler.setContentDialogShow(false);
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller gets whatever value Result held.
                Logger.LogLine(LogLevel.Error, ex.ToString());
            }

            return Result;
        }

        public async Task<MyResult> ShowDialog(string title, string content, bool isLang = true, string btn1Text = "", string btn2Text = "")
        {
            try
            {
                // Tells the hotkey side that focus has moved, passing the current hotkey type; the
                // matching false call runs at the end of the normal path.
                MISC.sendHotkeyFocusChanged2Winform(true, RegisterSOLTARIXHotkey.GetInstance().HkType);
                Logger.LogLine(LogLevel.Debug, "ShowMsgDialog ShowDialog");

                MISC.ClosePreviousPopup(parentWnd);

                lock (this)
                {
                    string localizedBtnNoText = btn1Text.Length > 0 ? LanguageLibrary.FindResourceString(btn1Text) : LanguageLibrary.FindResourceString("No");
                    string localizedBtnYesText = btn2Text.Length > 0 ? LanguageLibrary.FindResourceString(btn2Text) : LanguageLibrary.FindResourceString("Yes");

                    // Timeout starts again at 10 under the same lock that guards the decrement.
                    Timeout = 10;
                }

                // Polls once a second while another dialog holds the shared flag, for at most 10
                // waits, about ten seconds.
                while (DDMExtension.DDMHandler.DDMHandler.getContentDialogShow() && Timeout > 0)
                {
                    await Task.Delay(1000);

                    lock (this)
                    {
                        Timeout--;
                    }
                }

                // Timeout at 0 means the wait gave up. This also applies when the flag clears
                // during the tenth wait, because the loop still ends at 0. CloseDialog hides this
                // dialog and clears the shared flag, and Nothing is returned without showing
                // anything.
                if (Timeout <= 0)
                {
                    CloseDialog();
                    Result = MyResult.Nothing;
                }
                else
                {
                    Result = MyResult.Nothing;

                    if (title != "HKTitle")
                    {
                        btnNo.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        btnNo.Visibility = Visibility.Visible;
                    }

                    if (title == "SettingCheckUpdates" || title == "ProfileTitle") SetButton("OK", "");

                    // With isLang false, title and content are shown as given instead of
                    // being looked up as resource keys.
                    if (isLang)
                    {
                        DialogTitle.Text = (title == "" ? "" : LanguageLibrary.FindResourceString(title));
                        // Unlike ShowNetworkDataAccess, an empty content key is shown as empty
                        // text with no lookup.
                        DialogContent.Text = (content == "" ? "" : LanguageLibrary.FindResourceString(content));
                    }
                    else
                    {
                        DialogTitle.Text = title;
                        DialogContent.Text = content;
                    }

                    if (String.IsNullOrWhiteSpace(DialogTitle.Text))
                    {
                        DialogTitle.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        DialogTitle.Visibility = Visibility.Visible;
                    }

                    DDMExtension.DDMHandler.DDMHandler.setContentDialogShow(true);
                    // Owner is the window that FormHandler is currently showing, or null if
                    // FormHandler has no instance.
                    Owner = FormHandler.GetInstance()?.GetCurrentShowWindow();
                    await this.ShowAsync();

                    DDMExtension.DDMHandler.DDMHandler.setContentDialogShow(false);
                    // No button was chosen, so CloseDialog runs to hide the dialog, clear the flag
                    // and release hotkey focus.
                    if (Result == MyResult.Nothing) CloseDialog();

                }

                MISC.sendHotkeyFocusChanged2Winform(false, HotkeyFunTable.Undefine);
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, ex.ToString());
            }

            return Result;
        }

        public void CloseDialog()
        {
            // Every step is queued on the dispatcher, so any thread can call this, and the hide
            // runs only after the caller's current UI-thread code finishes.
            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                this.Hide();
                DDMExtension.DDMHandler.DDMHandler.setContentDialogShow(false);
                FormHandler.GetInstance().FullUIForm.forceHKUnfocus();
            }));
        }


        private void BasicRecieveEvent(global::DorreTia.Communication.CommunityDataStruct args)
        {
            try
            {
                // args.Value must be a string-keyed dictionary with a Job entry; anything else
                // throws and is logged below.
                TargetJob job = (TargetJob)((Dictionary<string, Object>)args.Value)["Job"];
                if (job == TargetJob.JAVA_UI_SET_UI_V2_PLATINUM_RESIZED)
                {
                    if (ContentGrid.IsVisible)
                    {
                        if (((Dictionary<string, Object>)args.Value).TryGetValue("scaleValue", out var scaleValue))
                        {
                            // Unboxing works only if the stored value is a boxed float; a double
                            // or any other type throws InvalidCastException, which is caught and
                            // logged.
                            float fValue = (float)scaleValue;
                            // Unlike ContentGrid_SizeChanged, this uses the scale from the event
                            // and applies only while the grid is visible.
                            ContentGrid.Width = ContentGrid.ActualWidth * fValue;
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, $"{this.GetType().Name} BasicRecieveEvent exception, e = {ex.ToString()}");
            }
        }

        /// <summary>
        /// Labels btnYes from btn1 and btnNo from btn2 as resource keys; an empty string hides that
        /// button.
        /// </summary>
        public void SetButton(string btn1, string btn2)
        {
            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (btn1.Length > 0)
                {
                    btnYes.Content = LanguageLibrary.FindResourceString(btn1);
                    btnYes.Visibility = Visibility.Visible;
                }
                else
                {
                    btnYes.Visibility = Visibility.Collapsed;
                }

                if (btn2.Length > 0)
                {
                    btnNo.Content = LanguageLibrary.FindResourceString(btn2);
                    btnNo.Visibility = Visibility.Visible;
                }
                else
                {
                    btnNo.Visibility = Visibility.Collapsed;
                }
            }));

        }
        /// <summary>
        /// The mapping is the reverse of the string overload: btn1 sets btnNo and btn2 sets btnYes,
        /// with the enum name used as the resource key.
        /// </summary>
        public void SetButton(ButtonValue btn1, ButtonValue btn2)
        {
            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (btn1 != ButtonValue.None)
                {
                    btnNo.Content = LanguageLibrary.FindResourceString(btn1.ToString());
                    btnNo.Visibility = Visibility.Visible;
                }
                else
                {
                    btnNo.Visibility = Visibility.Collapsed;
                }
                if (btn2 != ButtonValue.None)
                {
                    btnYes.Content = LanguageLibrary.FindResourceString(btn2.ToString());
                    btnYes.Visibility = Visibility.Visible;
                }
                else
                {
                    btnYes.Visibility = Visibility.Collapsed;
                }
            }));

        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            // CloseDialog only queues the hide, so Result is set before the dialog closes and the
            // waiting show method returns No.
            Result = MyResult.No;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            CloseDialog();
            // Same ordering as btnNo_Click: Result is Yes by the time the queued hide ends
            // ShowAsync.
            Result = MyResult.Yes;
        }

        private void ContentDialog_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape is marked handled so the key goes no further and Result keeps its value.
                e.Handled = true;
            }

            else if (e.Key == Key.Enter)
            {
                IInputElement focusControl = System.Windows.Input.Keyboard.FocusedElement;
                if (focusControl is System.Windows.Controls.Button)
                {
                    System.Windows.Controls.Button btn = focusControl as System.Windows.Controls.Button;
                    // Compares the focused button with btnYes/btnNo; any other button
                    // leaves Result as it was.
                    if (btn == btnYes)
                    { Result = MyResult.Yes; }
                    else if (btn == btnNo)
                    { Result = MyResult.No; }
                }
                else
                    Result = MyResult.Yes;

                // Enter with focus on anything other than a button counts as Yes. The close is
                // queued, and CloseDialog queues its own work, so the hide runs after Result is
                // set here.
                App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    CloseDialog();
                }));

                // Marking Enter handled in the preview stage stops the focused button from also
                // receiving the key.
                e.Handled = true;
            }
        }
    }
}
