/*
 * Shows up to four client slots (Item1 to Item4) for a multi-display layout. Page_Loaded numbers
 * the slots 0 to 3. SetClients then hides every slot and reveals only those that a client's
 * MultipleDisplaysPosition points to. GetSetting reads the current monitor from the DDMHandler
 * singleton to find its stored network KVM setting, and GetScanNetworkInterface uses that setting
 * to choose a network interface id.
 */
using DorreTia.Monitor;
using DorreTia.UISetting;
using BRANOVIO._0_UX.ViewPage.NetworkKVM;
using ModernWpf.SampleApp.ControlPages;
using SeamlessKVM;
using SeamlessKVM.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM
{
    public partial class NetworkKvmMultipleDisplaysLayout : UserControl
    {
        /// <summary>
        /// The array index of each slot is its position, so the array order must match the
        /// numbering in Page_Loaded and the indexing in SetClients.
        /// </summary>
        private NetworkKvmMultipleDisplaysItemView[] _items;
        private SKvmControl _skvmControl;
        public EventHandler ClusterName;
        private spinnerContentDialog _waitingDialog = new spinnerContentDialog();

        public NetworkKvmMultipleDisplaysLayout()
        {
            InitializeComponent();
            _skvmControl = SKvmControl.GetInstance();
            // The order of this array decides the positions: Item1 is 0 and Item4 is 3.
            _items = new NetworkKvmMultipleDisplaysItemView[] { Item1, Item2, Item3, Item4 };
        }

        private NetworkKvmSetting GetSetting()
        {
            DDMExtension.DDMHandler.DDMHandler handler = DDMExtension.DDMHandler.DDMHandler.GetInstance();
            // Returns null when no monitors are known or no current monitor is chosen, which a
            // negative index marks.
            if (handler.monitorInfos == null || handler.monitorInfos.Length == 0 || handler.iCurrMonitorIndex < 0)
            {
                return null;
            }
            MonitorInfo monitorInfo = handler.monitorInfos[handler.iCurrMonitorIndex];
            if (monitorInfo == null)
            {
                return null;
            }
            return ClassNetworkKvmSetting.GetInstance().GetNetworkKvmSetting(monitorInfo);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Positions follow the array order, so Item3 gets 2.
            int position = 0;
            foreach (NetworkKvmMultipleDisplaysItemView item in _items)
            {
                item.Position = position;
                position++;
            }
            // Dispatcher.Invoke runs the change on the UI thread and waits for it. The spinner's
            // cancel button shows while this control is loaded, and Page_Unloaded collapses it
            // again.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                _waitingDialog.btnCancel_SpinnerDialog.Visibility = Visibility.Visible;
            }), DispatcherPriority.Normal);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                _waitingDialog.btnCancel_SpinnerDialog.Visibility = Visibility.Collapsed;
            }), DispatcherPriority.Normal);
        }

        public void SetClients(List<SeamlessKVM.Common.SKvmStatusForUi.Client> clients)
        {
            // Hides every slot first, so a slot filled by an earlier call stays hidden if no
            // client claims it now.
            foreach (NetworkKvmMultipleDisplaysItemView item in _items)
            {
                item.Visibility = Visibility.Collapsed;
            }
            // Every slot gets the total client count, not only the slots that are filled.
            Item1.ClientAmount = clients.Count;
            Item2.ClientAmount = clients.Count;
            Item3.ClientAmount = clients.Count;
            Item4.ClientAmount = clients.Count;
            Item1.Expander = false;
            Item2.Expander = false;
            Item3.Expander = false;
            Item4.Expander = false;
            foreach (SeamlessKVM.Common.SKvmStatusForUi.Client client in clients)
            {
                int position = client.MultipleDisplaysPosition;
                // Positions that CommonUtils.IsValidPosition rejects are skipped before they index
                // the four-slot array. If two clients share a position, SetClient is called again
                // on the same slot.
                if (!CommonUtils.IsValidPosition(position))
                {
                    continue;
                }
                NetworkKvmMultipleDisplaysItemView item = _items[position];
                item.SetClient(client);
                item.Visibility = Visibility.Visible;
            }
        }

        private void ManageClusterButton_Click(object sender, RoutedEventArgs e)
        {
            // Show opens the popup without waiting for it to close.
            PopupStyleWindow popupWindow = (PopupStyleWindow)BRANOVIO._0_UX.DorreTia.Utility.MISC.InitPopupStyleWindowForShowDialog();
            popupWindow.Content = new NetworkKvmManageClusterPage();
            popupWindow.Show();
        }

        private string GetScanNetworkInterface()
        {
            NetworkKvmSetting setting = GetSetting();
            if (setting == null)
            {
                return null;
            }
            List<NetworkItem> networks = NetworkUtils.GetInstance().GetAvailableNetworks();
            string scanInterfaceId = setting.ScanInterfaceId;
            string interfaceId = string.Empty;
            // With no available network there is nothing to choose, so the result is null.
            if (networks.Count == 0)
            {
                return null;
            }
            // A stored id is used only if it is still among the available networks.
            if (!string.IsNullOrEmpty(scanInterfaceId))
            {
                foreach (NetworkItem network in networks)
                {
                    if (network.Id.Equals(scanInterfaceId))
                    {
                        interfaceId = network.Id;
                        break;
                    }
                }
            }
            // Falls back to the first available network when no id is stored or the stored one is
            // gone. For example, a stored id of a removed adapter returns networks[0].Id.
            if (string.IsNullOrEmpty(interfaceId))
            {
                interfaceId = networks[0].Id;
            }
            return interfaceId;
        }
    }
}
