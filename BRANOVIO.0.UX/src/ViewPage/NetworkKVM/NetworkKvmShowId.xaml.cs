/*
 * Shows a small window with a one-based PC number near the bottom-left corner of a chosen monitor,
 * then hides it three seconds later. Callers set the PC and monitor indexes before the window
 * loads. SetMonId also starts the one-shot hide timer. Window_Loaded reads both fields to fill the
 * text box and place the window.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Timers;
using DorreTia;
using DorreTia.Monitor;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM
{
    /// <summary>
    /// Interaction logic for NetworkKvmShowId.xaml
    /// </summary>
    public partial class NetworkKvmShowId : Window
    {
        /// <summary>
        /// One-shot timer created in SetMonId. Its Elapsed handler runs on a thread-pool thread, so
        /// the hide is passed to the UI dispatcher instead of touching the window directly.
        /// </summary>
        private System.Timers.Timer _showIdentifyTimer;
        public int pcId = 2;
        public int monId = 0;

        public NetworkKvmShowId()
        {
            InitializeComponent();
        }

        public void SetPcId(int id)
        {
            // Stores the index plus one, so index 0 is displayed as 1.
            this.pcId = id + 1;
        }

        public void SetMonId(int id)
        {
            // A negative index is ignored and the previous monitor index, initially 0, is kept;
            // the hide timer is started either way.
            if(id >= 0)
                this.monId = id;

            _showIdentifyTimer = new System.Timers.Timer(3000);
            _showIdentifyTimer.AutoReset = false;
            _showIdentifyTimer.Elapsed += (o, e) =>
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Hide();
                }), System.Windows.Threading.DispatcherPriority.Normal);
            };

            _showIdentifyTimer.Start();
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TextBoxId.Text = pcId.ToString();

            try
            {
                DEVMODE[] screenList = ClassMonitorControllerBase.ALLScreens.ToArray();
                int screenCount = ClassMonitorControllerBase.ALLScreens.ToArray().Length;
                ClassMonitorControllerBase.MonitorInfoEx[] monitorHandles = ClassMonitorControllerBase.GetInstance().MonitorHandle_info.ToArray();

                // Leaves the window where it is when the index has no matching screen; for
                // example, monId 2 with two screens gives 3 > 2.
                if (this.monId + 1 > screenCount)
                {
                    return;
                }

                int monLeft = monitorHandles[this.monId].rcMonitor.left;
                int monRight = monitorHandles[this.monId].rcMonitor.right;
                int monTop = monitorHandles[this.monId].rcMonitor.top;
                int monBottom = monitorHandles[this.monId].rcMonitor.bottom;
                int monWidth = monRight - monLeft;
                int monHeight = monBottom - monTop;

                // Puts the left edge 100 units in from the monitor's left and the bottom edge 100
                // units above the monitor's bottom; for example, bottom 1080 with Height 200 gives
                // Top 780.
                this.Left = monLeft + 100;
                this.Top = monBottom - 100 - this.Height;
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[Exception in LogUnhandledException]" + ex.ToString());
            }
        }
    }
}
