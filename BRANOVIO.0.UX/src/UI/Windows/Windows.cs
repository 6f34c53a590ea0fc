using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using BRANOVIO._0_UX.ViewPage;
using DDMextension.Utility;
using DorreTia.Utility;
using ModernWpf.Controls;

namespace BRANOVIO._0_UX.UI.Windows
{
    /// <summary>The answer of a message dialog; Nothing until a button or Enter sets it.</summary>
    public enum MyResult
    {
        Nothing,
        OK,
        Yes,
        No,
    }

    /// <summary>The display manager's message dialog: two buttons, a title and a text.</summary>
    public class ShowMsgDialog : NetworkKVMShowMsgDialog
    {
    }

    /// <summary>
    /// A borderless window placed over the display manager's main window (MoveThisWindow with the
    /// owner's screen rectangle), sized from that rectangle and the monitor's DPI.
    /// </summary>
    public class PlacedWindow : Window
    {
        protected readonly IMonitorLocationUtils _monitorLocationUtils;
        private System.Drawing.Rectangle _rect;

        public PlacedWindow(IMonitorLocationUtils monitorLocationUtils)
        {
            _monitorLocationUtils = monitorLocationUtils;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.Manual;
        }

        /// <summary>Keeps the owner's rectangle (screen pixels) that the window covers.</summary>
        public void MoveThisWindow(System.Drawing.Rectangle rect)
        {
            _rect = rect;
        }

        /// <summary>Places the window on the kept rectangle, in WPF units of that monitor.</summary>
        public void Resize(bool fill = true)
        {
            var scale = 1.0;
            var source = Owner != null ? PresentationSource.FromVisual(Owner) : null;
            if (source?.CompositionTarget != null)
                scale = source.CompositionTarget.TransformToDevice.M11;
            Left = _rect.Left / scale;
            Top = _rect.Top / scale;
            if (fill && _rect.Width > 0 && _rect.Height > 0)
            {
                Width = _rect.Width / scale;
                Height = _rect.Height / scale;
            }
        }
    }

    /// <summary>
    /// The network KVM's yes/no question: ShowDialog answers true for yes.
    /// </summary>
    public class SKvmYesNoDialog : Window
    {
        private readonly TextBlock _description = new TextBlock { Margin = new Thickness(12), TextWrapping = TextWrapping.Wrap };

        public SKvmYesNoDialog()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            MaxWidth = 480;
            var yes = new Button { IsDefault = true, Margin = new Thickness(6), MinWidth = 80, Content = LanguageLibrary.FindResourceString("Yes") };
            var no = new Button { IsCancel = true, Margin = new Thickness(6), MinWidth = 80, Content = LanguageLibrary.FindResourceString("No") };
            yes.Click += (s, e) => DialogResult = true;
            no.Click += (s, e) => DialogResult = false;
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(yes);
            buttons.Children.Add(no);
            var panel = new StackPanel();
            panel.Children.Add(_description);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public string Description
        {
            get => _description.Text;
            set => _description.Text = value;
        }
    }

    /// <summary>
    /// Picks the network adapter that the network KVM scans for other PCs on; OK stores its id
    /// (NetworkKvmScanInterfaceId, read back through the KVM settings) and answers true.
    /// </summary>
    public class ChangeNetworkAdapterDialog : Window
    {
        private const string KEY_SCAN_INTERFACE_ID = "NetworkKvmScanInterfaceId";
        private readonly ListBox _adapters = new ListBox { Margin = new Thickness(12), MinWidth = 320, MinHeight = 120 };

        public ChangeNetworkAdapterDialog()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            var current = RegistryHandler.ReadRegistry("", KEY_SCAN_INTERFACE_ID, "") as string;
            foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Up
                    || nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
                    continue;
                var item = new ListBoxItem { Content = nic.Name + " (" + nic.Description + ")", Tag = nic.Id };
                _adapters.Items.Add(item);
                if (nic.Id == current)
                    _adapters.SelectedItem = item;
            }
            var ok = new Button { IsDefault = true, Margin = new Thickness(6), MinWidth = 80, Content = LanguageLibrary.FindResourceString("OK") };
            var cancel = new Button { IsCancel = true, Margin = new Thickness(6), MinWidth = 80, Content = LanguageLibrary.FindResourceString("Cancel") };
            ok.Click += (s, e) =>
            {
                if (_adapters.SelectedItem is ListBoxItem selected)
                {
                    RegistryHandler.WriteRegistry("", KEY_SCAN_INTERFACE_ID, (string)selected.Tag);
                    DialogResult = true;
                }
            };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            var panel = new StackPanel();
            panel.Children.Add(_adapters);
            panel.Children.Add(buttons);
            Content = panel;
        }
    }
}

