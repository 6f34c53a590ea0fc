/*
 * Shows one monitor input as a row with its default title and icon, an editable custom name, and a
 * USB upstream port choice. The owner calls setInput first, then InitSetting and InitUSBUpstream,
 * and later updateUSBUpstream. The row reports edits through onInputNameTextChangedEventHandler
 * and onUSBSelectionChangedEventHandler, and the owner reads the results back with getInputName
 * and getUSBUpstreamPort. UI updates are queued on the application dispatcher. blockHandlers is
 * raised around each change made by code, so that the change is not taken as user input.
 * sUserInputName holds only the custom name; the default name is shown in the text box only while
 * the custom name is empty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.CodeDom;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DalroVan;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.UISetting;
using DorreTia.Utility;
using BRANOVIO._0_UX.DorreTia.Utility;

namespace BRANOVIO._0_UX.UI.UIComponent
{
    /// <summary>
    /// Interaction logic for InputSelectInputGrid.xaml
    /// </summary>
    public partial class InputSelectInputGrid : UserControl
    {
        public int inputId { get; set; } = 0;
        public EventHandler onInputNameLostFocusEventHandler { get; set; }
        public EventHandler onUSBSelectionChangedEventHandler { get; set; }
        public EventHandler onInputNameTextChangedEventHandler { get; set; }
        /// <summary>
        /// Private copy of the ports offered for this input, made by InitUSBUpstream and checked by
        /// updateUSBUpstream. updateUSBUpstream reads it, so InitUSBUpstream must have run first.
        /// </summary>
        private List<USBUpstreamPort> USBUpstreamPortList { get; set; }
        /// <summary>
        /// Last known port. cbUSB_SelectionChanged compares against it so the event fires only on a
        /// real change.
        /// </summary>
        private USBUpstreamPort oldPort = USBUpstreamPort.None;
        private bool blockHandlers = false;
        /// <summary>
        /// The custom name only; an empty string means the default name applies.
        /// </summary>
        private string sUserInputName = "";

        public InputSelectInputGrid()
        {
            InitializeComponent();

        }


        // internal function
        internal void setInput(int inputId)
        {
            this.inputId = inputId;
            // The default name also selects the icon URI through MISC.getInputBitmapUriByName.
            string sInput_Name_Default = MISC.GetInputNameDefaultByInputID(inputId);

            title.Text = sInput_Name_Default;
            img.Source = new BitmapImage(MISC.getInputBitmapUriByName(sInput_Name_Default));

            #region by input id set input image size

            // Sets the icon size by input family. Inputs not listed here keep the size given in
            // the XAML.
            switch (inputId)
            {
                case (int)MonitorInput.DP1:
                case (int)MonitorInput.DP2:
                case (int)MonitorInput.DP3:
                case (int)MonitorInput.DP4:
                case (int)MonitorInput.DP5:
                case (int)MonitorInput.DP6:
                    img.Width = 28;
                    img.Height = 14;
                    break;
                case (int)MonitorInput.HDMI1:
                case (int)MonitorInput.HDMI3:
                case (int)MonitorInput.MINIDP:

                    img.Width = 58;
                    img.Height = 19;
                    break;
                case (int)MonitorInput.HDMI2:
                case (int)MonitorInput.MHL:
                case (int)MonitorInput.USBC1:
                case (int)MonitorInput.USBC2:
                    img.Width = 58;
                    img.Height = 16;
                    break;
                case (int)MonitorInput.VGA:
                case (int)MonitorInput.USBC1_ALT:
                case (int)MonitorInput.USBC3:
                    img.Width = 26;
                    img.Height = 18;
                    break;
            }
            #endregion by input id set input image size

        }

        internal void InitSetting(InputSelectSetting setting)
        {

            // On a failed lookup, TryGetValue leaves the out value null, so it is reset to "" to
            // keep the Length checks elsewhere valid.
            if (!setting.InputName.TryGetValue(inputId, out sUserInputName))
            {
                sUserInputName = "";
            }

            string sDefault = MISC.GetInputNameDefaultByInputID(inputId);


            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                blockHandlers = true;
                // Tag keeps the default name on the text box.
                tbInput.Tag = sDefault;

                // Example: a stored name "Laptop" is shown as is; with no stored name, the default
                // returned for this input is shown instead.
                tbInput.Text = (sUserInputName.Length > 0) ? (sUserInputName) : sDefault;
                blockHandlers = false;
            }));
        }

        internal void InitUSBUpstream(List<USBUpstreamPort> USBUpstreamPortList)
        {
            this.USBUpstreamPortList = new List<USBUpstreamPort>(USBUpstreamPortList);

            try
            {
                Dictionary<USBUpstreamPort, string> dicUSBUpstream = new Dictionary<USBUpstreamPort, string>();
                foreach (USBUpstreamPort enumUSB in USBUpstreamPortList)
                {
                    // The name table is indexed by the enum's integer value, so each port's value
                    // must fall within that table.
                    string sUSB = InputSelectStructure.GetUSBUpstreamNameDefault()[(int)enumUSB];
                    dicUSBUpstream[enumUSB] = sUSB;
                }

              
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    blockHandlers = true;
                    // The combo box is bound to the dictionary. The Key holds the USBUpstreamPort
                    // that is selected, and the Value holds the name that is shown.
                    cbUSB.ItemsSource = dicUSBUpstream;
                    cbUSB.SelectedValuePath = "Key";
                    cbUSB.DisplayMemberPath = "Value";

                    // Any selection that survives rebinding becomes the baseline for change
                    // detection.
                    if (cbUSB.SelectedValue!=null)
                    {
                        oldPort  = (USBUpstreamPort)(cbUSB.SelectedValue);
                    }

                    // Count here reads the method parameter, which shadows the property of the
                    // same name; with no ports, the combo box is hidden.
                    if (USBUpstreamPortList.Count > 0)
                    {

                        // For the RF and RJ45 input modes, inputId is read as INPUT_MODE and the
                        // port choice is shown but disabled.
                        if ((INPUT_MODE.RF == (INPUT_MODE)inputId)
                             || (INPUT_MODE.RJ45_2 == (INPUT_MODE)inputId)
                             || (INPUT_MODE.RJ45_3 == (INPUT_MODE)inputId)
                             || (INPUT_MODE.RJ45_4 == (INPUT_MODE)inputId)
                             || (INPUT_MODE.RJ45_Main == (INPUT_MODE)inputId)
                             || (INPUT_MODE.RJ45_Sub == (INPUT_MODE)inputId))
                        {
                            cbUSB.IsEnabled = false;
                        }
                        else
                        {
                            cbUSB.IsEnabled = true;
                        }


                        cbUSB.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        cbUSB.Visibility = Visibility.Collapsed;
                    }
                    blockHandlers = false;
                }));
            }
            catch (Exception e)
            {
                // The catch covers building the dictionary and queuing the work. The queued lambda
                // runs later on the dispatcher, outside this try.
                Logger.LogLine(LogLevel.Error, string.Format("{0} {1} exception, e = {2}", this.GetType().Name, MethodBase.GetCurrentMethod().Name, e.Message));

            }

           
        }

        internal string getInputName()
        {
            return sUserInputName;
        }

        internal void updateUSBUpstream(Dictionary<int, USBUpstreamPort> dicInput_USBPort)
        {
            USBUpstreamPort USBPort;
            // Applies the mapped port only when this input has an entry and the port is in the
            // offered list; otherwise the current selection stays.
            if (dicInput_USBPort.TryGetValue(inputId, out USBPort) && USBUpstreamPortList.Contains(USBPort))
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    blockHandlers = true;
                    // The handler is detached and blockHandlers is set. Updating oldPort as well
                    // means the next user change is compared against the port set here.
                    cbUSB.SelectionChanged -= cbUSB_SelectionChanged;
                    cbUSB.SelectedValue = USBPort;
                    oldPort = USBPort;


                    cbUSB.SelectionChanged += cbUSB_SelectionChanged;
                    blockHandlers = false;
                }));

            }
        }

        internal USBUpstreamPort getUSBUpstreamPort()
        {
            // Unboxes the selected Key; this needs the combo box to have a selection.
            return (USBUpstreamPort)cbUSB.SelectedValue;
        }

        // event function
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            init();
        }

        // private function
        private void init()
        {
            initUIComponent();
        }

        private void initUIComponent()
        {
            MISC _misc = new MISC();
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                   // With USB upstream support, the two grid columns get widths of 45 and 183.
                   // Without it, both widths are 0, which hides the port column.
                   if (_misc.isMonitorSupportUSBUpStream())
                   {
                       GeneralInputGrid3.Width = new GridLength(45);
                       GeneralInputGrid4.Width = new GridLength(183);
                   }
                   else
                   {
                       GeneralInputGrid3.Width = new GridLength(0);
                       GeneralInputGrid4.Width = new GridLength(0);
                   }
                tbInput.Visibility = Visibility.Visible;     
            }));

        }

        #region UIComponent dependency property
        private void tbInput_GotFocus(object sender, RoutedEventArgs e)
        {
            // On focus the box shows only the custom name, so the user edits that name rather than
            // the default text.
            tbInput.Text = sUserInputName;
        }
        private void tbInput_LostFocus(object sender, RoutedEventArgs e)
        {
            string sDefault = MISC.GetInputNameDefaultByInputID(inputId);
          
            // When no custom name was entered, the default is shown again; blockHandlers stops
            // TextChanged from storing it as the custom name.
            if (sUserInputName.Length == 0)
            {
                blockHandlers = true;
                tbInput.Text = sDefault;
                blockHandlers = false;
            }
        }

        private void cbUSB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selections made by code, and fires only when the port differs from oldPort.
            if (blockHandlers) return;

            if (sender is System.Windows.Controls.ComboBox)
            {
                System.Windows.Controls.ComboBox cb = sender as System.Windows.Controls.ComboBox;
                var newPost =(USBUpstreamPort)cb.SelectedValue;

                if (newPost!=oldPort) {

                    oldPort =(USBUpstreamPort)cb.SelectedValue;

                    onUSBSelectionChangedEventHandler?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        #endregion UIComponent dependency property

        // UIComponent function
        private void tbInput_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Text set by code, such as the default name, must not overwrite sUserInputName.
            if (blockHandlers) return;

            try
            {
                string sInput = tbInput.Text;
                // The filter reports through its return value whether it changed the text. Writing
                // the text back raises TextChanged again, and blockHandlers does not block that
                // second call.
                bool bReturn = MISCLibrary.FilterSpecialCharacter(ref sInput);
                if (bReturn) tbInput.Text = sInput;
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Error, "[InputSelectInputGrid] tbInput_TextChanged error:" +  ex.Message);
            }
            // Whatever the box holds after filtering becomes the custom name, including an empty
            // string when the user clears it.
            sUserInputName = tbInput.Text;

            onInputNameTextChangedEventHandler?.Invoke(this, EventArgs.Empty);
        }

        private void tbInput_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            string sDefault = MISC.GetInputNameDefaultByInputID(inputId);

            // Same restore as tbInput_LostFocus, so the default reappears even when only keyboard
            // focus leaves the box.
            if (sUserInputName.Length == 0)
            {
                blockHandlers = true;
                tbInput.Text = sDefault;
                blockHandlers = false;
            }
        }

        private void cbUSB_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter toggles the port drop-down and keeps focus on the combo box, as in the hotkey
            // grid.
            if (e.Key == Key.Enter)
            {
                if (!cbUSB.IsDropDownOpen)
                {
                    cbUSB.IsDropDownOpen = true;
                    cbUSB.Focus();
                }
                else
                {
                    cbUSB.IsDropDownOpen = false;
                    cbUSB.Focus();
                }
            }
        }
    }
}
