/*
 * Drives a DPI preset editor on top of a MouseViewModel. The constructor seeds the view model with
 * a slider value of 3000 and two presets, 1600 and 2000, in ascending order. Clicking an empty
 * slot's top area adds the slider's current value as a preset; if that exact value already exists,
 * an error message is shown instead. The trash icon on a filled slot removes the matching preset,
 * and every add or removal is followed by UpdateAscendingDescending to reorder the list. Hover
 * handlers recolor a filled slot and reveal its trash icon, and Close detaches the control and
 * clears the view model's showing flag.
 */
using Torritix.Client.Framework.UX.WPF.Controls;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Plugin.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using static SOLTARIX.UI.Plugin.ViewModels.MouseViewModel;

namespace SOLTARIX.UI.Plugin.MousePlugin
{
    /// <summary>
    /// Interaction logic for DPISwitch.xaml
    /// </summary>
    /// 
    public partial class DPISwitch : UserControl
    {
        private MouseViewModel _vm;
        /// <summary>
        /// Starting slider value, pushed into the view model's CurrentValue by the constructor.
        /// </summary>
        double _defaultSliderValue = 3000;
        private readonly int id;
        /// <summary>
        /// Five-second timer whose Tick handler only stops it; the handler is attached on Loaded
        /// and detached on Unloaded.
        /// </summary>
        private readonly DispatcherTimer timer;

        public DPISwitch(MouseViewModel vm)
        {
            InitializeComponent();
            this._vm = vm;
            txtTitleBar.Text = Strings.MouseDPISwitch;
            if (this._vm != null)
            {
                // Clearing the list discards whatever presets the view model held before, so each
                // new control starts from the same two defaults.
                this._vm.CurrentValue = _defaultSliderValue;
                this._vm.PresetList.Clear();
                //Add default two preset value
                this._vm.PresetList.Add(new PresetData(1600));
                this._vm.PresetList.Add(new PresetData(2000));
                // The ascending radio button is checked before reordering so the UI matches the
                // order applied next.
                this.AscendingRadioButton.IsChecked = true;
                this._vm.UpdateAscendingDescending();

                // The drag-completed event carries a bool: true reorders the presets and hides the
                // error message, while false leaves the order untouched and shows the error.
                this.DPIPresetSlider.DragCompleted += (s, e)  =>
                {
                    if (e)
                    {
                        this._vm.UpdateAscendingDescending();
                    }
                    ShowExistingValueErrorMsg(!e);
                };
            }
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(5);
        }
        
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {            
            timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// Stopping the timer before removing the handler leaves no running timer behind once the
        /// control leaves the tree.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= Timer_Tick;
            }
        }

