/*
 * Lays out up to four client item views and decides which client goes into which slot.
 * setAllclients hides every slot, then fills the slots either in single-display order or by each
 * client's MultipleDisplaysPosition, and counts the filled slots to switch the Add PC button on or
 * off. Drag enabling is passed through to every item, and Add PC clicks are passed on to
 * AddPCClick subscribers.
 */
using DorreTia;
using DorreTia.Utility;
using SeamlessKVM;
using SeamlessKVM.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM
{
    /// <summary>
    /// NetworkKvmClientListView.xaml 的互動邏輯
    /// </summary>
    public partial class NetworkKvmClientListView : UserControl
    {
        /// <summary>
        /// Raised with the button as sender on each Add PC click, before the hint setting is
        /// touched.
        /// </summary>
        public System.EventHandler AddPCClick;

        // Sub-items array to access them by index
        private NetworkKvmClientListItemView[] _items;

        public NetworkKvmClientListView()
        {
            InitializeComponent();

            // Slot index equals array index, so position 0 is Client1 and position 3 is Client4.
            _items = new NetworkKvmClientListItemView[] { Client1, Client2, Client3, Client4 };

            AddPCHintEnabled(DDMNetworkKVMSettings.isNetworkKVMHintShowed());
        }

        public void setAllclients(List<SKvmStatusForUi.Client> clients, int PxPmode, SKvmSetup setup)
        {
            foreach (var item in _items)
                item.Visibility = Visibility.Collapsed;
            var allClients = clients.ToList();
            int PCNumber = 0;
            if (setup == SKvmSetup.MultipleDisplays && PxPmode != 0)
            {
                // Each pass picks the remaining client with the smallest first single-display
                // position under 10 and removes it, so slots fill in ascending order; e.g.
                // positions 2, 0, 5 fill slots 0, 1, 2 and collapse slot 3. Ties keep the earlier
                // client, and clients at 10 or above are never shown.
                int sd = 10;
                SKvmStatusForUi.Client singleclient = null;
                for (int i = 0; i < 4; i++)
                {
                    sd = 10;
                    singleclient = null;
                    foreach (var client in allClients)
                    {
                        if (client.SingleDisplayPositions[0] < sd)
                        {
                            singleclient = client;
                            sd = client.SingleDisplayPositions[0];
                        }
                    }
                    var item = _items[i];
                    if (singleclient == null)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        allClients.Remove(singleclient);
                        item.ClientContextGrid.DataContext = singleclient;
                        item.SetNewClient(singleclient, i, PxPmode, setup);
                        Logger.LogLine(LogLevel.Debug, "[setclients_single] full window client.singleposition = " + i.ToString());
                        item.Visibility = Visibility.Visible;
                        PCNumber++;
                    }
                }
            }
            else
            {
                foreach (var client in clients)
                {
                    // Stops after four shown items or once the count of shown items reaches the
                    // client count; a negative position skips the client.
                    if (PCNumber == 4 || !(PCNumber < clients.Count))
                    {
                        break;
                    }
                    else if (client.MultipleDisplaysPosition < 0)
                    {
                        continue;
                    }

                    // MultipleDisplaysPosition indexes _items directly, so it must be 0 to 3.
                    var item = _items[client.MultipleDisplaysPosition];
                    item.ClientContextGrid.DataContext = client;
                    item.SetNewClient(client, client.MultipleDisplaysPosition, PxPmode, setup);
                    Logger.LogLine(LogLevel.Debug, "[SetClients_Single] Full window client.MultipleDisplaysPosition = " + client.MultipleDisplaysPosition.ToString());
                    item.Visibility = Visibility.Visible;
                    PCNumber++;
                }
            }
            // With all four slots filled, the list gets a left margin of 30 and Add PC is greyed
            // out.
            if (PCNumber == 4)
            {
                ClientListView.Margin = new System.Windows.Thickness(30, 0, 0, 0);
            }
            SetAddPCEnabled(PCNumber < 4);
        }

        private void SetAddPCEnabled(bool enabled)
        {
            AddPCButton.Visibility = enabled ? Visibility.Visible : Visibility.Collapsed;
            AddPCGrayButton.Visibility = enabled ? Visibility.Collapsed : Visibility.Visible;
            
            // Enabling clears the local foreground value so the style's color returns; disabling
            // paints the label #666666.
            if (enabled)
                AddPCText.ClearValue(TextBlock.ForegroundProperty);
            else
                AddPCText.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#666666"));
        }

        private void AddPCHintEnabled(bool enable)
        {
        }

        public void SetDragEnabled(bool enabled)
        {
            foreach (var item in _items)
                item.AllowDrag = enabled;
        }

        private void AddPCButton_Click(object sender, RoutedEventArgs e)
        {
            AddPCClick?.Invoke(sender, e);
            // The hint flag is cleared only if it was set.
            if (DDMNetworkKVMSettings.isNetworkKVMHintShowed())
            {
                AddPCHintEnabled(false);
                DDMNetworkKVMSettings.setNetworkKVMHintShowed(false);
            }


        }
    }
}
