/*
 * Shows the recent network KVM clusters reported by the shared SKvmControl as a list of rows, and
 * lets the user rename, remove, and toggle auto-connect and content transfer for each cluster.
 * Each row is a NetworkKvmManageClusterViewModel rebuilt by UpdateList when the page loads and
 * whenever the control raises MultiDisplayRecentClusterUpdated while the page is loaded. Renaming
 * is inline, and a new edit can start only while no other row is tracked as editing, using the
 * page fields _hasRowEditing and _editingRowModel. An edit is committed on Enter, on focus loss or
 * on clicking another name, and is discarded on Escape; empty and duplicate names are rejected
 * before SetClusterName is called. The list is filled only when GetSetting resolves a
 * NetworkKvmSetting for the current monitor.
 */
using BRANOVIO._0_UX.UI.UIComponent.NetworkKVM;
using DDMextension.SeamlessKVM;
using DDMextension.Utility;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.UISetting;
using DorreTia.Utility;
using SeamlessKVM;
using SeamlessKVM.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM
{
    /// <summary>
    /// Interaction logic for NetworkKvmManageClusterPage.xaml
    /// </summary>
    public partial class NetworkKvmManageClusterPage : Page
    {
        /// <summary>
        /// _hasRowEditing and _editingRowModel are set together in StartEditName and cleared
        /// together only in StopEditName, and only when StopEditName receives the tracked model.
        /// </summary>
        private bool _hasRowEditing = false;
        private NetworkKvmManageClusterViewModel _editingRowModel = null;
        private SKvmControl _skvmControl;

        public NetworkKvmManageClusterPage()
        {
            InitializeComponent();
            // One shared control instance serves every cluster operation on this page; its update
            // event is subscribed in Page_Loaded.
            _skvmControl = SKvmControl.GetInstance();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Centers the dialog over the host window using their Width and Height; with window Left
        /// 100 and Width 800 and dialog Width 400, Left becomes 100 + 400 - 200 = 300. The page
        /// must be hosted in a window for GetWindow to return one.
        /// </summary>
        private void CenterDialog(Window dialog)
        {
            Window window = Window.GetWindow(this);
            dialog.Left = window.Left + window.Width / 2 - dialog.Width / 2;
            dialog.Top = window.Top + window.Height / 2 - dialog.Height / 2;
            dialog.Topmost = true;
        }

        /// <summary>
        /// Removal happens only after the yes/no dialog; only an explicit false result returns
        /// early, so a null result continues to the removal call.
        /// </summary>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            SKvmYesNoDialog dialog = new SKvmYesNoDialog();
            dialog.Description = this.FindResource("NetworkKvmManageDeleteClusterMessage") as string;

            CenterDialog(dialog);
            bool? result = dialog.ShowDialog();
            if (result == false)
                return;
            _skvmControl.RemoveClusterWithId(GetViewModel(sender).ClusterId);
        }

        /// <summary>
        /// Closes the whole hosting window, not just this page.
        /// </summary>
        private void Close()
        {
            Window window = Window.GetWindow(this);

            window.Close();
        }

        /// <summary>
        /// Hovering a name shows its icon buttons; the view model setter keeps them shown for the
        /// top row.
        /// </summary>
        private void NameColumn_MouseEnter(object sender, MouseEventArgs e)
        {
            GetViewModel(sender).ShowIconButton = true;
        }

        /// <summary>
        /// Returns null when the sender is not a FrameworkElement or its DataContext is not a row
        /// view model.
        /// </summary>
        private static NetworkKvmManageClusterViewModel GetViewModel(object view)
        {
            FrameworkElement element = view as FrameworkElement;
            NetworkKvmManageClusterViewModel model = element?.DataContext as NetworkKvmManageClusterViewModel;
            return model;
        }

        private void NameColumn_MouseLeave(object sender, MouseEventArgs e)
        {
            GetViewModel(sender).ShowIconButton = false;
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            TryStartEditName(sender);
        }

        /// <summary>
        /// Any open edit is committed first so clicking another name switches rows; if that commit
        /// fails validation, the edit stays open and TryStartEditName does nothing.
        /// </summary>
        private void NameLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_editingRowModel != null)
                TryApplyName(_editingRowModel);
            TryStartEditName(sender);
        }

        private void TryStartEditName(object sender)
        {
            if (!_hasRowEditing)
                StartEditName(GetViewModel(sender));
        }

        /// <summary>
        /// Seeds the edit buffer with the current name so the text box starts from it, and records
        /// this row as the single editing row.
        /// </summary>
        private void StartEditName(NetworkKvmManageClusterViewModel model)
        {
            model.EditingClusterName = model.ClusterName;
            model.IsEditing = true;
            _hasRowEditing = true;
            _editingRowModel = model;
        }

        /// <summary>
        /// Enter runs full validation; Escape ends editing and leaves ClusterName unchanged.
        /// </summary>
        private void NameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            var model = GetViewModel(sender);
            if (e.Key == Key.Enter)
            {
                TryApplyName(model);
            }
            else if (e.Key == Key.Escape)
            {
                StopEditName(model);
            }
        }

        /// <summary>
        /// Keeps EditingClusterName in step with every keystroke so TryApplyName validates the
        /// latest text.
        /// </summary>
        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                GetViewModel(sender).EditingClusterName = textBox.Text;
            }
        }
        /// <summary>
        /// Checks against the control's current cluster list, skipping the entry with the same
        /// ClusterId so a cluster never clashes with itself. string.Equals is ordinal and
        /// case-sensitive, so "Office" and "office" are not duplicates. A null list counts as no
        /// duplicate.
        /// </summary>
        private bool duplicateClusterNameFound(NetworkKvmManageClusterViewModel model, string EditingClusterName)
        {
            List<SkvmRecentCluster> clusters = _skvmControl.GetRecentClusters();
            if (clusters != null)
            {
                foreach (SkvmRecentCluster cluster in clusters)
                {
                    if (!string.Equals(model.ClusterId, cluster.ClusterId) && string.Equals(EditingClusterName, cluster.ClusterName))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the checkbox state straight to the control for this cluster; an indeterminate
        /// (null) state is sent as false.
        /// </summary>
        private void checkAllowContenTransfer_onCheckChanged(object sender, RoutedEventArgs e)
        {
            NetworkKvmManageClusterViewModel model = GetViewModel(sender);
            CheckBox uiCheck = sender as CheckBox;
            if (uiCheck != null)
            {
                bool bCheck = uiCheck.IsChecked ?? false;
                _skvmControl.SetContentTransferEnabled(bCheck, model.ClusterId);
            }
        }
        private void checkAutoConnect_onCheckChanged(object sender, RoutedEventArgs e)
        {
            NetworkKvmManageClusterViewModel model = GetViewModel(sender);
            CheckBox uiCheck = sender as CheckBox;
            if (uiCheck != null)
            {
                bool bCheck = uiCheck.IsChecked ?? false;
                _skvmControl.SetAutoConnectEnabled(bCheck, model.ClusterId);
            }
        }

        /// <summary>
        /// Runs its checks in order: not editing does nothing, so a LostFocus after Enter or Escape
        /// is harmless; blank text shows an error and keeps editing; an unchanged name just ends
        /// editing; a duplicate shows an error; otherwise the name is saved. Renaming "Desk" to
        /// "Lab" when another cluster is already named "Lab" stops at the duplicate check.
        /// </summary>
        private void TryApplyName(NetworkKvmManageClusterViewModel model)
        {
            if (!model.IsEditing)
                return;
            if (string.IsNullOrWhiteSpace(model.EditingClusterName))
            {
                model.Error = this.FindResource("NetworkKvmManageClusterEmptyNameError") as string;
                return;
            }
            else if (model.EditingClusterName == model.ClusterName)
            {
                StopEditName(model);
                return;
            }
            else if (duplicateClusterNameFound(model,model.EditingClusterName))
            {
                model.Error = this.FindResource("NetworkKvmManageClusterDuplicateNameError") as string;
                return;
            }
            else
            {
                // The row is updated before the control call so the new name shows right away.
                model.ClusterName = model.EditingClusterName;
                StopEditName(model);
                _skvmControl.SetClusterName(model.ClusterName, model.ClusterId);
            }

        }

        /// <summary>
        /// Clears any validation message; page-level tracking is reset only when this row is the
        /// one being tracked.
        /// </summary>
        private void StopEditName(NetworkKvmManageClusterViewModel model)
        {
            model.Error = string.Empty;
            model.IsEditing = false;
            if (_editingRowModel == model)
            {
                _editingRowModel = null;
                _hasRowEditing = false;
            }
        }

        /// <summary>
        /// Losing focus commits the edit, so clicking elsewhere saves a valid name or leaves the
        /// error showing.
        /// </summary>
        private void NameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TryApplyName(GetViewModel(sender));
        }

        /// <summary>
        /// Converts the current monitor info from DDMSKvmSystemManager into a MonitorInfo and looks
        /// up its network KVM setting. It returns null, after logging a warning, when the
        /// conversion fails, the result is null, or any exception is thrown.
        /// </summary>
        private NetworkKvmSetting GetSetting()
        {
            try
            {
                MonitorInfoFormatUtil formatUtil = new MonitorInfoFormatUtil();
                MonitorInfo displayDeviceInfo;
                if (!formatUtil.ToMonitorInfo(DDMSKvmSystemManager.GetInstance()?.CurrentMonitorInfo, out displayDeviceInfo))
                {
                    Logger.LogLine($"[NetworkKvmManageClusterPage] ToMonitorInfo fail", LogLevel.Warning);
                    return null;
                }

                if (displayDeviceInfo == null)
                {
                    Logger.LogLine($"[NetworkKvmManageClusterPage] null info", LogLevel.Warning);
                    return null;
                }

                return ClassNetworkKvmSetting.GetInstance().GetNetworkKvmSetting(displayDeviceInfo);
            }
            catch (Exception ex)
            {
                Logger.LogLine($"[NetworkKvmManageClusterPage] GetSetting ex={ex}", LogLevel.Warning);
            }

            return null;
        }


        /// <summary>
        /// Builds one row per recent cluster. Each row's feature flags are true unless a client
        /// reports the feature as false, so a cluster with no clients gets true. Clients with
        /// AutoConnectFeature values true and false give AutoConnectFeature false.
        /// </summary>
        private void UpdateList()
        {
            // Returns without touching the list when no setting is found for the current monitor.
            NetworkKvmSetting setting = GetSetting();
            if (setting == null)
                return;
            List<NetworkKvmManageClusterViewModel> items = new List<NetworkKvmManageClusterViewModel>();
            List<SkvmRecentCluster> clusters = _skvmControl.GetRecentClusters();
            NetworkKvmManageClusterViewModel model;
            foreach (SkvmRecentCluster cluster in clusters)
            {
                bool autoConnect = true;
                bool autoShare = true;
                foreach (var client in cluster.RecentClusterClients)
                {
                    if (client.AutoConnectFeature == false)
                    {
                        autoConnect = false;
                    }
                    if (client.ContentTransferFeature == false)
                    {
                        autoShare = false;
                    }
                }
                model = new NetworkKvmManageClusterViewModel
                {
                    ClusterId = cluster.ClusterId, 
                    ClusterName = cluster.ClusterName,
                    AutoConnect = cluster.AutoConnect,
                    AutoConnectFeature = autoConnect,
                    AllowContentCluster = cluster.ContentTransfer,
                    AllowContentClusterFeature = autoShare
                };
                // Only the first cluster is marked IsTop; after this point every ShowIconButton
                // assignment on that row stores true.
                if (items.Count == 0)
                    model.IsTop = true;
                items.Add(model);
            }
            // The new list is assigned through the page's dispatcher so ItemsSource is set on the
            // UI thread; every row is a fresh view model.
            this.Dispatcher.BeginInvoke(
                () =>
                {
                    ManageClusterList.ItemsSource = items;
                },
                DispatcherPriority.Normal);
        }

        /// <summary>
        /// Subscribing here and unsubscribing in Page_Unloaded limits updates to the time the page
        /// is shown.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _skvmControl.MultiDisplayRecentClusterUpdated += SKvm_RecentClusterUpdated;
            UpdateList();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            _skvmControl.MultiDisplayRecentClusterUpdated -= SKvm_RecentClusterUpdated;
        }

        /// <summary>
        /// Returns early when no setting is found for the current monitor, as UpdateList does.
        /// </summary>
        private void SKvm_RecentClusterUpdated(object sender, List<SkvmRecentCluster> mdrecentclusters)
        {
            NetworkKvmSetting setting = GetSetting();
            if (setting == null)
                return;
            List<RecentCluster> clusters = new List<RecentCluster>();
            foreach (SkvmRecentCluster recentCluster in mdrecentclusters)
            {
                RecentCluster cluster = new RecentCluster(recentCluster.ClusterId, recentCluster.ClusterName, recentCluster.AutoConnect,
                    recentCluster.ContentTransfer, recentCluster.ClusterTimestamp, recentCluster.ClusterPreferMonitor);
                foreach (var client in recentCluster.RecentClusterClients)
                {
                    RecentClusterClient recentClient = new RecentClusterClient(client.ClientId, client.SystemClientId,
                        client.ClientName, client.Ip, client.OS, client.InputSource, client.Position, client.MonitorAmount,
                        client.AutoConnectFeature, client.ContentTransferFeature);
                    cluster.RecentClusterClients.Add(recentClient);
                }
                clusters.Add(cluster);
            }
            // The rows are rebuilt from _skvmControl.GetRecentClusters() inside UpdateList.
            UpdateList();
        }
    }

    /// <summary>
    /// Bindable row state. Only ClusterName, EditingClusterName, Error, ShowIconButton and
    /// IsEditing raise PropertyChanged. The other properties are plain auto-properties set when the
    /// row is built, so later changes to them do not refresh bindings.
    /// </summary>
    public class NetworkKvmManageClusterViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string ClusterId { get; set; }
        public bool AutoConnect { get; set; }
        public bool AutoConnectFeature { get; set; }
        public bool AllowContentCluster { get; set; }
        public bool AllowContentClusterFeature { get; set; }
        public bool IsTop { get; set; } = false;
        public Brush BackgroundColor { get; set; }
        private string _clusterName = string.Empty;
        public string ClusterName {
            get
            {
                return _clusterName;
            }
            set
            {
                _clusterName = value;
                NotifyPropertyChanged("ClusterName");
            }
        }
        private string _editingClusterName = string.Empty;
        public string EditingClusterName
        {
            get { return _editingClusterName; }
            set { 
                _editingClusterName = value;
                NotifyPropertyChanged("EditingClusterName");
            }
        }
        private string _errorStr = string.Empty;
        public string Error
        {
            get { return _errorStr; }
            set { 
                _errorStr = value;
                NotifyPropertyChanged("Error");
            }
        }
        private bool _showIconButton = false;
        public bool ShowIconButton {
            get { return _showIconButton; }
            set { 
                // For the top row the stored value is always true, whatever is assigned.
                _showIconButton = IsTop ? true : value;
                NotifyPropertyChanged("ShowIconButton");
            }
        }
        private bool _isEditing = false;
        public bool IsEditing {
            get { return _isEditing; }
            set { 
                _isEditing = value;
                NotifyPropertyChanged("IsEditing");
            }
        }
        /// <summary>
        /// Callers pass the property name explicitly; the CallerMemberName default applies only
        /// when no name is given.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