        private void BacklClick(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void SaveClick(object sender, RoutedEventArgs e)
        {
            // Unlike Cancel, Save raises SaveDPISwitchFlag, and it does so before Close, so the
            // flag is already true when IsShowingDPISwitch turns false.
            this._vm.SaveDPISwitchFlag = true;
            Close();
        }

        private void backArrow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                // With no view model, the ?? false skips the command; the key is marked handled
                // either way, so Enter goes no further than this handler.
                if (_vm?.GoBackClickedCommand.CanExecute(null)??false)
                {
                    _vm.GoBackClickedCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// The control is removed only when its parent is a Grid; with any other parent it stays in
        /// the tree, but IsShowingDPISwitch is still cleared.
        /// </summary>
        private void Close()
        {
            (this.Parent as Grid)?.Children.Remove(this);
            this._vm.IsShowingDPISwitch = false;
        }
        private void PresetSequenceRadioButton_Click(object sender, RoutedEventArgs e)
        {
            SoltarixCommonHelper.WriteUILog("PresetSequenceRadioButton_Click ...... in");
            if (this._vm != null && sender is UXRadioButton uXRadioButton)
            {
                string? tagvalue = uXRadioButton.Tag?.ToString();
                // The check is case-sensitive, and any other tag, including a missing one, selects
                // descending order.
                if (tagvalue != null && tagvalue.Equals("Ascending"))
                {
                    this._vm.IsAscending = true;
                }
                else
                {
                    this._vm.IsAscending = false;
                }
            }
        }

        private void TopArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SoltarixCommonHelper.WriteUILog("TopArea_MouseDown ...... in");
            if (!(sender is Border topArea) || this._vm == null) return;
            var slot = topArea.DataContext as DPIButtonSlot;
            // Only empty slots act as add buttons; clicking a filled slot's top area does nothing
            // here.
            if (slot != null && slot.IsEmpty)
            {
                var newValue = this.DPIPresetSlider.Value;
                // The comparison is exact double equality: with presets 1600 and 2000, a slider
                // value of 2000 is rejected while 2000.5 would be added.
                if (!this._vm.PresetList.Any(p => p.PresetValue == newValue))
                {
                    //add user defined new value to this page
                    this._vm.CurrentValue = newValue;
                    this._vm.PresetList.Add(new PresetData(this._vm.CurrentValue));
                    this._vm.UpdateAscendingDescending();
                    SoltarixCommonHelper.WriteUILog($"Add a new value {newValue} Succeeded.");
                }
                else
                {
                    //show the existing value error message.
                    ShowExistingValueErrorMsg(true);
                    
                    // The slot whose index equals the preset count is disabled, for example index
                    // 2 when two presets exist, but only if that slot exists and is empty. The
                    // default view is then refreshed so the bound items show the change.
                    int presetCount = this._vm.PresetList.Count;
                    if (this._vm.DPIButtonSlots.Count > presetCount)
                    {
                        if (this._vm.DPIButtonSlots[presetCount].IsEmpty)
                        {
                        this._vm.DPIButtonSlots[presetCount].IsEnabled = false;
                        CollectionViewSource.GetDefaultView(this._vm.DPIButtonSlots).Refresh();
                        }
                    }
                    
                   SoltarixCommonHelper.WriteUILog($"Add a new value {newValue} Failed. It is already exists.");
                }
            }
        }

        private void BottomArea_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                SoltarixCommonHelper.WriteUILog("[ActionParameterModalDialog] BottomArea_MouseEnter ...... in");
                if (!(sender is Border bottomArea) || this._vm == null) return;
                var slot = bottomArea.DataContext as DPIButtonSlot;

                // Empty slots get no hover styling; only filled slots are recolored and offered
                // for deletion.
                if (slot != null && !slot.IsEmpty)
                {
                    // FindResource throws when the key is missing; the surrounding catch logs that
                    // rather than letting it escape the event handler.
                    var newBackground = Application.Current.FindResource("IconRedBtn_FgColor_Default") as SolidColorBrush;
                    if (newBackground != null && newBackground != null)
                    {
                        bottomArea.Background = newBackground;

                        if (bottomArea.FindName("TopArea") is Border topArea && topArea != null)
                        {
                            topArea.BorderBrush = newBackground;
                        }
                    }

                    // The marker fill is looked up separately, so a missing marker brush still
                    // leaves the background and border change applied above.
                    var markerRectangleFillr = Application.Current.FindResource("MarkerSlider_Marker_BkColor_Default") as SolidColorBrush;
                    if (markerRectangleFillr != null && markerRectangleFillr != null)
                    {
                        if (bottomArea.FindName("MarkerRectangle") is Rectangle markerRectangle && markerRectangle != null)
                        {
                            markerRectangle.Fill = markerRectangleFillr;
                        }
                    }

                    if (bottomArea.FindName("TrashIcon") is Canvas trashIcon && trashIcon != null)
                    {
                        trashIcon.Visibility = Visibility.Visible;
                    }
                }

            }
            catch (Exception ex)
            {
                SoltarixCommonHelper.WriteUILog($"[ActionParameterModalDialog] {nameof(BottomArea_MouseEnter)} exception: ({ex.ToString()})");
            }
        }
        private void BottomArea_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                SoltarixCommonHelper.WriteUILog("[ActionParameterModalDialog] BottomArea_MouseLeave ...... in");
                if (!(sender is Border bottomArea) || this._vm == null) return;

                var slot = bottomArea.DataContext as DPIButtonSlot;

                if (slot != null && slot?.IsEmpty == false)
                {
                    // ClearValue drops the local values set on enter, so background, border and
                    // fill fall back to their style or template values rather than to a fixed
                    // color.
                    bottomArea.ClearValue(Border.BackgroundProperty);
                    if (bottomArea.FindName("TopArea") is Border topArea && topArea != null)
                    {
                        topArea.ClearValue(Border.BorderBrushProperty);
                    }

                    if (bottomArea.FindName("MarkerRectangle") is Rectangle markerRectangle && markerRectangle != null)
                    {
                        markerRectangle.ClearValue(Rectangle.FillProperty);
                    }

                    if (bottomArea.FindName("TrashIcon") is Canvas trashIcon && trashIcon != null)
                    {
                        // Hidden rather than Collapsed keeps the icon's layout space, so the slot
                        // does not resize as the pointer enters and leaves.
                        trashIcon.Visibility = Visibility.Hidden;
                    }
                }

            }
            catch (Exception ex)
            {
                SoltarixCommonHelper.WriteUILog($"[ActionParameterModalDialog] {nameof(BottomArea_MouseLeave)} exception: ({ex.ToString()})");
            }
        }

        private void TrashIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                SoltarixCommonHelper.WriteUILog("[ActionParameterModalDialog] TrashIcon_MouseDown ...... in");
                if (!(sender is Canvas trashIcon) || this._vm == null) return;
                
                var itemDate = trashIcon.DataContext;
                var slot = itemDate as DPIButtonSlot;

                if (slot != null && slot.IsEmpty == false)
                {
                    // Presets are matched by value, not by slot, and only the first preset equal
                    // to the slot's value is removed; if none matches, the list and the error
                    // message stay as they were.
                    var removeItem = _vm.PresetList.FirstOrDefault(x => x.PresetValue == slot?.Value);
                    if (removeItem != null)
                    {
                        this._vm.PresetList.Remove(removeItem);
                        this._vm.UpdateAscendingDescending();
                        // Any duplicate-value message left over from an earlier failed add is
                        // hidden once a preset is removed.
                        ShowExistingValueErrorMsg(false);
                    }
                }
            }
            catch (Exception ex)
            {
                SoltarixCommonHelper.WriteUILog($"[ActionParameterModalDialog] {nameof(TrashIcon_MouseDown)} exception: ({ex.ToString()})");
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the message's layout space, so the surrounding layout
        /// does not shift when it toggles.
        /// </summary>
        private void ShowExistingValueErrorMsg(bool isShown)
        {
           if (isShown)
           {
                ExistingValueErrorMsg.Visibility = Visibility.Visible;
                SoltarixCommonHelper.WriteUILog($"Show existing value error message");
           }
           else
            {
                ExistingValueErrorMsg.Visibility = Visibility.Hidden;
                SoltarixCommonHelper.WriteUILog($"Hide existing value error message");
            }
        }
    }
}
