using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Utility;

namespace BRANOVIO._0_UX.UI.UIComponent.KVM
{
    /// <summary>
    /// One row of PIP/PBP modes on the USB KVM's screen configuration page: a horizontal list of
    /// the modes of one category (PxPmc), each drawn as its picture and name. Unless the page hands
    /// the row its items (bIsAutoLoadItemsSource false and ItemsSource), the row asks the page for
    /// the monitor's modes (TargetJob.GetPXPItemSource, param1 3) when it is loaded and keeps those
    /// of its category. The user's selections are reported through onLVSelectionChanged with the
    /// row as sender; selections made in code are not.
    /// </summary>
    public class KVMPagePxPListView : ListView
    {
        public delegate object onDelegateHandler(MessageObject mo);
        public event onDelegateHandler onDelegate;

        public delegate void onSelectionChangedHandler(object sender, SelectionChangedEventArgs e);
        public event onSelectionChangedHandler onLVSelectionChanged;

        public PxPModeCategory PxPmc { get; set; }

        public bool bIsAutoLoadItemsSource { get; set; } = true;

        private object _selectedItem;
        private bool _settingInCode;

        public KVMPagePxPListView()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            SelectionMode = SelectionMode.Single;
            ItemsPanel = new ItemsPanelTemplate(panel);
            ItemTemplate = ModeTemplate();
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Auto);
            SelectionChanged += ListView_SelectionChanged;
            Loaded += KVMPagePxPListView_Loaded;
        }

        /// <summary>A mode's picture above its name.</summary>
        private static DataTemplate ModeTemplate()
        {
            var stack = new FrameworkElementFactory(typeof(StackPanel));
            stack.SetValue(MarginProperty, new Thickness(4));
            var image = new FrameworkElementFactory(typeof(Image));
            image.SetBinding(Image.SourceProperty, new System.Windows.Data.Binding("PIPPBPImageLocation"));
            image.SetValue(WidthProperty, 64.0);
            image.SetValue(HeightProperty, 40.0);
            stack.AppendChild(image);
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("name"));
            text.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            stack.AppendChild(text);
            return new DataTemplate { VisualTree = stack };
        }

        public new IEnumerable ItemsSource
        {
            get => base.ItemsSource;
            set => SetInCode(() =>
            {
                base.ItemsSource = value;
                base.SelectedItem = _selectedItem;
            });
        }

        /// <summary>
        /// The selected mode. Set before the items are there, it is selected once they are.
        /// </summary>
        public new object SelectedItem
        {
            get => base.SelectedItem;
            set
            {
                _selectedItem = value;
                SetInCode(() => base.SelectedItem = value);
            }
        }

        private void SetInCode(Action action)
        {
            _settingInCode = true;
            try
            {
                action();
            }
            finally
            {
                _settingInCode = false;
            }
        }

        private void KVMPagePxPListView_Loaded(object sender, RoutedEventArgs e)
        {
            if (!bIsAutoLoadItemsSource || ItemsSource != null)
                return;
            var mo = new MessageObject { job = TargetJob.GetPXPItemSource, param1 = 3, obj = this };
            if (onDelegate?.Invoke(mo) is List<PIPPBPStructure> modes)
                ItemsSource = modes.Where(IsOfCategory).ToList();
        }

        /// <summary>The same split into full screen, PIP and PBP modes as the page's own.</summary>
        private bool IsOfCategory(PIPPBPStructure item)
        {
            switch (PxPmc)
            {
                case PxPModeCategory.FULL:
                    return item.windowCount == 1;
                case PxPModeCategory.PIP:
                    return item.mode == (int)PIPPBPMode.UpperLeft || item.mode == (int)PIPPBPMode.PixelByPixel_2;
                case PxPModeCategory.PBP:
                    return item.windowCount >= 2 && item.mode > (int)PIPPBPMode.PixelByPixel_2;
                default:
                    return false;
            }
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_settingInCode)
                return;
            _selectedItem = base.SelectedItem;
            onLVSelectionChanged?.Invoke(this, e);
        }
    }
}
