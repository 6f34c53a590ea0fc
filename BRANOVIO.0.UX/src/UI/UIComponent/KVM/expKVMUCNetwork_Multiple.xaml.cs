/*
 * Shows up to four network KVM client tiles in a row and a local IP address line, and refreshes
 * both whenever the SKvmControl singleton reports a status change. On load each tile gets its
 * index, the status handler is attached and the control is asked to update the UI. The handler
 * moves onto the UI dispatcher and rebuilds the tiles through SetClients. SetClients puts each
 * client in the tile at its position, picks a width and margin layout from the client count, and
 * with exactly two clients stores their IDs for the swap button. Whether the IP line is shown
 * depends on the network KVM enable and disable settings.
 */
using DorreTia;
using DorreTia.Communication;
using DorreTia.UISetting;
using BRANOVIO._0_UX.UI.UIComponent.NetworkKVM;
using DorreTia.Utility;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Net;

namespace BRANOVIO._0_UX.UI.UIComponent.KVM
{
    public partial class expKVMUCNetwork_Multiple : UserControl
    {
        private bool blockHandlers = false;
        /// <summary>
        /// Tiles in index order; a client's MultipleDisplaysPosition indexes this array directly,
        /// so positions map to tiles 0 to 3.
        /// </summary>
        private NetworkKvmMultipleDisplaysItemView[] _items;

        private SKvmControl _skvmControl;
        /// <summary>
        /// Holds the two client IDs from the latest update that had exactly two clients; the swap
        /// button reads them, and updates with any other count leave them unchanged.
        /// </summary>
        private string[] clientID = new string[2];

        internal delegate object onDelegateHandler(MessageObject mo);
        internal event onDelegateHandler onDelegate;
        public expKVMUCNetwork_Multiple()
        {

            InitializeComponent();
            _items = new NetworkKvmMultipleDisplaysItemView[4] { Item1, Item2, Item3, Item4 };
            
            _skvmControl = SKvmControl.GetInstance();
            // Detaching on Unloaded means a control that has been removed gets no more updates
            // from the shared singleton.
            Unloaded += (s, e) => _skvmControl.StatusUpdated -= SKvm_StatusUpdated;
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            blockHandlers = false;

            int i = 0;
            foreach (NetworkKvmMultipleDisplaysItemView item in _items)
            {
                // Position matches the array index, so Item1 is 0 and Item4 is 3.
                item.Position = i;
                i++;
            }
            // Subscribes on every Loaded and detaches on Unloaded, so the handler is attached at
            // most once.
            _skvmControl.StatusUpdated -= SKvm_StatusUpdated;
            _skvmControl.StatusUpdated += SKvm_StatusUpdated;
            _skvmControl.UpdateUI();

           LocalIPAddress_textblock();
        }
 
