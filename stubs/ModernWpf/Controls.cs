// Stand-in for the ModernWpfUI package (not served here): the controls that the display manager's
// UI (071) places in its XAML or derives from, built on the plain WPF controls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ModernWpf.Controls
{
    public enum ContentDialogResult
    {
        None = 0,
        Primary = 1,
        Secondary = 2,
    }

    /// <summary>
    /// A dialog whose content is this control: ShowAsync opens it in a window over the
    /// application's main window and completes when Hide is called or the window is closed.
    /// </summary>
    public class ContentDialog : ContentControl
    {
        private Window _host;
        private TaskCompletionSource<ContentDialogResult> _result;

        public object Title { get; set; }

        /// <summary>The window the dialog opens over; the application's main window when unset.</summary>
        public Window Owner { get; set; }

        public Task<ContentDialogResult> ShowAsync()
        {
            if (_host != null)
                return _result.Task;
            _result = new TaskCompletionSource<ContentDialogResult>();
            _host = new Window
            {
                Content = this,
                Title = Title as string ?? "",
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
            };
            var owner = Owner ?? Application.Current?.MainWindow;
            if (owner != null && owner.IsVisible)
                _host.Owner = owner;
            _host.Closed += (s, e) => Finish(ContentDialogResult.None);
            _host.Show();
            return _result.Task;
        }

        public void Hide()
        {
            var host = _host;
            Finish(ContentDialogResult.None);
            host?.Close();
        }

        private void Finish(ContentDialogResult result)
        {
            if (_host == null)
                return;
            _host.Content = null;
            _host = null;
            _result.TrySetResult(result);
        }
    }

    /// <summary>An on/off switch: a check box that raises Toggled when IsOn changes.</summary>
    public class ToggleSwitch : CheckBox
    {
        public event RoutedEventHandler Toggled;

        public bool IsOn
        {
            get => IsChecked == true;
            set => IsChecked = value;
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            Toggled?.Invoke(this, new RoutedEventArgs());
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            Toggled?.Invoke(this, new RoutedEventArgs());
        }
    }

    /// <summary>A busy indicator: an indeterminate progress bar shown while IsActive.</summary>
    public class ProgressRing : ProgressBar
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(ProgressRing),
            new PropertyMetadata(false, (d, e) => ((ProgressRing)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public ProgressRing()
        {
            IsIndeterminate = true;
            Visibility = Visibility.Collapsed;
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }
    }

    /// <summary>A pop-up holding one element, opened under its button.</summary>
    [System.Windows.Markup.ContentProperty(nameof(Content))]
    public class Flyout
    {
        private readonly Popup _popup = new Popup { StaysOpen = false };

        public UIElement Content
        {
            get => _popup.Child;
            set => _popup.Child = value;
        }

        public void ShowAt(FrameworkElement placementTarget)
        {
            _popup.PlacementTarget = placementTarget;
            _popup.Placement = PlacementMode.Bottom;
            _popup.IsOpen = true;
        }

        public void Hide() => _popup.IsOpen = false;
    }

    /// <summary>A button shown as a link.</summary>
    public class HyperlinkButton : Button
    {
        public System.Uri NavigateUri { get; set; }
    }

    /// <summary>A button that opens its Flyout when clicked.</summary>
    public class DropDownButton : Button
    {
        public Flyout Flyout { get; set; }

        protected override void OnClick()
        {
            base.OnClick();
            Flyout?.ShowAt(this);
        }
    }
}

namespace ModernWpf.Controls.Primitives
{
    /// <summary>The suggestion list of an auto-suggest box.</summary>
    public class AutoSuggestBoxListView : ListView
    {
    }
}
