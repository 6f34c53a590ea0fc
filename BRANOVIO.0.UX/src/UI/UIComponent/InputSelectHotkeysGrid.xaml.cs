/*
 * Presents one hotkey slot as a combo box of monitor inputs and saves the input the user picks for
 * that slot. The owner calls setInput with the slot index and the supported input IDs before the
 * control loads, and calls InitSetting to take the slot's hotkey from the setting. On Loaded, the
 * list is built from the current monitor's InputSelectSetting, found through getSetting, and bound
 * on the UI dispatcher. A user change to the selection is written back through
 * HotkeySetting.SavePreferenceInputInput. Changes made by code are kept out of that path by
 * blockHandlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using DDMExtension.DDMHandler;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.UISetting;
using DorreTia.Utility;
using BRANOVIO._0_UX.DorreTia.Utility;

namespace BRANOVIO._0_UX.UI.UIComponent
{
    /// <summary>
    /// Interaction logic for InputSelectHotkeysGrid.xaml
    /// </summary>
    public partial class InputSelectHotkeysGrid : UserControl
    {
        /// <summary>
        /// Slot position, used as the index into both hkInput and inputIDHotkey of the hotkey
        /// setting.
        /// </summary>
        public int index { get; set; }
        /// <summary>
        /// Inputs the monitor supports. These must be set through setInput before Loaded, because
        /// initCbInput calls Contains on this list.
        /// </summary>
        public List<int> inputIDs { get; private set; }

        private HotkeyWinform hotkey { get; set; }
        private HotkeyWinform hotkeyback { get; set; }
        /// <summary>
        /// True while code sets the combo box, so cb_SelectionChanged does not save a selection the
        /// user never made.
        /// </summary>
        private bool blockHandlers = false;
        public InputSelectHotkeysGrid()
        {
            InitializeComponent();
        }

        #region UIComponent Function
        // event function
        private void on_Loaded(object sender, RoutedEventArgs e)
        {
            initUIComponent();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        // internal function
        internal void setInput(int index, List<int> inputIds)
        {
            this.index = index;

            this.inputIDs = inputIds;
        }

        internal void InitSetting(InputSelectSetting setting)
        {
            // Both fields take the same object from the setting; getHotkey returns null until this
            // runs.
            hotkeyback = hotkey = setting.hotkeySetting.hkInput[index];

            initHotkeyText();
        }

        internal void initHotkeyText()
        {
        }

        internal HotkeyWinform getHotkey()
        {
            return hotkey;
        }

        // private function
        private void initUIComponent()
        {
            initCbInput();
        }

        private async void initCbInput()
        {
            InputSelectSetting setting = getSetting();
            // Without a current monitor setting, the combo box is left unbound.
            if (setting == null) return;

            List<int> lsInputListSortedByHotkeys = InputSelectStructure.getSupportInputListSortedByHotkeys(this.inputIDs);


            List<InputIDNameMapping> lsIDName = new List<InputIDNameMapping>();
            InputIDNameMapping idName = new InputIDNameMapping();
            //Disable inputID for "NO" item
            idName.inputID = -1;
            idName.displayName = "";
            lsIDName.Add(idName);
            foreach (int inputID in lsInputListSortedByHotkeys)
            {
                string sInputNameCustom = setting.getDisplayInputName(inputID);

                idName = new InputIDNameMapping();
                idName.inputID = inputID;
                idName.displayName = sInputNameCustom;

                lsIDName.Add(idName);
            }

            int selectInputID = 0;
            // The saved input for this slot is selected only when it is still in inputIDs.
            // Otherwise the selected value is 0. For example, a saved ID of 17 that is absent from
            // inputIDs gives 0.
            int settingInputID = setting.hotkeySetting.inputIDHotkey[index];

            if (inputIDs.Contains(setting.hotkeySetting.inputIDHotkey[index]))
            {
                selectInputID = settingInputID;
            }

            // Awaiting the dispatcher operation runs the binding on the UI thread. The method
            // returns to its caller at this point and resumes when the operation completes.
            await Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                blockHandlers = true;
                cbInput.ItemsSource = lsIDName;
                cbInput.SelectedValuePath = "inputID";
                cbInput.DisplayMemberPath = "displayName";
                cbInput.SelectedValue = selectInputID;

                // The combo box follows the enabled state of the user control.
                cbInput.IsEnabled = IsEnabled;
                blockHandlers = false;
              }));
        }
        private void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (blockHandlers) return;
            e.Handled = true;
            // Reads the inputID of the selected InputIDNameMapping, because SelectedValuePath is
            // "inputID". For the blank entry this is -1.
            int selectedSource = (int)cbInput.SelectedValue;

            HotkeySetting hotkeySetting = getSetting()?.hotkeySetting;
            // The null-conditional operators skip the save when no setting is found. The slot's
            // current hotkey is passed along with the new input.
            hotkeySetting?.SavePreferenceInputInput(index, selectedSource, hotkeySetting.hkInput[index]);
        }

        private InputSelectSetting getSetting()
        {
            // Returns null unless a DDMHandler instance exists, it has at least one monitor, and
            // its current index lies within the monitor array.
            InputSelectSetting setting = null;
            DDMHandler dH = DDMHandler.GetInstance();

            if (dH != null)
            {
                MonitorInfo[] monitorInfos = dH.monitorInfos;
                if (monitorInfos != null && monitorInfos.Length != 0)
                {
                    int index = dH.iCurrMonitorIndex;
                    if (index >= 0 && index < monitorInfos.Length)
                    {
                        MonitorInfo monitorInfo = monitorInfos[index];
                        setting = ClassInputSelect.GetInstance()?.GetInputSelectSetting(monitorInfo);
                    }
                }
            }
            return setting;
        }

        private void cbInput_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter toggles the drop-down and keeps focus on the combo box, so the list can be
            // opened and closed from the keyboard.
            if (e.Key == Key.Enter)
            {
                if (!cbInput.IsDropDownOpen)
                {
                    cbInput.IsDropDownOpen = true;
                    cbInput.Focus();
                }
                else
                {
                    cbInput.IsDropDownOpen = false;
                    cbInput.Focus();
                }
            }
        }
    }
}