        private void SKvm_StatusUpdated(object sender, SKvmStatusForUi status)
        {
            // The work is posted to the application dispatcher because WPF elements can only be
            // changed on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetClients(status.Clients);
                LocalIPAddress_textblock();
            }), DispatcherPriority.Normal);
        }

        public void SetClients(List<SKvmStatusForUi.Client> clients)
        {
            // Every tile is hidden first, so a tile whose position no client holds stays collapsed
            // after this update.
            foreach (NetworkKvmMultipleDisplaysItemView item in _items)
                item.Visibility = Visibility.Collapsed;
            Item1.ClientAmount = clients.Count;
            Item2.ClientAmount = clients.Count;
            Item3.ClientAmount = clients.Count;
            Item4.ClientAmount = clients.Count;
            Item1.Expander = true;
            Item2.Expander = true;
            Item3.Expander = true;
            Item4.Expander = true;
            int c = 0;
            foreach (SKvmStatusForUi.Client client in clients)
            {
                int position = client.MultipleDisplaysPosition;
                // A client that fails the position check is skipped and takes no swap slot,
                // because c only advances for clients that are shown.
                if (!SeamlessKVM.Utils.CommonUtils.IsValidPosition(position))
                    continue;
                NetworkKvmMultipleDisplaysItemView item = _items[position];
                item.SetClient(client);
                item.Visibility = Visibility.Visible;
                // Example: if the list holds clients at positions 1 and 0 in that order, clientID
                // becomes the position-1 ID then the position-0 ID, and Swap gets them in that
                // order.
                if (clients.Count == 2)
                {
                    clientID[c] = client.Id;
                    c++;
                }

            }


            // Restores the two-tile widths and spacing before the count-specific layouts below
            // change them; Item3 and Item4 keep their last width and margin.
            ResetItemWidthMargin();






            // With 0 or 1 client the swap button is hidden and the text keeps whatever a previous
            // update left.
            if (clients.Count == 2)
            {
                btnSwapScreen.Visibility = Visibility.Visible;
                expKVMNetworkMultipleText.Visibility = Visibility.Collapsed;
            }

            else if (clients.Count == 3)
            {
                Set3ItemWidthMargin();
                btnSwapScreen.Visibility = Visibility.Collapsed;
                expKVMNetworkMultipleText.Visibility = Visibility.Visible;
            }

            else if (clients.Count > 3)
            {
                // Four or more clients shrink every tile to 140 so all four fit; three clients
                // keep 192 with 10 spacing.
                Set4ItemWidthMargin();
                btnSwapScreen.Visibility = Visibility.Collapsed;
                expKVMNetworkMultipleText.Visibility = Visibility.Visible;
            }

            else
            {
                btnSwapScreen.Visibility = Visibility.Collapsed;
            }
        }

        private void ResetItemWidthMargin()
        {
            Item1.Width = 192;
            Item2.Width = 192;
            Item2.Margin = new Thickness(30, 0, 0, 0);
        }
        private void Set3ItemWidthMargin()
        {
            Item1.Width = Item2.Width = Item3.Width = 192;
            Item2.Margin = new Thickness(10, 0, 0, 0);
            Item3.Margin = new Thickness(10, 0, 0, 0);
        }

        private void Set4ItemWidthMargin()
        {
            Item1.Width = Item2.Width = Item3.Width = Item4.Width = 140;
            Item2.Margin = new Thickness(10, 0, 0, 0);
            Item3.Margin = new Thickness(10, 0, 0, 0);
            Item4.Margin = new Thickness(10, 0, 0, 0);
        }
        private void btnSwapScreen_Click(object sender, RoutedEventArgs e)
        {
            // Uses the IDs saved by the last two-client update; the button is visible only in that
            // case.
            _skvmControl.Swap(clientID[0], clientID[1]);
        }


        private void LocalIPAddress_textblock()
        {
            // The IP line is filled only when the enable check passes and the disable check fails;
            // when both pass, the text and its visibility stay as they were.
            if (DDMNetworkKVMSettings.isNetworkKVMEnable())
            {
                if (!DDMNetworkKVMSettings.isNetworkKVMDisable())
                {
                    string ip = GetLocalIPAddress();
                    if (ip != null)
                    {
                        string textip = LanguageLibrary.FindResourceString("KVMPageMainNetwork5");
                        if (textip != null)
                        {
                            // The resource text contains an xxx placeholder, and each xxx is
                            // replaced by the address string.
                            textip = textip?.Replace("xxx", ip);
                            Setup_IPAddress.Text = textip;
                        }
                    }
                    else
                    {
                        // With no local address, a separate resource message is shown instead.
                        string textip = LanguageLibrary.FindResourceString("KVMPageMainNetwork6");
                        if (textip != null)
                        {
                            Setup_IPAddress.Text = textip;
                        }
                    }
                }
            }
            else
            {
                expIPBorder.Visibility = Visibility.Collapsed;
                Setup_IPAddress.Visibility = Visibility.Collapsed;
            }
        }


        // 获取本机的IP地址
        public static string GetLocalIPAddress()
        {
            // 获取本机网络列表
            List<NetworkItem> availableNetworks = NetworkUtils.GetInstance().GetAvailableNetworks();

            // With no available network the lookup is skipped and null is returned, which
            // LocalIPAddress_textblock shows as the no-address message.
            if (availableNetworks.Count > 0)
            {
                // 返回当前本机的IP地址
                IPAddress ip = SKvmControl.GetInstance().GetLocalClientIP();
                // The control may also report no address, and null is returned in that case too.
                return ip?.ToString();
            }
            else
            {
                return null;
            }

        }
    }
}
