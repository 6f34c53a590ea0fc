/*
 * Code-behind for the right-hand panel where the user picks an earbud and chooses the action bound
 * to each of its gestures. Initialize switches between an overview (Section1, shown when no key is
 * selected) and a per-earbud editor (Section2), based on the shared view model's SelectedKey.
 * Click handlers change SelectedKey and then call Initialize again. Choosing or removing an action
 * is sent to the view model, and the handler then waits on GetEarBudsSettingRefresh for that
 * earbud. The rest animates the section panels, shows a timed search alert, runs the restore
 * dialogs and moves the layout between a scroll viewer and a plain border as the window width
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using SOLTARIX.UI.Common;
using static SOLTARIX.UI.Common.Actions;
using SOLTARIX.UI.Common.UserControls;
using SOLTARIX.UI.Common.ViewModels;
using SOLTARIX.UI.Plugin.Common;
using SOLTARIX.UI.Plugin.ViewModels;
using SOLTARIX.UI.Resources.Helper;
using Torritix.Client.Framework.UX.WPF.Controls;

namespace SOLTARIX.UI.Module.AirAudioEarBudsControl
{
    public partial class AirAudioEarBudsControlRightView : UserControl
    {
        /// <summary>
        /// A value of -1 means no action is selected; Initialize resets it when it returns to the
        /// overview.
        /// </summary>
        private int SelectedActionID = -1;
        private List<int> FilterdActions = new List<int>();
        private string searchText = "";
        private readonly AirAudioViewModel _vm;
        /// <summary>
        /// Hides the search alert five seconds after ShowAlert; Unloaded stops and unhooks it.
        /// </summary>
        private readonly DispatcherTimer timer;
        /// <summary>
        /// Holds whichever panel OpenSectionPanel or CloseSectionPanel touched last; each call
        /// overwrites it.
        /// </summary>
        private DockPanel AnimatedPanel;
        private PopupBase popupBase;
        private Dictionary<string, Dictionary<string, List<int>>> Actionkeys = new Dictionary<string, Dictionary<string, List<int>>>();
        private Dictionary<string, Dictionary<string, List<GestureControlAssignedAction>>> SelectActions = new Dictionary<string, Dictionary<string, List<GestureControlAssignedAction>>>();
        /// <summary>
        /// The open section's name without the "Panel" suffix, e.g. "Foo" for a panel named
        /// "FooPanel". It is empty when no section is open, and OpenSectionPanel uses it to close
        /// the previous section.
        /// </summary>
        private string ActiveActionSection = "";


        public AirAudioEarBudsControlRightView(AirAudioViewModel vm)
        {
            InitializeComponent();
            _vm = vm;
            // Fills the placeholder in the localized input-validation tooltip with "30".
            txtSearchTooltip.Text = string.Format(LangHelper.Instance["InputValidationTooltip.1"], "30");
            // Initialize the timer
            timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(5) // Set the interval to 5 seconds
            };
            timer.Tick += Timer_Tick;

            // Stopping the timer on Unloaded keeps a pending Tick from touching the alert after
            // the view leaves the tree.
            this.Unloaded += KeyCustomizationRightView_Unloaded;
        }

        private void KeyCustomizationRightView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= Timer_Tick;
            }
        }

        /// <summary>
        /// Stopping the timer after hiding the alert makes each showing a single five-second one.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            SearchAlert.Visibility = Visibility.Collapsed;
            timer.Stop();
        }

        public void Initialize()
        {
            txtCaption.Focus(); // Sets focus to the top Text of panel so that the search box seraching will not show alert by default when view is launched

            // An empty key means overview mode: the generic caption is shown, the back arrow is
            // hidden, and row 1 gets star height so the overview fills the remaining space.
            if (string.IsNullOrEmpty(_vm.SelectedKey))
            {
                txtCaption.Text = LangHelper.Instance["EarBudControls"];
                imgBack.Visibility = Visibility.Collapsed;
                Section1.Visibility = Visibility.Visible;
                Section2.Visibility = Visibility.Collapsed;
                KeyCustomize_RightGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                this.SelectedActionID = -1;
                return;
            }

            // Keys containing "Right" load index 1 and keys containing "Left" load index 0; e.g.
            // "Right Earbud" calls SetEarbudControlsActions(1). A key with neither word loads
            // nothing but still opens the editor.
            if (_vm.SelectedKey.Contains("Right"))
            {
                _vm.SetEarbudControlsActions(1);
            }
            else if (_vm.SelectedKey.Contains("Left"))
            {
                _vm.SetEarbudControlsActions(0);
            }

            Section1.Visibility = Visibility.Collapsed;
            // Auto height lets row 1 shrink to fit the editor once the overview is collapsed.
            KeyCustomize_RightGrid.RowDefinitions[1].Height = GridLength.Auto;
            RefreshAction();
            LoadKeyInfo();

        }

        private void RefreshAction(string section = "")
        {
        }

        private void LoadKeyInfo()
        {
            // Builds the caption from the localized "Customize" string plus the key, e.g. "… Left
            // Earbud".
            txtCaption.Text = LangHelper.Instance["Customize"] + " " + _vm.SelectedKey;
            imgBack.Visibility = Visibility.Visible;
            Section2.Visibility = Visibility.Visible;
        }

        private void GoBackClicked(object sender, MouseButtonEventArgs e)
        {
            // The key image is refreshed before SelectedKey is cleared, because the call needs the
            // key name; EarbudClicked makes the same call with true as the last argument.
            // Initialize then sees an empty key and shows the overview.
            _vm.RefreshKeyImageFile(_vm.SelectedKey, false, false);
            _vm.SelectedKey = "";
            _vm.UpdateResetToDefault();
            Initialize();
        }

        /// <summary>
        /// The overview's link names the earbud in its Tag ("Left Earbud" or "Right Earbud"), so
        /// Initialize opens that earbud's gestures.
        /// </summary>
        private void EarbudClicked(object sender, RoutedEventArgs e)
        {
            // The sender must be a FrameworkContentElement, such as a Hyperlink, with a string
            // Tag; any other sender makes the cast throw.
            _vm.SelectedKey = (string)((FrameworkContentElement)sender).Tag;
            _vm.RefreshKeyImageFile(_vm.SelectedKey, false, true);
            Initialize();
        }

        /// <summary>
        /// Centres the dialog on the main window, treating 417 and 196 as its width and height. For
        /// example, an owner at Left 100 with width 1217 places the dialog at Left 100 + (1217 −
        /// 417) / 2 = 500, and Manual startup keeps those coordinates. Only an explicit true result
        /// restores; false or null does nothing.
        /// </summary>
        private void btnRestoreClicked(object sender, MouseButtonEventArgs e)
        {
            var restoreModalDialog = new RestoreModalDialog();

            var owner = System.Windows.Application.Current.MainWindow;
            if (owner != null)
            {
                restoreModalDialog.Owner = owner;
                restoreModalDialog.Left = owner.Left + (owner.ActualWidth - 417) / 2;
                restoreModalDialog.Top = owner.Top + (owner.ActualHeight - 196) / 2;
            }

            restoreModalDialog.WindowStartupLocation = WindowStartupLocation.Manual;
            bool? result = restoreModalDialog.ShowDialog();
            if (result == true)
            {
                _vm?.RestoreToDefault(true);
            }
        }

        /// <summary>
        /// Stopping before starting resets the countdown, so repeated alerts each last the full
        /// five seconds.
        /// </summary>
        private void ShowAlert()
        {
            SearchAlert.Visibility = Visibility.Visible;

            // Restart the timer
            timer.Stop();
            timer.Start();
        }

        /// <summary>
        /// The clicked item becomes Setting_Infos only when the view model accepts its Tag action.
        /// The settings refresh below runs whether or not that call succeeded, but not after an
        /// early return.
        /// </summary>
        private void ActionRadioButton_Click(object sender, RoutedEventArgs e)
        {

            if (sender is not UXRadioButton radioButton)
            {
                return;
            }

            if (radioButton.DataContext is not ElemItem)
            {
                return;
            }

            var item = radioButton.DataContext as ElemItem;
            if (item != null)
            {
                if (item.Tag is GestureControlAssignedAction action)
                {

                    if (_vm.SetAirAudioGestureControlAssignedActionAsync(action))
                    {
                        _vm.Setting_Infos = item;
                    }
                }

            }
            // Blocks the UI thread until GetEarBudsSettingRefresh for earbud 1 (right) or 0 (left)
            // yields its result; a key matching neither word skips the refresh.
            if (_vm.SelectedKey.Contains("Right"))
            {
                _ = _vm.GetEarBudsSettingRefresh(1).Result;
            }
            else if (_vm.SelectedKey.Contains("Left"))
            {
                _ = _vm.GetEarBudsSettingRefresh(0).Result;
            }
        }

        /// <summary>
        /// Removing sends the item's DefaultAction instead of its Tag and shows the default action
        /// name. SetDefualChecked for the same earbud index runs before the refresh.
        /// </summary>
        private void RemoveActionClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is not ActionButton actionButton)
            {
                return;
            }

            if (actionButton.DataContext is not ElemItem)
            {
                return;
            }

            var item = actionButton.DataContext as ElemItem;
            if (item != null)
            {
                if (item.DefaultAction is GestureControlAssignedAction action)
                {
                    if (_vm.SetAirAudioGestureControlAssignedActionAsync(action))
                    {
                        _vm.Setting_Infos = new ElemItem { SettingTitle = item.SettingTitle, SettingActionName = item.DefaultSettingActionName };
                    }

                }

            }
            if (_vm.SelectedKey.Contains("Right"))
            {
                _vm.SetDefualChecked(1);
                _ = _vm.GetEarBudsSettingRefresh(1).Result;
            }
            else if (_vm.SelectedKey.Contains("Left"))
            {
                _vm.SetDefualChecked(0);
                _ = _vm.GetEarBudsSettingRefresh(0).Result;
            }

        }

        /// <summary>
        /// Returns a one-element array holding the action's category name with every "Action" and
        /// "None" removed. For example, "MediaAction" gives "Media" and "None" gives "". An unknown
        /// ID or a null category gives [""].
        /// </summary>
        private string[] GetActionSection(int actionID)
        {
            if (KnMActions.ContainsKey(actionID))
            {
                return
                [
                    KnMActions[actionID].Category?.ToString().Replace("Action", "").Replace("None", "") ?? ""
                ];
            }

            return [""];
        }

        /// <summary>
        /// Each ActionButton wired to this handler becomes a visible Remove button 102.5 wide,
        /// whatever its XAML set.
        /// </summary>
        private void ActionButtonLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is ActionButton button)
            {
                button.Caption = LangHelper.Instance["Remove"];
                button.Visibility = Visibility.Visible;
                button.Width = 102.5;
            }
        }

        /// <summary>
        /// Borders taller than 60 count as expanded and are ignored. A collapsed border's name
        /// minus "bdr" gives its section, e.g. "bdrFoo" → "Foo", and a section that is not the
        /// active one only gets its cursor reset to Arrow.
        /// </summary>
        private void SectionBorderClick(object sender, MouseButtonEventArgs e)
        {
            txtCaption.Focus(); // Sets focus to the top Text of panel so that the search box seraching will not show alert until manully clicked
            if (sender is Border border)
            {
                if (border.ActualHeight > 60)
                {
                    return;
                }

                string sectionName = border.Name.Replace("bdr", "");


                if (this.ActiveActionSection != sectionName)
                {
                    border.Cursor = Cursors.Arrow;
                }
            }
        }

        private void SectionButtonClick(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Relies on a naming convention: panel "XPanel", arrow "imgX" and scroll viewer "svX". The
        /// panel fades in over 0.3 s while its arrow turns 0→180. If FindName finds no panel or
        /// arrow, the cast or the member access that follows throws. With isFromKeyClick,
        /// SectionOpened is hooked so scrolling waits until the fade completes.
        /// </summary>
        private void OpenSectionPanel(string panelName, bool isFromKeyClick = false)
        {
            string sectionName = panelName.Replace("Panel", "");
            AnimatedPanel = (DockPanel)FindName(panelName);
            AnimatedPanel.Visibility = Visibility.Visible;

            var opacityAnimation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = new Duration(TimeSpan.FromSeconds(.3))
            };

            if (isFromKeyClick)
            {
                opacityAnimation.Completed += SectionOpened;
            }


            AnimatedPanel.BeginAnimation(OpacityProperty, opacityAnimation);

            // Animate the arrow transform
            var arrow = (FrameworkElement)FindName("img" + sectionName);
            arrow.RenderTransform = new RotateTransform();
            var arrowAnimation = new DoubleAnimation
            {
                From = 0,
                To = 180,
                Duration = new Duration(TimeSpan.FromSeconds(.3))
            };

            arrow.RenderTransform.BeginAnimation(RotateTransform.AngleProperty, arrowAnimation);

            // Closes the previously open section so only one stays open. ActiveActionSection is
            // updated after this, so the close targets the old name.
            if (!string.IsNullOrEmpty(ActiveActionSection))
            {
                CloseSectionPanel(ActiveActionSection + "Panel");
            }

            ActiveActionSection = sectionName;
        }

        private void SectionOpened(object sender, EventArgs e)
        {
            ScrollAction();
        }

        /// <summary>
        /// An offset of -1 means "compute from the row". With actionFrom fixed at 0, this gives 0 ×
        /// 29 = 0, the top. An empty section defaults to the active one.
        /// </summary>
        private void ScrollAction(string section = "", double offset = -1)
        {
            if (string.IsNullOrEmpty(section))
            {
                section = ActiveActionSection;
            }

            if (offset == -1)
            {
                double rowHeight = 29; //28.7 was ideal based on new design but to show 10 items instead of 9, hardcoding to 29 ,collapse section1
                double actionFrom = 0;

                offset = (actionFrom * rowHeight);
            }

            // If no element named "sv"+section exists, or it is not a UXScrollViewer, nothing is
            // scrolled.
            if (FindName("sv" + section) is UXScrollViewer scrollV)
            {
                scrollV.ScrollToVerticalOffset(offset);
            }
        }

        /// <summary>
        /// Collapses the panel at once with no fade, and with isAuto also scrolls its list back to
        /// the top. The arrow turns 180→0, mirroring OpenSectionPanel. ActiveActionSection is left
        /// as it is.
        /// </summary>
        private void CloseSectionPanel(string panelName, bool isAuto = false)
        {
            string sectionName = panelName.Replace("Panel", "");
            AnimatedPanel = (DockPanel)FindName(panelName);
            AnimatedPanel.Visibility = Visibility.Collapsed;

            if (isAuto)
            {
                ScrollAction(sectionName, 0);
            }

            // Animate the arrow transform
            var arrow = (FrameworkElement)FindName("img" + sectionName);
            arrow.RenderTransform = new RotateTransform();
            var arrowAnimation = new DoubleAnimation
            {
                From = 180,
                To = 0,
                Duration = new Duration(TimeSpan.FromSeconds(.3))
            };

            arrow.RenderTransform.BeginAnimation(RotateTransform.AngleProperty, arrowAnimation);
        }

        private void SectionBorderMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Border border)
            {
                // Uses the same 60 threshold as SectionBorderClick: a short, collapsed border
                // shows the hand cursor and a tall one shows the arrow.
                border.Cursor = border.ActualHeight < 60 ? Cursors.Hand : Cursors.Arrow;
            }
        }

        private void SectionBorderMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Border border)
            {
                border.Cursor = Cursors.Arrow;
            }
        }

        private void UnfocusSearchBox(object sender, MouseButtonEventArgs e)
        {
            // Moving focus to the caption takes it off the search box if the box had it, which
            // raises the box's LostFocus and hides the alert.
            txtCaption.Focus();
        }

        private void txtSearchText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled swallows any character that CheckChar rejects, so it never
            // reaches the text box.
            e.Handled = !_vm.CheckChar(e.Text);
        }

        private void txtSearchText_LostFocus(object sender, RoutedEventArgs e)
        {
            SearchAlert.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Below a main-window width of 960 the grid moves out of the scroll viewer into the
        /// border, with even 16 padding. At 960 or more it goes back into the scroll viewer with no
        /// right padding. The null checks make each swap happen once per threshold crossing. The
        /// grid's old parent is cleared before it is reattached, since a WPF element can have only
        /// one logical parent.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (System.Windows.Application.Current.MainWindow.ActualWidth < 960)
            {
                if (this.KeyCustomize_ScrollViewer.Content != null)
                {
                    this.KeyCustomize_ScrollViewer.Content = null;
                    KeyCustomize_Border.Padding = new Thickness(16);
                    KeyCustomize_Border.Child = KeyCustomize_RightGrid;
                }
            }
            else
            {
                if (this.KeyCustomize_ScrollViewer.Content == null)
                {
                    KeyCustomize_Border.Child = null;
                    this.KeyCustomize_ScrollViewer.Content = KeyCustomize_RightGrid;
                    KeyCustomize_Border.Padding = new Thickness(16, 16, 0, 16);
                    KeyCustomize_Border.Child = KeyCustomize_ScrollViewer;
                }
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is not Grid parent)
            {
                return;
            }

            var dataContextItem = (parent).DataContext as ElemItem;
            if (dataContextItem is null)
            {
                return;
            }

            // A level-0 item only expands and stops the event, with no popup and no Setting_Infos
            // update.
            if (dataContextItem.Level == 0)
            {
                dataContextItem.IsExpanded = true; // Expand My Custom actions options data
                e.Handled = true;
                return;
            }

            // Only these two exact key names open an earbud settings popup, after the other popups
            // are closed.
            if (_vm.SelectedKey == "Right Earbud")
            {
                _vm.CloseOtherPopup();
                _vm.SettingEarbar_ROpen = true;
                _vm.UpdatePopupUI();
            }
            else if(_vm.SelectedKey == "Left Earbud")
            {
                _vm.CloseOtherPopup();
                _vm.SettingEarbar_LOpen = true;
                _vm.UpdatePopupUI();
            }
            var item = (sender as Grid)?.DataContext as ElemItem;
            if (item != null && item.HasItems)
            {
                string settOption = string.Empty;

                int itemCount = 0;
              
                // Collects the names of checked leaf entries. A child's first checked leaf
                // grandchild is added, and a checked leaf child ends the scan. For example,
                // children A (with checked leaf a1), B (checked leaf) and C give "a1\nB\n",
                // trimmed to "a1\nB".
                foreach (var iitem in item.EItems)
                {
                    itemCount++;
                   
                    if(!iitem.HasItems && iitem.IsChecked)
                    {
                        settOption = settOption + iitem.SettingActionName;
                        if (itemCount> item.EItems.Count)
                        {
                            continue;
                        }
                        settOption = settOption + Environment.NewLine;
                        break;
                    }
                    int subitmeCount = 0;
                    foreach (var subItem in iitem.EItems)
                    {
                        subitmeCount++;
                        
                        if (!subItem.HasItems && subItem.IsChecked)
                        {
                            settOption = settOption + subItem.SettingActionName;
                            if (subitmeCount<= iitem.EItems.Count)
                            {
                                settOption = settOption + Environment.NewLine;
                                break;
                            }
                        }
                    }
                }
                // The title falls back to item.Title when SettingTitle is empty, and trailing
                // newline characters are trimmed. The item's expansion then toggles.
                _vm.Setting_Infos = new ElemItem { SettingTitle = string.IsNullOrEmpty(item.SettingTitle) ? item.Title : item.SettingTitle, SettingActionName = settOption.TrimEnd(Environment.NewLine.ToCharArray()) };
                if (!item.IsExpanded)
                {
                    item.IsExpanded = true;
                }
                else
                {
                    item.IsExpanded = false;
                }
            }
        }

        private void OpenTeams_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Without a shared app view model nothing happens. Otherwise the app is blurred at 50,
            // its close button is hidden, the info popup opens and ClosePop runs.
            AppViewModel appVM = SoltarixCommonHelper.SharedAppViewModel;
            if(appVM != null)
            {
                appVM.BlurAmount = 50;
                appVM.IsShowCloseBtn = false;
                _vm.InfoPopupOpen = true;
                _vm.ClosePop();
            }
        }

        /// <summary>
        /// Consumes the wheel event and re-raises a copy as MouseWheelEvent on the sender's parent,
        /// so scrolling over an inner control reaches the outer scroll area. The copy is raised
        /// only when the sender is a Control with a UIElement parent, but the original is marked
        /// handled either way.
        /// </summary>
        private void HandlePreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                var parent = (sender as Control)?.Parent as UIElement;
                parent?.RaiseEvent(eventArg);
            }
        }
        private void TreeView_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is TreeView treeView)
            {
                var _itemsSource = treeView.ItemsSource;


            }
        }

        /// <summary>
        /// Uses the same centring as btnRestoreClicked, but with the Plugin.Common dialog, and a
        /// true result calls RestoreActionToDefault instead of RestoreToDefault.
        /// </summary>
        private void btnRestore_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var restoreActionModalDialog = new Plugin.Common.RestoreModalDialog();

            var owner = System.Windows.Application.Current.MainWindow;
            if (owner != null)
            {
                restoreActionModalDialog.Owner = owner;
                restoreActionModalDialog.Left = owner.Left + (owner.ActualWidth - 417) / 2;
                restoreActionModalDialog.Top = owner.Top + (owner.ActualHeight - 196) / 2;
            }

            restoreActionModalDialog.WindowStartupLocation = WindowStartupLocation.Manual;
            bool? result = restoreActionModalDialog.ShowDialog();
            if (result == true)
            {
                _vm?.RestoreActionToDefault(true);
            }
        }
    }
}