namespace BRANOVIO._0_UX.UI.UIComponent
{
    /// <summary>
    /// A dialog with an optional title, a text, up to two buttons and an optional close button;
    /// actionIndex is the index of the button pressed (-1 when it was closed without one).
    /// </summary>
    public class CustomDialog : ContentDialog
    {
        private readonly TextBlock _title = new TextBlock { FontSize = 18, Margin = new Thickness(12, 12, 12, 0), Visibility = Visibility.Collapsed };
        private readonly TextBlock _text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(12) };
        private readonly Button[] _buttons = { new Button { Margin = new Thickness(6) }, new Button { Margin = new Thickness(6) } };
        private readonly Button _close = new Button { Content = "\u2715", HorizontalAlignment = HorizontalAlignment.Right, Visibility = Visibility.Collapsed };

        public int actionIndex { get; set; } = -1;

        public CustomDialog()
        {
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            for (int i = 0; i < _buttons.Length; i++)
            {
                int index = i;
                _buttons[i].Visibility = Visibility.Collapsed;
                _buttons[i].Click += (s, e) =>
                {
                    actionIndex = index;
                    Hide();
                };
                buttons.Children.Add(_buttons[i]);
            }
            _close.Click += (s, e) => Hide();
            var panel = new StackPanel();
            panel.Children.Add(_close);
            panel.Children.Add(_title);
            panel.Children.Add(_text);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public void SetTitle(string title)
        {
            _title.Text = title;
            _title.Visibility = string.IsNullOrEmpty(title) ? Visibility.Collapsed : Visibility.Visible;
        }

        public void SetContent(string content)
        {
            actionIndex = -1;
            _text.Text = content;
        }

        public void SetButton(int index, string text)
        {
            _buttons[index].Content = text;
            _buttons[index].Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
        }

        public void SetButtonCloseVisibility(Visibility visibility) => _close.Visibility = visibility;

        public void SetDefault(int index)
        {
            for (int i = 0; i < _buttons.Length; i++)
                _buttons[i].IsDefault = i == index;
        }

        /// <summary>Shows the dialog and completes when it is closed; actionIndex then holds the answer.</summary>
        public Task ShowWaitDialog() => ShowAsync();
    }

    /// <summary>A borderless pop-up (PIN entry, dialogs) placed over the display manager's window.</summary>
    public class PopupStyleWindow : BRANOVIO._0_UX.UI.Windows.PlacedWindow
    {
        public PopupStyleWindow(IMonitorLocationUtils monitorLocationUtils) : base(monitorLocationUtils)
        {
        }
    }
}

namespace BRANOVIO._0_UX.UIComponent
{
    /// <summary>
    /// The window that the settings, help, licence, launcher and network KVM pages open in: a
    /// page frame and a user-control area, one of them visible, and the narrator's name of the page.
    /// </summary>
    public class CustomWindow : BRANOVIO._0_UX.UI.Windows.PlacedWindow
    {
        public static readonly DependencyProperty NarratorContentProperty = DependencyProperty.Register(
            "NarratorContent", typeof(string), typeof(CustomWindow),
            new PropertyMetadata("", (d, e) => AutomationProperties.SetName(d, e.NewValue as string ?? "")));

        private readonly Frame _pageFrame = new Frame { NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden };
        private readonly ContentControl _userControl = new ContentControl { Visibility = Visibility.Collapsed };

        public CustomWindow(IMonitorLocationUtils monitorLocationUtils) : base(monitorLocationUtils)
        {
            var grid = new Grid();
            grid.Children.Add(_pageFrame);
            grid.Children.Add(_userControl);
            Content = grid;
        }

        public object PageContent
        {
            get => _pageFrame.Content;
            set => _pageFrame.Content = value;
        }

        public object UserControlContent
        {
            get => _userControl.Content;
            set => _userControl.Content = value;
        }

        public Visibility PageContentVisibility
        {
            get => _pageFrame.Visibility;
            set => _pageFrame.Visibility = value;
        }

        public Visibility UserControlContentVisibility
        {
            get => _userControl.Visibility;
            set => _userControl.Visibility = value;
        }
    }


    /// <summary>The reposition-screen page's window: a CustomWindow under its own name, which the window lists look for.</summary>
    public class CustomWindowRepositionScreen : CustomWindow
    {
        public CustomWindowRepositionScreen(IMonitorLocationUtils monitorLocationUtils) : base(monitorLocationUtils)
        {
        }
    }
}
