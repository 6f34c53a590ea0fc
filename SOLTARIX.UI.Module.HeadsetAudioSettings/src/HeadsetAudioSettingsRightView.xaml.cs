/*
 * Shows five draggable equalizer nodes on a canvas and turns each node's height into an integer
 * gain from -6 to +4. It draws a smooth curve through the nodes and sends a node's gain to the
 * device when the mouse is released. It also copies the audio lock settings and the OS theme into
 * the shared HeadsetViewModel. Loaded subscribes the handlers and places the nodes from the
 * device's current gains, and Unloaded removes the subscriptions again. A drag runs down, move,
 * up: button-down captures the mouse and highlights the node, each move snaps it to the gain grid
 * and redraws, and release pushes the value.
 */
using SOLTARIX.SA.Common;
using SOLTARIX.SA.Common.Settings;
using SOLTARIX.UI.Common;
using SOLTARIX.UI.Plugin.ViewModels;
using Torritix.Client.Framework.UX.WPF.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace SOLTARIX.UI.Module.HeadsetAudioSettings
{
    public partial class HeadsetAudioSettingsRightView : UserControl, INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Starts with an empty delegate, so raising the event never needs a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        #endregion

        #region Private Members
        /// <summary>
        /// Set on button-down and cleared on button-up; the move handler does nothing while it is
        /// false.
        /// </summary>
        private bool isDragging = false;
        /// <summary>
        /// Stays false until the pointer has moved 2 pixels from the press, so a plain click does
        /// not nudge the node off its value.
        /// </summary>
        private bool hasMoved = false; // Flag to track if the node has moved
        /// <summary>
        /// The Image being dragged; it is null outside a drag, and the move and up handlers key off
        /// it.
        /// </summary>
        private Image currentNode;
        /// <summary>
        /// Held in EqualizerCanvas coordinates, the same space as Canvas.GetTop. After each snap it
        /// is reset to the snapped centre, so the next movement is measured from the grid position.
        /// </summary>
        private Point clickPosition;
        private readonly HeadsetViewModel _vm;
        #endregion

        public HeadsetAudioSettingsRightView(HeadsetViewModel vm)
        {
            InitializeComponent();

            // The indexer cast throws if the resource is missing or of another type. The converter
            // receives the same view model instance the view uses.
            var CollaborationConverter = (CollaborationCheckedToVisibilityConverter)Resources["CollaborationCheckedToVisibilityConverter"];
            _vm = vm;
            CollaborationConverter.ViewModel = _vm;
        }

        /// <summary>
        /// Subscribed to the view model's HeadsetSettingChanged in Loaded, so each reported change
        /// re-reads the five gains.
        /// </summary>
        private void HeadsetSettingChanged(object sender, EventArgs e)
        {
            InitializeNodeValue();
        }

        /// <summary>
        /// Does nothing to the nodes unless DeviceInfoDTP is non-null and presets are supported. A
        /// gain outside -6..+4 is drawn as 0 instead, because SetNodeValue would otherwise ignore
        /// it and leave the node where it was.
        /// </summary>
        private void InitializeNodeValue()
        {
            _vm._log.Info($"[HeadsetAudioSettingsRightView] Before Invoke_PleaseWaitAsync");
            if (_vm.DeviceInfoDTP != null)
            {
                if (_vm.DeviceInfoDTP.IsPresetsSupported)
                {
                    // For example, a Band1Gain of 7 fails this range check, so Node1 is placed at
                    // 0, whose centre sits at Y 60.
                    if (_vm.DeviceInfoDTP.Band1Gain > 4 || _vm.DeviceInfoDTP.Band1Gain < -6)
                    {
                        SetNodeValue(Node1, 0);
                        _vm._log.Info($"[HeadsetAudioSettingsRightView] HeadsetAudioSettingsRightView SetNodeValue ... Band1Gain 00000");
                    }
                    else
                    {
                        SetNodeValue(Node1, _vm.DeviceInfoDTP.Band1Gain);
                        _vm._log.Info($"[HeadsetAudioSettingsRightView] HeadsetAudioSettingsRightView SetNodeValue ... Band1Gain " + _vm.DeviceInfoDTP.Band1Gain);
                    }
                    if (_vm.DeviceInfoDTP.Band2Gain > 4 || _vm.DeviceInfoDTP.Band2Gain < -6)
                    {
                        SetNodeValue(Node2, 0);
                        _vm._log.Info($"[HeadsetAudioSettingsRightView] HeadsetAudioSettingsRightView SetNodeValue ... Band2Gain 00000");
                    }
                    else
                    {
                        SetNodeValue(Node2, _vm.DeviceInfoDTP.Band2Gain);
                        _vm._log.Info($"[HeadsetAudioSettingsRightView] HeadsetAudioSettingsRightView SetNodeValue ... Band2Gain " + _vm.DeviceInfoDTP.Band2Gain);
                    }
                    if (_vm.DeviceInfoDTP.Band3Gain > 4 || _vm.DeviceInfoDTP.Band3Gain < -6)
                    {
                        SetNodeValue(Node3, 0);
                        _vm._log.Info($"[HeadsetAudioSettingsRightView] HeadsetAudioSettingsRightView SetNodeValue ... Band3Gain 00000");
                    }
                    else
                    {
                        SetNodeValue(Node3, _vm.DeviceInfoDTP.Band3Gain);
                        _vm._log.Info($"[HeadsetAudioSettingsRightView] HeadsetAudioSettingsRightView SetNodeValue ... Band3Gain " + _vm.DeviceInfoDTP.Band3Gain);
                    }
                    if (_vm.DeviceInfoDTP.Band4Gain > 4 || _vm.DeviceInfoDTP.Band4Gain < -6)
                    {
                        SetNodeValue(Node4, 0);
                        _vm._log.Info($"[HeadsetAudioSettingsRightView] HeadsetAudioSettingsRightView SetNodeValue ... Band4Gain 00000");
                    }
                    else
                    {
                        SetNodeValue(Node4, _vm.DeviceInfoDTP.Band4Gain);
                        _vm._log.Info($"[HeadsetAudioSettingsRightView] HeadsetAudioSettingsRightView SetNodeValue ... Band4Gain " + _vm.DeviceInfoDTP.Band4Gain);
                    }
                    if (_vm.DeviceInfoDTP.Band5Gain > 4 || _vm.DeviceInfoDTP.Band5Gain < -6)
                    {
                        SetNodeValue(Node5, 0);
                        _vm._log.Info($"[HeadsetAudioSettingsRightView] HeadsetAudioSettingsRightView SetNodeValue ... Band5Gain 00000");
                    }
                    else
                    {
                        SetNodeValue(Node5, _vm.DeviceInfoDTP.Band5Gain);
                        _vm._log.Info($"[HeadsetAudioSettingsRightView] HeadsetAudioSettingsRightView SetNodeValue ... Band5Gain " + _vm.DeviceInfoDTP.Band5Gain);
                    }
                }
            }
            else
            {
                _vm._log.Info($"[HeadsetAudioSettingsRightView] DeviceInfoDTP is null");
            }
        }

        /// <summary>
        /// Runs synchronously despite the name. ReloadAppConfigData is awaited through .Result, so
        /// the UI thread waits for the config before Loaded continues.
        /// </summary>
        private void InitializeAsync()
        {
            // connect to Service
            if (SoltarixCommonHelper.DeviceManagerSA != null)
            {
                // Unloaded and the finalizer detach this handler again.
                SoltarixCommonHelper.DeviceManagerSA.ITSettingsActionEvent += DeviceManagerSA_ITSettingsActionEvent;
                LogMsg("UserControl_Loaded", $"Add event handler DeviceManagerSA_ITSettingsActionEvent");

                SOLTARIXSettings config = SoltarixCommonHelper.DeviceManagerSA.ReloadAppConfigData(false).Result;
                if (config != null)
                {
                    // A locked setting shows the lock indicator and disables the control, while an
                    // unlocked one hides the indicator and enables it.
                    // DeviceManagerSA_ITSettingsActionEvent repeats this mapping when the lock
                    // changes later.
                    if (config.LockSettings.Lock_Audio_ancMode)
                    {
                        _vm.isAncModeLocked = Visibility.Visible;
                        _vm.isAncEnabled = false;
                    }
                    else
                    {
                        _vm.isAncModeLocked = Visibility.Collapsed;
                        _vm.isAncEnabled = true;
                    }

                    if (config.LockSettings.Lock_Audio_micNoiseCancellation == true)
                    {
                        _vm.isMicCancelLocked = Visibility.Visible;
                        _vm.isMicTabStopped = false;
                    }
                    else
                    {
                        _vm.isMicCancelLocked = Visibility.Collapsed;
                        _vm.isMicTabStopped = true;
                    }
                }
            }
            // Called once by hand so IsDarkTheme is right before any system change arrives. The
            // handler ignores its arguments, so passing nulls is harmless.
            SystemParameters_StaticPropertyChanged(null, null);
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;
            LogMsg("UserControl_Loaded", $"Add event handler SystemParameters_StaticPropertyChanged");
        }

        /// <summary>
        /// Runs on the finalizer thread. All three unsubscriptions sit inside the DeviceManagerSA
        /// null check, so none of them happen when it is null.
        /// </summary>
        ~HeadsetAudioSettingsRightView()
        {
            if (SoltarixCommonHelper.DeviceManagerSA != null)
            {
                SoltarixCommonHelper.DeviceManagerSA.ITSettingsActionEvent -= DeviceManagerSA_ITSettingsActionEvent;
                SystemParameters.StaticPropertyChanged -= SystemParameters_StaticPropertyChanged;
                _vm.HeadsetSettingChanged -= HeadsetSettingChanged;
                _vm._log.Info($"[HeadsetAudioSettingsRightView] ~HeadsetAudioSettingsRightView() ~~~~~~~~~~");
            }
        }

        /// <summary>
        /// Any system parameter change re-evaluates the theme. It reads the helper's
        /// PreviousOsTheme, not the property that changed.
        /// </summary>
        private void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (SoltarixCommonHelper.PreviousOsTheme == OSThemeEnum.Dark)
            {
                _vm.IsDarkTheme = true;
            }
            else
            {
                _vm.IsDarkTheme = false;
            }
        }

        /// <summary>
        /// Each lock value is read on the raising thread and then applied on the UI thread.
        /// Dispatcher.Invoke is synchronous, so the first lambda has finished with rst before rst
        /// is reassigned for the second setting.
        /// </summary>
        private void DeviceManagerSA_ITSettingsActionEvent(object sender, ITSettingEventArgs e)
        {
            bool? rst = SoltarixCommonHelper.GetUINotifyPropertyValue_Boolean("Lock_Audio_ancMode", e);
            Dispatcher.Invoke(() =>
            {
                if (_vm != null)
                {
                    bool state = false;
                    // A null result counts as unlocked, the same as false.
                    if (rst != null && rst == true)
                    {
                        state = true;
                    }
                    _vm.isAncModeLocked = state ? Visibility.Visible : Visibility.Collapsed;
                    _vm.isAncEnabled = !state;
                }
            });

            rst = SoltarixCommonHelper.GetUINotifyPropertyValue_Boolean("Lock_Audio_micNoiseCancellation", e);
            Dispatcher.Invoke(() =>
            {
                if (_vm != null)
                {
                    bool state = false;
                    if (rst != null && rst == true)
                    {
                        state = true;
                    }
                    _vm.isMicCancelLocked = state ? Visibility.Visible : Visibility.Collapsed;
                    _vm.isMicTabStopped = !state;
                }
            });
        }

        /// <summary>
        /// Capturing the mouse keeps the move and up events on this node even when the pointer
        /// leaves the small image.
        /// </summary>
        private void Node_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isDragging = true;
            hasMoved = false; // Clear the move flag
            currentNode = sender as Image;
            // Recorded relative to EqualizerCanvas so the move handler can compare it against
            // positions in that same canvas space.
            clickPosition = e.GetPosition(EqualizerCanvas);
            currentNode?.CaptureMouse();

            // Prompt node when left mouse button down
            if (currentNode != null)
            {
                if (_vm.IsDarkTheme)
                {
                    currentNode.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri($"pack://application:,,,/SOLTARIX.UI.Resources;component/Resources/Images/Headset_whitedot.png"));
                }
                else
                {
                    currentNode.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri($"pack://application:,,,/SOLTARIX.UI.Resources;component/Resources/Images/Headset_blackdot.png"));
                }
                // Showing the label also snaps the node and writes its value, so the label text is
                // valid even if the node is released without moving.
                ShowNodeValue(currentNode, true);
            }
        }

        /// <summary>
        /// Only vertical movement counts: X is read but never applied to the node.
        /// </summary>
        private void Node_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDragging && currentNode != null)
            {
                Point currentPosition = e.GetPosition(EqualizerCanvas);
                Vector movement = currentPosition - clickPosition;

                // Check if the node has moved by 2 pixels in any direction
                if (!hasMoved && Math.Abs(movement.X) < 2 && Math.Abs(movement.Y) < 2)
                {
                    return; // Wait until movement is greater than the specified threshold
                }

                hasMoved = true; // Set the move flag once moved

                // Adds the pointer's vertical offset to the node's current centre. For example, a
                // node of height 16 with top 52 has its centre at 60, and a drag of 20 pixels down
                // gives 80.
                double newCenterY = Canvas.GetTop(currentNode) + currentNode.Height / 2 + movement.Y;

                // Restrict within the vertical range of EqualizerCanvas
                double minY = 0;
                // 0 to 150 is the full gain range used by GetYFromValue and GetValueFromY, so the
                // clamp keeps the node between +4 and -6.
                double maxY = 150;
                double restrictedY = Math.Max(minY, Math.Min(maxY, newCenterY));

                // Calculate discrete values from restricted Y
                int discreteValue = GetValueFromY(restrictedY);

                // Calculate the corresponding center Y value of the discrete value
                double discreteY = GetYFromValue(discreteValue);

                // Set the node top from the discrete center Y
                double newTop = discreteY - currentNode.Height / 2;
                // Continuing the example, centre 80 maps to 4 - 80/150*10 = -1.33, which rounds to
                // -1. Gain -1 maps back to Y 75, so the node top becomes 67.
                Canvas.SetTop(currentNode, newTop);
                // The Y is reset to the snapped centre, not the raw pointer Y, so a drag smaller
                // than half a step keeps returning to the same grid line.
                clickPosition = new Point(currentPosition.X, discreteY);

                // The curve is redrawn before the label so both follow the snapped position.
                UpdateCurve();
                UpdateNodeValuePosition(currentNode);
            }
        }

        /// <summary>
        /// Convert EQ value into Y.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private double GetYFromValue(int value)
        {
            double minY = 0;
            double maxY = 150;
            double minValue = -6;
            double maxValue = 4;
            // A linear map where each gain step is 15 pixels: +4 gives 0, 0 gives 60 and -6 gives
            // 150.
            return maxY - ((value - minValue) / (maxValue - minValue) * (maxY - minY));
        }

        /// <summary>
        /// Inverse of GetYFromValue, clamped to -6..+4. Math.Round uses round-half-to-even, so Y
        /// 7.5 gives 3.5, which becomes 4, while Y 22.5 gives 2.5, which becomes 2.
        /// </summary>
        private int GetValueFromY(double centerY)
        {
            double minY = 0; // Y value corresponding to +4
            double maxY = 150; // Y value corresponding to -6
            double minValue = -6;
            double maxValue = 4;
            int rawValue = (int)Math.Round((maxValue - ((centerY - minY) / (maxY - minY)) * (maxValue - minValue)));
            return Math.Max((int)minValue, Math.Min((int)maxValue, rawValue));
        }

        /// <summary>
        /// Sends the gain shown in the node's label, not one recomputed from its position. That
        /// label was written by UpdateNodeValuePosition during the press or the drag. Each device
        /// call blocks with Wait on the UI thread, and a node name outside Node1..Node5 sends
        /// nothing but still ends the drag.
        /// </summary>
        private void Node_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _vm._isRestoreEnable = false;
            isDragging = false;
            if (currentNode != null)
            {
                switch (currentNode.Name)
                {
                    case "Node1":
                        // The label text comes from value.ToString("0"), so it parses as an
                        // integer. If CurrentDeviceInfo is null, the conditional access passes a
                        // null ID.
                        _vm._deviceManager.SetBand1GainAsync(_vm.CurrentDeviceInfo?.ID.ToString(), int.Parse(Node1Text.Text)).Wait();
                        break;
                    case "Node2":
                        _vm._deviceManager.SetBand2GainAsync(_vm.CurrentDeviceInfo?.ID.ToString(), int.Parse(Node2Text.Text)).Wait();
                        break;
                    case "Node3":
                        _vm._deviceManager.SetBand3GainAsync(_vm.CurrentDeviceInfo?.ID.ToString(), int.Parse(Node3Text.Text)).Wait();
                        break;
                    case "Node4":
                        _vm._deviceManager.SetBand4GainAsync(_vm.CurrentDeviceInfo?.ID.ToString(), int.Parse(Node4Text.Text)).Wait();
                        break;
                    case "Node5":
                        _vm._deviceManager.SetBand5GainAsync(_vm.CurrentDeviceInfo?.ID.ToString(), int.Parse(Node5Text.Text)).Wait();
                        break;
                }
                // Clearing currentNode last makes later stray move events do nothing until the
                // next press.
                currentNode.ReleaseMouseCapture();
                currentNode.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri($"pack://application:,,,/SOLTARIX.UI.Resources;component/Resources/Images/Headset_Dot.png"));
                ShowNodeValue(currentNode, false);
                currentNode = null;
            }
        }

        /// <summary>
        /// A node other than the five known ones is ignored. Showing the label also repositions it,
        /// while hiding it only collapses it.
        /// </summary>
        private void ShowNodeValue(Image node, bool show)
        {
            Border nodeTextBackground = null;

            if (node == Node1) nodeTextBackground = Node1TextBackground;
            else if (node == Node2) nodeTextBackground = Node2TextBackground;
            else if (node == Node3) nodeTextBackground = Node3TextBackground;
            else if (node == Node4) nodeTextBackground = Node4TextBackground;
            else if (node == Node5) nodeTextBackground = Node5TextBackground;

            if (nodeTextBackground != null)
            {
                nodeTextBackground.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                if (show)
                {
                    UpdateNodeValuePosition(node);
                }
            }
        }

        /// <summary>
        /// Snaps the node's top to the nearest gain step and writes that step into its label. The
        /// label is then centred horizontally over the node and placed directly above it. For
        /// example, with a node width of 16 and a label width of 30, the label's left edge sits 7
        /// pixels left of the node.
        /// </summary>
        private void UpdateNodeValuePosition(Image node)
        {
            Border nodeTextBackground = null;
            TextBlock nodeText = null;

            if (node == Node1) { nodeTextBackground = Node1TextBackground; nodeText = Node1Text; }
            else if (node == Node2) { nodeTextBackground = Node2TextBackground; nodeText = Node2Text; }
            else if (node == Node3) { nodeTextBackground = Node3TextBackground; nodeText = Node3Text; }
            else if (node == Node4) { nodeTextBackground = Node4TextBackground; nodeText = Node4Text; }
            else if (node == Node5) { nodeTextBackground = Node5TextBackground; nodeText = Node5Text; }

            if (nodeTextBackground != null && nodeText != null)
            {
                double centerY = Canvas.GetTop(node) + node.Height / 2;

                // Get EQ value
                int value = GetValueFromY(centerY);

                double discreteY = GetYFromValue(value) - node.Height / 2;

                Canvas.SetTop(node, discreteY);
                nodeText.Text = value.ToString("0");

                Canvas.SetLeft(nodeTextBackground, Canvas.GetLeft(node) - (nodeTextBackground.Width - node.Width) / 2);
                Canvas.SetTop(nodeTextBackground, discreteY - nodeTextBackground.Height);
            }
        }

        /// <summary>
        /// Update Curve
        /// </summary>
        private void UpdateCurve()
        {
            // Uses each node's centre as the curve's anchor point.
            Point p1 = new Point(Canvas.GetLeft(Node1) + Node1.Width / 2, Canvas.GetTop(Node1) + Node1.Height / 2);
            Point p2 = new Point(Canvas.GetLeft(Node2) + Node2.Width / 2, Canvas.GetTop(Node2) + Node2.Height / 2);
            Point p3 = new Point(Canvas.GetLeft(Node3) + Node3.Width / 2, Canvas.GetTop(Node3) + Node3.Height / 2);
            Point p4 = new Point(Canvas.GetLeft(Node4) + Node4.Width / 2, Canvas.GetTop(Node4) + Node4.Height / 2);
            Point p5 = new Point(Canvas.GetLeft(Node5) + Node5.Width / 2, Canvas.GetTop(Node5) + Node5.Height / 2);

            // Each segment is a cubic Bezier whose two control points share the horizontal
            // midpoint, one at the start height and one at the end height. This makes the curve
            // level at every node. For example, p1 (20,60) and p2 (80,75) give control points
            // (50,60) and (50,75).
            CurvePathFigure.StartPoint = p1;
            Segment1.Point1 = new Point((p1.X + p2.X) / 2, p1.Y);
            Segment1.Point2 = new Point((p1.X + p2.X) / 2, p2.Y);
            Segment1.Point3 = p2;

            Segment2.Point1 = new Point((p2.X + p3.X) / 2, p2.Y);
            Segment2.Point2 = new Point((p2.X + p3.X) / 2, p3.Y);
            Segment2.Point3 = p3;

            Segment3.Point1 = new Point((p3.X + p4.X) / 2, p3.Y);
            Segment3.Point2 = new Point((p3.X + p4.X) / 2, p4.Y);
            Segment3.Point3 = p4;

            Segment4.Point1 = new Point((p4.X + p5.X) / 2, p4.Y);
            Segment4.Point2 = new Point((p4.X + p5.X) / 2, p5.Y);
            Segment4.Point3 = p5;
        }

        /// <summary>
        /// Set node value
        /// </summary>
        /// <param name="node"></param>
        /// <param name="value"></param>
        public void SetNodeValue(Image node, double value)
        {
            // An out-of-range value is dropped silently and the node stays where it is. That is
            // why InitializeNodeValue substitutes 0 before calling.
            if (value < -6 || value > 4) return;

            double minY = 0; // corresponding to +4
            double maxY = 150; // corresponding to -6
            double minValue = -6;
            double maxValue = 4;
            // Same linear mapping as GetYFromValue: a value of 0 gives 150 * 4 / 10 = 60. The
            // result is the node's centre, less half its height for the top, and UpdateNodeValuePosition then re-snaps the
            // top to the gain grid and writes the label text.
            double newY = minY + (maxY - minY) * (maxValue - value) / (maxValue - minValue);

            // Goes through the application dispatcher, so callers off the UI thread can use it.
            // The call waits until the node, label and curve are updated.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Canvas.SetTop(node, newY - node.Height / 2);
                UpdateNodeValuePosition(node);
                UpdateCurve();
            }));
        }

        private void toolTip_Opened(object sender, RoutedEventArgs e)
        {
            // Tooltip positioning and content handling are left to the shared helper, with this
            // control passed as context.
            SoltarixCommonHelper.HandleTooltipOpened(sender, e, this);
        }
        /// <summary>
        /// InitializeAsync runs first so the lock and theme states are set before the nodes are
        /// placed and the layout is chosen.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeAsync();
            if (_vm != null)
            {
                _vm.HeadsetSettingChanged += HeadsetSettingChanged;
                InitializeNodeValue();//control node position
                ChangeLayout();
                LogMsg("UserControl_Loaded", $"Add event handler HeadsetSettingChanged");
            }
            // Paired with the removal in Unloaded, so a reload does not stack up size handlers.
            this.SizeChanged += UserControl_SizeChanged;
            LogMsg("UserControl_Loaded", "exit");
        }

        /// <summary>
        /// Reverses the Loaded subscriptions, so a view removed from the tree stops reacting to
        /// device and system events.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_vm != null)
            {
                _vm.HeadsetSettingChanged -= HeadsetSettingChanged;
                LogMsg("UserControl_Unloaded", $"Remove event handler HeadsetSettingChanged");
            }
            if (SoltarixCommonHelper.DeviceManagerSA != null)
            {
                SoltarixCommonHelper.DeviceManagerSA.ITSettingsActionEvent -= DeviceManagerSA_ITSettingsActionEvent;
                LogMsg("UserControl_Unloaded", $"Remove event handler DeviceManagerSA_ITSettingsActionEvent");
            }
            this.SizeChanged -= UserControl_SizeChanged;
            SystemParameters.StaticPropertyChanged -= SystemParameters_StaticPropertyChanged;
            LogMsg("UserControl_Unloaded", $"Remove event handler SystemParameters_StaticPropertyChanged");
            LogMsg("UserControl_Unloaded", "exit");
        }

        private void LogMsg(string functionName, string msg)
        {
            SoltarixCommonHelper.WriteUILog($"[HeadsetAudioSettingsRightView].{functionName} {msg}");
        }

        /// <summary>
        /// A null view model compares unequal to Tabbed and takes the fixed-width branch. In tabbed
        /// mode NaN means Auto, so the border sizes to its container and stretches vertically.
        /// </summary>
        private void ChangeLayout()
        {
            if (_vm?.UILayout != UILayout.Tabbed)
            {
                this.MainBorder.Width = 530;
            }
            else
            {
                this.MainBorder.Height = double.NaN;
                this.MainBorder.Width = double.NaN;
                this.MainBorder.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            }
        }

        /// <summary>
        /// Tabbed layout drops the right margin, while the other layouts keep 16 on every side.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_vm?.UILayout != UILayout.Tabbed)
            {
                MainStackPanel.Margin = new Thickness(16);
            }
            else
            {
                MainStackPanel.Margin = new Thickness(16, 16, 0, 16);
            }
        }
        /// <summary>
        /// Sends the wheel event to the nearest ancestor ScrollViewer as a new event sourced from
        /// this control, so scrolling over the equalizer scrolls the outer page. Marking the
        /// original handled stops inner elements from using it. With no ScrollViewer above, the
        /// event is left alone.
        /// </summary>
        private void UserControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var parentScrollViewer = SoltarixCommonHelper.FindVisualParent<ScrollViewer>(this);
            if (parentScrollViewer != null)
            {
                var newWheelEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = this
                };

                parentScrollViewer.RaiseEvent(newWheelEvent);
                e.Handled = true;
            }
        }
    }
}
