/*
 * Shows a video swap control for the monitor's PxP windows and closes on touch, mouse-up, Escape
 * or a monitor change. Loading subscribes to VCP replies and DDM events, then a background task
 * fills state from cached VCP values and starts a chain of live reads. The chain runs operating
 * point, then the PxP layout (kept in ps), then the window input sources, and ends by building or
 * refreshing a VideoSwapContent. A swap from that content rewrites inputPxP, sends a PxP command,
 * and restarts the chain. The blockHandlers flag keeps key and mouse input from closing the window
 * while the grid is cleared or a swap runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Interop;
using DDMExtension;
using DDMExtension.Utility;
using ModernWpf;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.Utility;
using DorreTia.Communication;
using DDMExtension.DDMHandler;
using BRANOVIO._0_UX.UI.UIComponent;
using System.Reflection;

namespace BRANOVIO._0_UX.ViewPage
{
    /// <summary>
    /// VideoSwapPage.xaml 的互動邏輯
    /// </summary>
    public partial class VideoSwapPage : Page
    {
        /// <summary>
        /// While true, Escape and mouse-up are marked handled and do not close the window.
        /// </summary>
        private bool blockHandlers = false;
        /// <summary>
        /// PxP layout found for the sleep-mode VCP value; null when no layout matches, and then the
        /// grid is not built.
        /// </summary>
        private PIPPBPStructure ps = null;
        /// <summary>
        /// Index 0 holds the low byte of the operating point, and indexes 1 to 3 hold the input
        /// sources of windows 1 to 3.
        /// </summary>
        private int[] inputPxP = new int[4];

        public VideoSwapPage()
        {
            InitializeComponent();
        }

        private void Grid_TouchUp(object sender, TouchEventArgs e)
        {
            Close();
        }

        private void Close()
        {
            var myWindow = Window.GetWindow(this);
            myWindow.Close();
        }

        #region Override

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // These subscriptions must match the removals in Page_Unloaded, or a closed page would
            // keep receiving events.
            ClassMessageBroker.Subscribe_RecvVcpData(VCPEngine_GetDataEvent);
            ClassMessageBroker.OnMonitorChangeEvent += onMonitorChange;
            DDMHandler.GetInstance().RecieveEvent += BasicRecieveEvent;

            Window myWindow = Window.GetWindow(this);
            myWindow.PreviewKeyUp += Window_PreviewKeyUp;
            myWindow.MouseUp += MouseButtonEventHandler;

            init();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            ClassMessageBroker.Unsubscribe_RecvVcpData(VCPEngine_GetDataEvent);
            ClassMessageBroker.OnMonitorChangeEvent -= onMonitorChange;
            DDMHandler.GetInstance().RecieveEvent -= BasicRecieveEvent;

            Window myWindow = Window.GetWindow(this);
            myWindow.PreviewKeyUp -= Window_PreviewKeyUp;
            myWindow.MouseUp -= MouseButtonEventHandler;
        }

        /// <summary>
        /// Each case requests the next VCP code, so one reply triggers the next read, and the last
        /// reply updates the grid.
        /// </summary>
        private void VCPEngine_GetDataEvent(VcpTypes target, int data, int max)
        {
            try
            {
                switch (target)
                {
                    case VcpTypes.APPLE_VendorSpecific_PowerKey_Operating_Point:
                        // BIT15~BIT8, Output PxP mode (1=true)
                        // bit3~0, Pbp mode (1=on)
                        int pxp = data >> 8;
                        inputPxP[0] = data & 0xff;
                        ClassMessageBroker.Publish_GetVcp(VcpTypes.APPLE_VendorSpecific_Sleep_Mode_By_UI_App, 0, 0);
                        break;
                    case VcpTypes.APPLE_VendorSpecific_Sleep_Mode_By_UI_App:
                        // On a missing key TryGetValue sets ps to null, which stops
                        // updateGridContent.
                        InputSelectStructure.PIPPBPMode.TryGetValue(data, out ps);
                        ClassMessageBroker.Publish_GetVcp(VcpTypes.APPLE_VendorSpecific_LocalController_Major_FW_Version, 0, 0);
                        break;
                    case VcpTypes.APPLE_VendorSpecific_LocalController_Major_FW_Version:
                        // Each source takes 5 bits; for data 0x443, window 1 is 3, window 2 is 2
                        // and window 3 is 1.
                        inputPxP[1] = data & 0x1f;       // Window1 input source
                        inputPxP[2] = (data >> 5) & 0x1f; // Window2 input source
                        inputPxP[3] = (data >> 10) & 0x1f; // Window3 input source
                        updateGridContent();
                        break;
                }
            }
            catch (Exception ex)
            {
                string logstr = string.Format("{0} VCPEngine_GetDataEvent exception, e = {1}", GetType().Name, ex.ToString());
                Logger.LogLine(LogLevel.Error, logstr);
            }
        }
        private void BasicRecieveEvent(CommunityDataStruct args)
        {
            try
            {
                // Expects the keys "Job" and, for UpdateUI, "UpdateUI", "NOW" and "MAX"; a missing
                // key or wrong type throws and is logged below.
                var dictionary_Value = (Dictionary<string, object>)args.Value;

                var targetJob = (TargetJob)dictionary_Value["Job"];
                switch (targetJob)
                {
                    case TargetJob.ReSetMonitorInfo:
                    case TargetJob.I2C_Setting_Restore_Default:
                        init();
                        break;
                    case TargetJob.UpdateUI:
                        // Convert.ToByte throws for values above 255, which ends in the catch.
                        var target = (VcpTypes)Convert.ToByte(dictionary_Value["UpdateUI"]);
                        int data = Convert.ToInt32(dictionary_Value["NOW"]);
                        int max = Convert.ToInt32(dictionary_Value["MAX"]);
                        // Sends DDM updates through the same handler, so both sources drive one
                        // read chain.
                        VCPEngine_GetDataEvent(target, data, max);
                        break;
                    case TargetJob.MonitorDisplayOff:
                        break;
                }
            }
            catch (Exception ex)
            {
                string logstr = string.Format("{0} BasicRecieveEvent exception, e = {1}", GetType().Name, ex.ToString());
                Logger.LogLine(LogLevel.Error, logstr);
            }
        }

        private void onMonitorChange()
        {
            Close();
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (blockHandlers)
            {
                e.Handled = true;
                return;
            }

            Window window = sender as Window;
            if (window != null)
            {
                if (e.Key == Key.Escape)
                {
                    window.Close();
                }
            }
        }

        private void MouseButtonEventHandler(object sender, MouseButtonEventArgs e)
        {
            if (blockHandlers)
            {
                e.Handled = true;
                return;
            }
            Close();
        }
        #endregion

        /// <summary>
        /// Moves the work to the thread pool; the catch covers only starting the task, not
        /// exceptions thrown inside it.
        /// </summary>
        private void init()
        {
            try
            {
                Task.Run(() =>
                {
                    initUIComponentWithVCPCache();
                });
            }
            catch (Exception ex)
            {
                string logstr = string.Format("{0} init exception, e = {1}", GetType().Name, ex.ToString());
                Logger.LogLine(LogLevel.Error, logstr);
            }
        }

        private void initUIComponent()
        {
            initSpContent();
        }

        /// <summary>
        /// Runs off the UI thread. The grid is cleared and a live read chain starts first, then
        /// cached values fill the state, so updateGridContent can run twice; the second run only
        /// re-initialises the existing content.
        /// </summary>
        private void initUIComponentWithVCPCache()
        {
            initUIComponent();

            // When no monitor info is returned, only the live read chain is left to fill the grid.
            var monitorInfo = MISCEX.GetMonitorInfo(int.MinValue);
            if (monitorInfo == null)
                return;

            var vcpv = monitorInfo.GetVCPValue(VcpTypes.APPLE_VendorSpecific_PowerKey_Operating_Point);
            //BIT15~BIT8, Output PxP mode (1=true)
            //bit3~0, Pbp mode (1=on)
            inputPxP[0] = vcpv.Now & 0xff;

            vcpv = monitorInfo.GetVCPValue(VcpTypes.APPLE_VendorSpecific_Sleep_Mode_By_UI_App); // E9h
            InputSelectStructure.PIPPBPMode.TryGetValue(vcpv.Now, out ps);

            vcpv = monitorInfo.GetVCPValue(VcpTypes.APPLE_VendorSpecific_LocalController_Major_FW_Version);
            inputPxP[1] = vcpv.Now & 0x1f;       // Window1 input source
            inputPxP[2] = (vcpv.Now >> 5) & 0x1f; // Window2 input source
            inputPxP[3] = (vcpv.Now >> 10) & 0x1f; // Window3 input source

            updateGridContent();
        }

        private void initSpContent()
        {
            // Cleared before the reads so a stale layout is never used if the new lookup fails.
            ps = null;
            // The clear runs later on the UI thread, and the handlers are blocked during it.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => 
            {
                blockHandlers = true;

                gridContent.Children.Clear();

                blockHandlers = false;
            }));

            // The first read of the chain is published from another task so this method does not
            // wait on it.
            Task.Run(() =>
            {
                ClassMessageBroker.Publish_GetVcp(VcpTypes.APPLE_VendorSpecific_PowerKey_Operating_Point, 0, 0);
            });
        }

        private void updateGridContent()
        {
            // Swapping needs at least two windows.
            if (ps == null || ps.windowCount < 2)
                return;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (gridContent.Children.Count > 0)
                {
                    // An existing content is re-initialised instead of replaced, so the event
                    // handler is attached only once.
                    var page = gridContent.Children[0] as VideoSwapContent;
                    if (page != null)
                        page.init();
                }
                else
                {
                    // The content receives the same inputPxP array instance that this page later
                    // swaps entries in.
                    var page = new VideoSwapContent(ps, inputPxP);
                    page.onPxPInputChange += onPxPInputChange;

                    gridContent.Children.Add(page);
                }
            }));
        }

        /// <summary>
        /// Swaps the two entries locally, then encodes the pair as 0xF000 | s1 &lt;&lt; 4 | s2; for
        /// s1 = 1 and s2 = 3 that is 0xF013. Returns int.MinValue in every case.
        /// </summary>
        private int onPxPInputChange(int s1, int s2)
        {
            int ret = int.MinValue;

            Logger.LogLine(LogLevel.Error, string.Format("{0} {1} s1 = {2}, s2 = {3}", GetType().Name,
                MethodBase.GetCurrentMethod().Name, s1, s2));

            // Swaps locally first so inputPxP shows the new order before the monitor is read
            // again.
            int tmp = inputPxP[s1];
            inputPxP[s1] = inputPxP[s2];
            inputPxP[s2] = tmp;

            // 0xFn, where n = 0~3: Native input
            // Fs2s1
            int value = 0xF000 | (s1 << 4) | s2;
            doVideoSwap(value);

            return ret;
        }

        /// <summary>
        /// Returns int.MinValue without touching any state.
        /// </summary>
        private int onPxPInputSwap(int s1, int s2)
        {
            int ret = int.MinValue;

            return ret;
        }

        /// <summary>
        /// Locks the UI for the whole swap. The command value is passed by ref, so it may be
        /// adjusted before it is published.
        /// </summary>
        private async void doVideoSwap(int value)
        {
            Logger.LogLine(LogLevel.Error, string.Format("{0} {1} doVideoSwap, value = {2}", GetType().Name,
                MethodBase.GetCurrentMethod().Name, value.ToString("X")));

            progressRing.IsActive = true;
            blockHandlers = true;
            gridContent.IsEnabled = false;

            BlackWhiteList.SetVCPValueForSpecialCase(VcpTypes.APPLE_VendorSpecific_Execute_PxP_Command, ref value, int.MinValue);
            ClassMessageBroker.Publish_SetVcp(VcpTypes.APPLE_VendorSpecific_Execute_PxP_Command, value);
            // A fixed 3-second wait comes before re-reading the operating point, which restarts
            // the read chain and refreshes the grid.
            await Task.Delay(3000);
            ClassMessageBroker.Publish_GetVcp(VcpTypes.APPLE_VendorSpecific_PowerKey_Operating_Point, 0, 0);

            // Re-enabled after the wait whatever the result of the command.
            gridContent.IsEnabled = true;
            blockHandlers = false;
            progressRing.IsActive = false;
        }
    }
}
