/*
 * Personalization page for the colour theme and the hotkey display, plus a button that opens the
 * menu launcher configuration dialog. Loading registers a mouse handler on the full UI form and
 * subscribes to DDMHandler events, and unloading reverses both. A launcher hotkey update event
 * refreshes the hotkey text. Theme buttons carry a ColorTheme value in their Tag. A click switches
 * the ModernWpf theme, swaps a merged resource dictionary and saves the choice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using DDMExtension.DDMHandler;

using BRANOVIO._0_UX.UIComponent;
using BRANOVIO._0_UX.DorreTia.Utility;

using DorreTia;
using DorreTia.UISetting;
using DorreTia.Communication;
using DorreTia.Data;
using DorreTia.Utility;
using System.Linq;
using System.Collections.Generic;

using BRANOVIO._0_UX.UI.UIComponent;

namespace BRANOVIO._0_UX.ViewPage
{
    /// <summary>
    /// PersonalizePage.xaml 的互動邏輯
    /// </summary>
    public partial class PersonalizePage : UserControl
    {
        private Window rootFrame;
        private PersonalizeSetting setting { get; set; }
        private DDMHotKeySetting hkDDM { get; set; }

        private bool blockHandlers = false;
        private HotkeyWinform hk = new HotkeyWinform();
        private bool isEdit = false;

        public PersonalizePage()
        {
            InitializeComponent();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors Page_Loaded, so events stop reaching this page once it is unloaded.
            FormHandler.GetInstance().FullUIForm.UnRegistry_MouseLeftButtonDown();
            DDMHandler.GetInstance().RecieveEvent -= BasicRecieveEvent;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            FormHandler.GetInstance().FullUIForm.Registry_MouseLeftButtonDown();
            init();
            DDMHandler.GetInstance().RecieveEvent += BasicRecieveEvent;
        }

        private void BasicRecieveEvent(CommunityDataStruct args)
        {
            try
            {
                // The payload must be a dictionary with a "Job" key. Any other shape throws and is
                // logged below.
                TargetJob job = (TargetJob)((Dictionary<string, object>)args.Value)["Job"];
                switch (job)
                {
                    case TargetJob.UPDATE_MENULAUNCHER_HOTKEY:
                        // Other jobs are ignored.
                        initHotkeyText();
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Error, string.Format("{0} BasicRecieveEvent exception, e = {1}", this.GetType().Name, e.ToString()));
            }
        }
        public void init()
        {
            // Settings load first because initTheme reads setting.Theme.
            initSetting();
            initUIComponent();
        }

        private void initUIComponent()
        {
            initTheme();
            initHotkeyText();
        }

        private void initSetting()
        {
            setting = ClassPersonalizeSetting.GetInstance().GetPersonalizeSetting();
            hkDDM = ClassDDMHotKeySetting.GetInstance().DDMHotKeySettings;
        }

        private void initTheme()
        {
            // Highlights the button whose numeric Tag equals the stored theme.
            int currentTheme = Convert.ToInt32(setting.Theme);
            ((Button)ThemePanel.Children.Cast<Button>().FirstOrDefault(c => Convert.ToInt32(c?.Tag?.ToString()) == currentTheme)).Background = new SolidColorBrush(Color.FromArgb(100, 6, 114, 203));
        }

        private void initHotkeyText()
        {
            hkMainMenu.InitText(HotkeyFunTable.FuncNameShowMenu);
            hkMenuLauncher.InitText(HotkeyFunTable.MenuLauncher);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new System.Action(() =>
            {
                // The dialog is created on the dispatcher. ShowDialog blocks until it closes, and
                // Window_Closed then resets FormHandler's navigation state.
                var window = (CustomWindow)MISC.InitCustomWindowForShowDialog("MenuLauncherConfigPage");
                window.Closed += Window_Closed;
                window.ShowDialog();
            }));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            FormHandler.GetInstance().NavigationWindowShow = false;
            FormHandler.GetInstance().curPage = "Full";
        }

        private void OnTheme_Click(object sender, RoutedEventArgs e)
        {
            // Both highlights are cleared before the clicked button is highlighted.
            foreach (var brd in new Button[] { btndark, btnlight })
            {
                brd.Background = new SolidColorBrush(Colors.Transparent);
            }

            // The Tag is parsed as a ColorTheme. A value other than Dark or Light is still stored
            // and saved, but changes no theme.
            int themeTag = Convert.ToInt32((sender as Button)?.Tag?.ToString());
            ColorTheme theme = (ColorTheme)themeTag;
            bool sysnBrightness = true;
            //update theme
            {
                setting.Theme = theme;
                if (theme == ColorTheme.Dark)
                {
                    ModernWpf.ThemeManager.Current.ApplicationTheme = ModernWpf.ApplicationTheme.Dark;
                    // Relies on the theme dictionary being at index 1 of the application's merged
                    // dictionaries.
                    Application.Current.Resources.MergedDictionaries[1].Source = new Uri(@"pack://application:,,,/UI/Theme/Dark.xaml", UriKind.RelativeOrAbsolute);
                }
                else if (theme == ColorTheme.Light)
                {
                    Application.Current.Resources.MergedDictionaries[1].Source = new Uri(@"pack://application:,,,/UI/Theme/Light.xaml", UriKind.RelativeOrAbsolute);
                    ModernWpf.ThemeManager.Current.ApplicationTheme = ModernWpf.ApplicationTheme.Light;
                }
            }
            //save setting
            {
                ((Button)sender).Background = new SolidColorBrush(Color.FromArgb(100, 6, 114, 203));
                // Saved only after the theme has been applied.
                setting.SaveThemePreference();
            }
        }
    }
}
