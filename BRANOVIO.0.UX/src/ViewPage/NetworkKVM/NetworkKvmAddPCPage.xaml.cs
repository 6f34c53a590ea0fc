/*
 * Code-behind for a page that finds PCs on the local network and adds them to the user's network
 * KVM cluster, either from a scan list or by a typed IP address. A scan runs through the shared
 * SKvmControl instance on the configured network interface, and ShowScanResult turns each report
 * into list models: current cluster members first, then other discovered PCs. Connecting runs on a
 * worker thread through ConnectIP, and the result code picks the item status, a localized warning,
 * a PIN entry window or a fresh scan. SetSetup must run before a scan, because StartScan does
 * nothing while the setup mode is neither SameMonitor nor DifferentMonitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using BRANOVIO._0_UX.DorreTia.Utility;
using BRANOVIO._0_UX.UI.UIComponent.NetworkKVM;
using BRANOVIO._0_UX.UIComponent;
using DDMextension;
using DDMextension.SeamlessKVM;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Monitor;
using DorreTia.UISetting;
using DDMExtension.DDMHandler;
using DDMextension.Utility;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Utils;
using BRANOVIO._0_UX.UI.UIComponent;
using Task = System.Threading.Tasks.Task;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM
{
	public partial class NetworkKvmAddPCPage : Page
	{
		/// <summary>
		/// Process-wide instance obtained in the constructor; scans, connects and cluster-name
		/// changes all go through it.
		/// </summary>
		private readonly SKvmControl _skvmControl;
		/// <summary>
		/// Scan mode. ConnectFoundListItem overwrites it from the chosen item, so any later scan
		/// reuses that item's mode.
		/// </summary>
		private SKvmSetup _setup = SKvmSetup.None;
		private string _networkInterfaceId = string.Empty;
		/// <summary>
		/// Cancels the running scan. It is replaced on every scan start and cancelled on unload.
		/// </summary>
		private CancellationTokenSource _scanCts;
		private string _searchText = string.Empty;

		/// <summary>
		/// Last text reported by the IP text box; OkButton_Click validates and parses this value,
		/// not the control itself.
		/// </summary>
		private string _IPAddressText = string.Empty;

		private string _clusterName = string.Empty;

		private PopupStyleWindow EnterPinPageWindow;
		private ChangeNetworkAdapterDialog changeNetworkAdapterDialog;
		private SKvmYesNoDialog skvmYesNoDialog;

		/// <summary>
		/// Toggled by EnterIPLink_Click. It is set when the dialog opens and is not cleared when
		/// the dialog closes, so the next click only clears it and returns.
		/// </summary>
		private bool _enterIPJustClicked = false;
		private bool _changeNetworkAdapterJustClicked = false;

		private IPAddress address;

		/// <summary>
		/// Passed to showWarning, which compares against 1: fromIP makes the placeholder take the
		/// typed IP text, and fromName makes it take getName.
		/// </summary>
		private int fromName = 0;
		private int fromIP = 1;

		private static ShowMsgDialog dialog;

		/// <summary>
		/// Name of the list item being connected, used as placeholder text in warnings raised from
		/// the list.
		/// </summary>
		private string getName = string.Empty;
		public NetworkKvmAddPCPage()
		{
			InitializeComponent();
			// CancelResume is called as soon as the page is built, before any scan or connect on
			// this page.
			_skvmControl = SeamlessKVM.SKvmControl.GetInstance();
			_skvmControl.CancelResume();
		}

		/// <summary>
		/// Must be called before StartScan. StartScan returns early for any mode other than
		/// SameMonitor or DifferentMonitor.
		/// </summary>
		public void SetSetup(SKvmSetup setup)
		{
			_setup = setup;
			ClusterNameGrid.Visibility = Visibility.Visible;
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			ClusterNameTB.ClusterNameChanged += ClusterNameTB_ClusterNameChanged;
			ClusterNameTB.ClusterNameEntered += ClusterNameTB_ClusterNameEntered;
			SearchBox.SearchTextChanged += SearchBox_TextChanged;
			IpAddressTextBox.IPTextChanged += IPTextBox_TextChanged;
			IpAddressTextBox.IPAddressEntered += IPTextBox_IPAddressEntered;
			// Only when a cluster already exists does the page prefill its name, listen for DDM
			// events and app deactivation, and hide the full UI form.
			if (String.IsNullOrWhiteSpace(_skvmControl.GetCurrentClusterName()))
			{
			}
			else
			{
				Application.Current.Dispatcher.BeginInvoke(new Action(() =>
				{
					ClusterNameTB.ClusterName = _skvmControl.GetCurrentClusterName();
				}), DispatcherPriority.Normal);

				DDMHandler.GetInstance().RecieveEvent += BasicRecieveEvent;
				Application.Current.Deactivated += Application_Deactivated;

				// SystemIdle priority defers hiding the form until the dispatcher has finished
				// higher-priority work, such as the page's own layout.
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(() =>
				{
					FormHandler.GetInstance().FullUIForm.Hide();
				}));
			}
		}

		/// <summary>
		/// Validates as the user types: an empty name shows the localized empty-name error, and any
		/// other text clears the error.
		/// </summary>
		private void ClusterNameTB_ClusterNameChanged(object sender, string e)
		{
			try
			{
				if (string.IsNullOrEmpty(e))
				{
					ClusterNameTB.ClusterNameError =
						ClusterNameErrorMessage(new SKvmException.EmptyClusterNameException());
				}
				else
				{
					ClusterNameTB.ClusterNameError = string.Empty;
				}
			}
			catch
			{

			}
		}
		/// <summary>
		/// Commits the typed name. SetCurrentClusterName can throw, and ClusterNameErrorMessage
		/// turns the exception into the message that the finally block shows; an empty message
		/// clears the error.
		/// </summary>
		private void ClusterNameTB_ClusterNameEntered(object sender, EventArgs e)
		{
			string errorMessage = string.Empty;
			try
			{
				_skvmControl.SetCurrentClusterName(ClusterNameTB.ClusterName);
				CloseButton.Focus();
				var cStatus = _skvmControl.GetStatus();
				// Updates the display names of listed cluster members to "Name (Cluster)" so they
				// match the committed cluster name.
				if (FoundList.ItemsSource is List<NetworkKvmAddPCItemModel> foundList)
				{
					foreach (var client in cStatus?.Clients ?? Enumerable.Empty<SKvmStatusForUi.Client>())
					{
						if (client.IsLocal) continue;
						var model =
							foundList.Find(x => !string.IsNullOrEmpty(x.ClinetId) && x.ClinetId.Equals(client.Id));
						if (model == null) continue;

						var sb = new StringBuilder();
						sb.Append(client.Name);
						if (!string.IsNullOrWhiteSpace(cStatus.ClusterName))
						{
							sb.Append($" ({cStatus.ClusterName})");
							model.ClusterName = "status.ClusterName";
						}
						model.Name = sb.ToString();
					}
					// The source is a plain List that does not raise change notifications, so
					// clearing and reassigning ItemsSource makes the list re-read the edited
					// models.
					FoundList.ItemsSource = null;
					FoundList.ItemsSource = foundList;
				}
			}
			catch (Exception exception)
			{
				errorMessage = ClusterNameErrorMessage(exception);
			}
			finally
			{
				ClusterNameTB.ClusterNameError = errorMessage;
			}
		}
		private void SearchBox_TextChanged(object sender, string text)
		{
			_searchText = text;
			// Refresh re-runs FoundListFilter against the new _searchText. The filter is attached
			// in ShowScanResult, so before the first result there is nothing to filter.
			CollectionViewSource.GetDefaultView(FoundList.ItemsSource)?.Refresh();
		}

		private void IPTextBox_TextChanged(object sender, string text)
		{
			_IPAddressText = text;
		}
		/// <summary>
		/// Pressing Enter in the IP box moves focus away first, so the box stops editing, then
		/// submits the address like the OK button.
		/// </summary>
		private void IPTextBox_IPAddressEntered(object sender, EventArgs e)
		{
			CloseButton.Focus();

			OkButton_Click(sender, null);
		}

		/// <summary>
		/// Cancels any running scan, removes the handlers added in Page_Loaded and closes open
		/// dialogs.
		/// </summary>
		private void Page_Unloaded(object sender, RoutedEventArgs e)
		{
			_scanCts?.Cancel();
			IpAddressTextBox.IPAddressEntered -= IPTextBox_IPAddressEntered;
			IpAddressTextBox.IPTextChanged -= IPTextBox_TextChanged;
			ClusterNameTB.ClusterNameEntered -= ClusterNameTB_ClusterNameEntered;
			ClusterNameTB.ClusterNameChanged -= ClusterNameTB_ClusterNameChanged;
			DDMHandler.GetInstance().RecieveEvent -= BasicRecieveEvent;
			Application.Current.Deactivated -= Application_Deactivated;
			CloseDialogs();
		}

		/// <summary>
		/// Marking the event handled stops WPF's default boundary feedback, which moves the window
		/// when a touch pan passes the edge of a scrollable area.
		/// </summary>
		private void OnManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
		{
			e.Handled = true;
		}

		private void Panel_MouseDown(object sender, MouseButtonEventArgs e)
		{
			unfocusTB();
		}
		/// <summary>
		/// Expects args.Value to be a dictionary whose "Job" entry is a TargetJob. A wrong shape
		/// raises a cast or key exception, which is caught and logged.
		/// </summary>
		private void BasicRecieveEvent(CommunityDataStruct args)
		{
			try
			{
				TargetJob job = (TargetJob)((Dictionary<string, object>)args.Value)["Job"];
				switch (job)
				{
					case TargetJob.Triggered:
					{
						unfocusTB();
						break;
					}
				}
			}
			catch (Exception e)
			{
				Logger.LogLine(LogLevel.Error, string.Format("{0} BasicRecieveEvent exception, e = {1}", base.GetType().Name, e.ToString()));
			}
		}
		private void Application_Deactivated(object sender, EventArgs e)
		{
			unfocusTB();
		}

		/// <summary>
		/// Text boxes lose focus by moving focus to the close button. This is queued on the
		/// dispatcher so it also works when called from non-UI event sources.
		/// </summary>
		private void unfocusTB()
		{
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
			{
				CloseButton.Focus();
			}));
		}

		#region Scan

		/// <summary>
		/// async void, so callers cannot await it. A newer call cancels the previous scan's token
		/// before starting its own.
		/// </summary>
		public async void StartScan()
		{
			if (_setup == SKvmSetup.None)
			{
				Logger.LogLine(LogLevel.Error, "[StartScan] SKvmSetup = None");
			}

			if (_setup != SKvmSetup.SameMonitor && _setup != SKvmSetup.DifferentMonitor) return;
			SetupNetworkInterface();
			if (string.IsNullOrWhiteSpace(_networkInterfaceId))
			{
				ShowNotFound();
				return;
			}

			_scanCts?.Cancel();
			_scanCts = new CancellationTokenSource();

			DiscoveryReportHandler _scanResultHandler = new DiscoveryReportHandler(ShowScanResult);
			// ShowScanResult is also passed as a handler, so partial reports can update the list
			// during the scan; it marshals its UI work onto the dispatcher.
			var _scanTask =
				_skvmControl.Scan(_setup, _networkInterfaceId, _scanResultHandler, _scanCts.Token);

			if (_scanTask == null)
			{
				Logger.LogLine("[NetworkKVM] Failed to start scan", LogLevel.Error);
				ShowNotFound();
				return;
			}

			ShowScanning();
			_skvmControl.UpdateUI();
			try
			{
				// A cancelled scan surfaces here as TaskCanceledException and is ignored, leaving
				// the UI to whichever scan replaced it.
				var report = await _scanTask;
				ShowScanResult(report);

				ShowFoundList();
			}
			catch (TaskCanceledException)
			{
				//ignored
			}
			catch (Exception e)
			{
				Logger.LogLine("[NetworkKVM] Scan error, exception: " + e.Message, LogLevel.Error);
			}
		}

		/// <summary>
		/// Same flow as StartScan but without switching to the scanning view or calling UpdateUI,
		/// so the current view stays visible while results refresh.
		/// </summary>
		public async void StartScanNoShowScanning()
		{
			if (_setup != SKvmSetup.SameMonitor && _setup != SKvmSetup.DifferentMonitor) return;
			SetupNetworkInterface();
			if (string.IsNullOrWhiteSpace(_networkInterfaceId))
			{
				ShowNotFound();
				return;
			}

			_scanCts?.Cancel();
			_scanCts = new CancellationTokenSource();

			DiscoveryReportHandler _scanResultHandler = new DiscoveryReportHandler(ShowScanResult);
			var _scanTask =
				_skvmControl.Scan(_setup, _networkInterfaceId, _scanResultHandler, _scanCts.Token);

			if (_scanTask == null)
			{
				Logger.LogLine("[NetworkKVM] Failed to start scan", LogLevel.Error);
				ShowNotFound();
				return;
			}

			try
			{
				var report = await _scanTask;
				ShowScanResult(report);

				ShowFoundList();
			}
			catch (TaskCanceledException)
			{
				//ignored
			}
			catch (Exception e)
			{
				Logger.LogLine("[NetworkKVM] Scan error, exception: " + e.Message, LogLevel.Error);
			}
		}

		/// <summary>
		/// Picks the interface to scan. The saved ScanInterfaceId is kept if it is still among the
		/// available networks; otherwise the first available network is used.
		/// </summary>
		private void SetupNetworkInterface()
		{
			var setting = GetSetting();
			// Without a setting, _networkInterfaceId keeps its previous value, which on first use
			// is empty and leads StartScan to the not-found view.
			if (setting == null) return;

			_networkInterfaceId = setting?.ScanInterfaceId;
			bool isEmpty = string.IsNullOrWhiteSpace(_networkInterfaceId);
			var networks = NetworkUtils.GetInstance().GetAvailableNetworks();

			if (!isEmpty)
			{
				foreach (var network in networks)
				{
					if (string.Equals(network.Id, _networkInterfaceId))
					{
						return;
					}
				}
			}

			//Fall back to the first available network interface
			if (networks.Count > 0)
			{
				_networkInterfaceId = networks[0].Id;
				// The fallback is saved only when no interface was saved before. A stale saved id
				// stays in the setting, so every scan checks it again and falls back again.
				if (isEmpty)
				{
					setting.ScanInterfaceId = networks[0].Id;
				}
			}
		}

		/// <summary>
		/// Looks up the per-monitor KVM setting for the current monitor. It returns null, with a
		/// log line, when conversion fails, the info is null or anything throws.
		/// </summary>
		private global::DorreTia.UISetting.NetworkKvmSetting GetSetting()
		{
			try
			{
				MonitorInfoFormatUtil formateUtil = new MonitorInfoFormatUtil();
				MonitorInfo monitorInfo;
				if (!formateUtil.ToMonitorInfo(DDMSKvmSystemManager.GetInstance()?.CurrentMonitorInfo,
					    out monitorInfo))
				{
					Logger.LogLine("[NetworkKVM] ToMonitorInfo fail", LogLevel.Error);
					return null;
				}

				if (monitorInfo == null)
				{
					Logger.LogLine("[NetworkKVM] null info", LogLevel.Error);
					return null;
				}

				return ClassNetworkKvmSetting.GetInstance().GetNetworkKvmSetting(monitorInfo);
			}
			catch (Exception ex)
			{
				Logger.LogLine($"[NetworkKVM] GetSetting ex={ex}", LogLevel.Error);
				return null;
			}
		}

		/// <summary>
		/// Builds list models from a report. Every non-local cluster member is added as Added; then
		/// each reported PC that is neither a member nor the local client is added with its scan
		/// data.
		/// </summary>
		private void ShowScanResult(DiscoveryReport report)
		{
			if (report == null) //收不到资料封包，显示：未搜尋到 PC
			{
				Application.Current.Dispatcher.BeginInvoke(ShowNotFound, DispatcherPriority.Normal);
				return;
			}

			List<DiscoveryReport.Item> notFoundItems = report.Items;
			var cStatus = _skvmControl.GetStatus();
			string localClientID = _skvmControl.LocalClientId();
			var models = new List<NetworkKvmAddPCItemModel>();

			//在群組內
			List<string> cIdlist = new List<string>();
			foreach (var client in cStatus?.Clients ?? Enumerable.Empty<SKvmStatusForUi.Client>())
			{
				if (client.IsLocal) continue;
				var model = new NetworkKvmAddPCItemModel
				{
					Name = client.Name + " (" + cStatus.ClusterName + ")",
					ClusterName = "status.ClusterName",
					InCluster = true,
					Status = NetworkKvmAddPCItemModel.StatusType.Added,
					ClinetId = client.Id
				};
				models.Add(model);

				cIdlist.Add(client.Id);
			}

			//if no one find
			if (cIdlist.Count() == 0)
			{
				if (report == null || report.Items.Count == 0)
				{
					Application.Current.Dispatcher.BeginInvoke(ShowNotFound, DispatcherPriority.Normal);
					return;
				}
			}

			//沒在群組內;但有開雲端的 PC
			foreach (var item in notFoundItems)
			{
				if (cIdlist.Contains(item.ClientId))
				{
					continue;
				}

				if (item.ClientId == localClientID)
				{
					continue;
				}

				var model = new NetworkKvmAddPCItemModel();
				var sb = new StringBuilder();
				sb.Append(item.ClientName);
				// A non-blank ClusterId means the PC belongs to some cluster. Its cluster name is
				// then added to the label, and InCluster triggers the confirmation in
				// ConnectFoundListItem.
				if (!string.IsNullOrWhiteSpace(item.ClusterId))
				{
					sb.Append($" ({item.ClusterName})");
					model.InCluster = true;
				}

				model.Name = sb.ToString();
				model.IpAddress = item.IpAddress;
				model.ClusterName = item.ClusterName;
				model.IsSameMoniter = item.IsSameMoniter;
				model.IsOnline = item.IsOnline;
				model.ClinetId = item.ClientId;
				models.Add(model);
			}

			// ItemsSource and the filter are set on the dispatcher because this method can run as
			// the scan's report handler.
			Application.Current.Dispatcher.BeginInvoke(() =>
			{
				FoundList.ItemsSource = models;
				var cvs = (CollectionView)CollectionViewSource.GetDefaultView(FoundList.ItemsSource);
				cvs.Filter = FoundListFilter;
				FoundList.Visibility = Visibility.Visible;
			}, DispatcherPriority.Normal);
		}

		/// <summary>
		/// Case-insensitive substring match on the display name; an empty search shows everything,
		/// and non-model items are hidden.
		/// </summary>
		private bool FoundListFilter(object item)
		{
			if (string.IsNullOrEmpty(_searchText))
			{
				return true;
			}

			if (item is NetworkKvmAddPCItemModel model)
			{
				return model.Name.Contains(_searchText, StringComparison.OrdinalIgnoreCase);
			}

			return false;
		}

		#endregion Scan

		#region UI

		/// <summary>
		/// Each Show method first hides every content panel through here, so exactly one main view
		/// and the footer are visible afterwards.
		/// </summary>
		private void HideAllContents()
		{
			ScanningView.Visibility = Visibility.Collapsed;
			AddingView.Visibility = Visibility.Collapsed;
			NotFoundView.Visibility = Visibility.Collapsed;
			FoundList.Visibility = Visibility.Collapsed;
			ContentFooter.Visibility = Visibility.Collapsed;
			NotFoundRetry.Visibility = Visibility.Collapsed;
		}

		private void ShowScanning()
		{
			HideAllContents();
			ScanningView.Visibility = Visibility.Visible;
			ContentFooter.Visibility = Visibility.Visible;
		}

		private void ShowNotFound()
		{
			HideAllContents();
			NotFoundView.Visibility = Visibility.Visible;
			ContentFooter.Visibility = Visibility.Visible;
			NotFoundRetry.Visibility = Visibility.Visible;

			SKvmStatusForUi cStatus = _skvmControl.GetStatus();
			if (cStatus == null) return;//若上次群組中只有自己就會是null

			List<string> nameList = new List<string>();
			foreach (var client in cStatus.Clients)
			{
				if (client.IsLocal) continue;
				nameList.Add(client.Name);
			}

			if (nameList.Count > 0)
			{
			}
		}

		private void ShowFoundList()
		{
			HideAllContents();
			FoundList.Visibility = Visibility.Visible;
			ContentFooter.Visibility = Visibility.Visible;
		}

		private void ShowAdding()
		{
			HideAllContents();
			AddingView.Visibility = Visibility.Visible;
			ContentFooter.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Commits the cluster name before closing. If it throws, the window stays open and the
		/// error shows under the name box.
		/// </summary>
		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			string errorMessage = string.Empty;
			try
			{
				_skvmControl.SetCurrentClusterName(ClusterNameTB.ClusterName);
				Close();
			}
			catch (Exception exception)
			{
				errorMessage = ClusterNameErrorMessage(exception);
			}
			finally
			{
				ClusterNameTB.ClusterNameError = errorMessage;
			}
		}

		/// <summary>
		/// Maps the two known cluster-name exceptions to localized strings and anything else to
		/// "Unknown Error". FindResource throws on a missing key, which the catch also turns into
		/// "Unknown Error".
		/// </summary>
		private string ClusterNameErrorMessage(Exception exception)
		{
			string errorMessage = string.Empty;
			try
			{
				if (exception is SKvmException.EmptyClusterNameException)
					errorMessage = FindResource("NetworkKvmManageClusterEmptyNameError") as string;
				else if (exception is SKvmException.DuplicateClusterNameException)
					errorMessage = FindResource("NetworkKvmManageClusterDuplicateNameError") as string;
				else errorMessage = "Unknown Error";
			}
			catch (Exception e)
			{
				Logger.LogLine("[NetworkKVM] Unknown Error, " + e.Message, LogLevel.Error);
				errorMessage = "Unknown Error";
			}

			return errorMessage;
		}

		/// <summary>
		/// Closes the hosting window and any PIN or child dialogs this page opened.
		/// </summary>
		private void Close()
		{
			var window = Window.GetWindow(this);
			window.Close();
			EnterPinPageWindow?.Close();
			CloseDialogs();
		}

		private void CloseDialogs()
		{
			changeNetworkAdapterDialog?.Close();
			skvmYesNoDialog?.Close();
		}

		#endregion UI

		#region Event

		private async void EnterIPLink_Click(object sender, RoutedEventArgs e)
		{
			if (_enterIPJustClicked)
			{
				_enterIPJustClicked = false;
				return;
			}

			_enterIPJustClicked = true;
			var dialog = new IpInputDialog();
			CenterDialog(dialog);
			dialog._setup = _setup;
			if (dialog.ShowDialog().GetValueOrDefault())
			{
				StartScan();
				dialog.btn_IPOK.IsEnabled = true;
			}
		}

		/// <summary>
		/// Centers a dialog over the host window and keeps it on top. For example, a host at Left
		/// 100 and Width 800 with a dialog Width 400 gives Left = 100 + 400 − 200 = 300.
		/// </summary>
		private void CenterDialog(Window dialog)
		{
			var window = Window.GetWindow(this);
			dialog.Left = window.Left + window.Width / 2 - dialog.Width / 2;
			dialog.Top = window.Top + window.Height / 2 - dialog.Height / 2;
			dialog.Topmost = true;
		}

		/// <summary>
		/// Uses the same toggle guard as EnterIPLink_Click. A confirmed adapter change starts a new
		/// scan, which reads the interface id from the setting again.
		/// </summary>
		private void ChangeNetworkAdapterLink_Click(object sender, RoutedEventArgs e)
		{
			if (_changeNetworkAdapterJustClicked)
			{
				_changeNetworkAdapterJustClicked = false;
				return;
			}

			_changeNetworkAdapterJustClicked = true;
			changeNetworkAdapterDialog = new ChangeNetworkAdapterDialog();
			CenterDialog(changeNetworkAdapterDialog);
			if (changeNetworkAdapterDialog.ShowDialog().GetValueOrDefault()) StartScan();
		}

		private void AddButton_Click(object sender, RoutedEventArgs e)
		{
			ConnectFoundListItem(sender);
		}

		private void NotFound_RetryButton_Click(object sender, RoutedEventArgs e)
		{
			StartScan();
		}

		/// <summary>
		/// Connects the item bound to the clicked button. Items without a model or IP address are
		/// ignored.
		/// </summary>
		private async void ConnectFoundListItem(object sender)
		{
			if (sender is Button button)
			{
				var model = button.DataContext as NetworkKvmAddPCItemModel;
				if (model == null || model.IpAddress == null) return;

				_clusterName = ClusterNameTB.ClusterName;
				// Asks for confirmation only when the PC is in a cluster other than the typed one.
				// The call returns only on an explicit false, so a null dialog result continues.
				if (model.InCluster && !model.ClusterName.Equals(_clusterName))
				{
					skvmYesNoDialog = new SKvmYesNoDialog();
					skvmYesNoDialog.Description =
						FindResource("NetworkKvmAddPCAlreadyInCluster") as string;
					CenterDialog(skvmYesNoDialog);
					if (skvmYesNoDialog.ShowDialog() == false) return;
				}

				ShowAdding();

				getName = model.Name;
				// The connect mode follows the item: SameMonitor when the PC reported the same
				// monitor, DifferentMonitor otherwise.
				_setup = SKvmSetup.DifferentMonitor;
				if (model.IsSameMoniter)
				{
					_setup = SKvmSetup.SameMonitor;
				}

				var result = await ConnectIP(model.IpAddress, _setup);
				SetModelByConnectResult(model, result);
				ShowFoundList();
			}
		}

		/// <summary>
		/// Turns a connect result into item status and UI. Success or AlreadyConnected marks the
		/// item Added and rescans, AuthFailed opens PIN entry, and the listed errors mark it
		/// AddFailed and warn with the item name. Other results leave the status unchanged.
		/// </summary>
		private void SetModelByConnectResult(NetworkKvmAddPCItemModel model,
			SKvmConnectHelper.ConnectResult result)
		{
			if (result == SKvmConnectHelper.ConnectResult.Success ||
			    result == SKvmConnectHelper.ConnectResult.AlreadyConnected)
			{
				model.Status = NetworkKvmAddPCItemModel.StatusType.Added;
				StartScan();
			}
			else if (result == SKvmConnectHelper.ConnectResult.PCNotOnline ||
			         result == SKvmConnectHelper.ConnectResult.VersionMismatch)
			{
				model.Status = NetworkKvmAddPCItemModel.StatusType.AddFailed;
				string errorMsg = null;
				SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(SKvmConnectHelper.ConnectResult.PCNotOnline, out errorMsg);
				showWarning(errorMsg, fromName);
			}
			else if (result == SKvmConnectHelper.ConnectResult.AuthFailed)
			{
				model.Status = NetworkKvmAddPCItemModel.StatusType.AddFailed;
				// The item is AddFailed until the PIN page raises Connected; the handler then
				// marks it Added and rescans.
				ConnectWithPinCode(model.IpAddress, (s, e) =>
				{
					model.Status = NetworkKvmAddPCItemModel.StatusType.Added;
					StartScan();
				});
			}
			else if (result == SKvmConnectHelper.ConnectResult.Duplicate)
			{
				model.Status = NetworkKvmAddPCItemModel.StatusType.AddFailed;
				string errorMsg = null;
				SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(result, out errorMsg);
				showDuplicateWarning(errorMsg, fromName);
			}
			else if (result == SKvmConnectHelper.ConnectResult.Timeout ||
			         result == SKvmConnectHelper.ConnectResult.ConnectionRefused ||
			         result == SKvmConnectHelper.ConnectResult.ConnectionClosed ||
			         result == SKvmConnectHelper.ConnectResult.SupportWindows10SP1AboveError ||
			         result == SKvmConnectHelper.ConnectResult.CaptureSchedulerPauseFail ||
			         result == SKvmConnectHelper.ConnectResult.CaptureSchedulerAcquireFail ||
			         result == SKvmConnectHelper.ConnectResult.WlanEncryptFailed ||
			         result == SKvmConnectHelper.ConnectResult.WlanUnSupported ||
			         result == SKvmConnectHelper.ConnectResult.WlanInvalidCountryBand ||
			         result == SKvmConnectHelper.ConnectResult.WlanP2pBusy ||
			         result == SKvmConnectHelper.ConnectResult.WlanEadError)
			{
				model.Status = NetworkKvmAddPCItemModel.StatusType.AddFailed;
				string errorMsg = null;
				SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(result, out errorMsg);
				showWarning(errorMsg, fromName);
			}
		}

		/// <summary>
		/// Runs the blocking NewConnect on the thread pool and turns its returned or thrown
		/// exception into a ConnectResult, so callers only see result codes.
		/// </summary>
		private Task<SKvmConnectHelper.ConnectResult> ConnectIP(IPAddress address, SKvmSetup setup)
		{
			return Task.Run<SKvmConnectHelper.ConnectResult>(() =>
			{
				try
				{
					var exception = _skvmControl.NewConnect(address, setup, null);
					if (exception != null) //null 則為連線成功
					{
						throw exception;
					}

					return SKvmConnectHelper.ConnectResult.Success;
				}
				catch (SKvmException.ConnectAuthFailedException e)
				{
					// In SameMonitor mode an authentication failure is reported as
					// WlanEncryptFailed instead of AuthFailed, so no PIN prompt follows.
					if (setup == SKvmSetup.SameMonitor)
					{
						Logger.LogLine("[NetworkKVM] Failed to connect exception=" + e.Message, LogLevel.Error);
						return SKvmConnectHelper.ConnectResult.WlanEncryptFailed;
					}
					return SKvmConnectHelper.ConnectResult.AuthFailed;
				}
				catch (Exception e)
				{
					SKvmConnectHelper.GetErrorMessage(e);
					Logger.LogLine("[NetworkKVM] Failed to connect exception=" + e.Message, LogLevel.Error);
					return SKvmConnectHelper.GetErrorResult(e);
				}
			});
		}

		/// <summary>
		/// Opens a non-modal PIN entry window for the address. The optional handler runs when that
		/// page raises Connected.
		/// </summary>
		public void ConnectWithPinCode(IPAddress address, EventHandler connectedHandler)
		{
			if (address == null) return;
			EnterPinPageWindow?.Close();
			var window = (CustomWindow)MISC.InitCustomWindowForShowDialog("NetworkKvmEnterPinPage2", -1);
			var page = new NetworkKvmEnterPinPage(window);
			page.IpToConnect = address;
			if (connectedHandler != null) page.Connected += connectedHandler;
			window.PageContent = page;
			window.Show();
		}

		private void RetryButton_Click(object sender, RoutedEventArgs e)
		{
			ConnectFoundListItem(sender);
		}

		#endregion Event

		/// <summary>
		/// Accepts exactly four dot-separated parts, each parsable as a byte. A part of 256 fails
		/// byte parsing, and three parts fail the length check.
		/// </summary>
		private bool ValidateIPv4(string ipString)
		{
			if (String.IsNullOrWhiteSpace(ipString))
			{   
				return false;
			}

			string[] splitValues = ipString.Split('.');
			if (splitValues.Length != 4)
			{
				return false;
			}
			else
			{
				byte tempForParsing;

				return splitValues.All(r => byte.TryParse(r, out tempForParsing));
			}
		}

		/// <summary>
		/// Validates the typed address, connects in DifferentMonitor mode with the spinner shown
		/// and the OK button disabled, then maps the result to a warning, a PIN prompt or a rescan.
		/// Each branch restores the spinner and button.
		/// </summary>
		private async void OkButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!ValidateIPv4(_IPAddressText))
				{
					showWarning("CheckIPAddress", fromIP);
					SpinnerAddingPC.Visibility = Visibility.Collapsed;
					return;
				}

				// Parse runs only after ValidateIPv4 succeeds; the catch still handles any parse
				// exception with the same warning.
				address = IPAddress.Parse(_IPAddressText);
			}
			catch (Exception)
			{
				showWarning("CheckIPAddress",fromIP);
				SpinnerAddingPC.Visibility = Visibility.Collapsed;
				return;
			}

			//show loading
			SpinnerAddingPC.Visibility = Visibility.Visible;
			btn_IPOK.Style = Application.Current.Resources["DimGreyRoundedButton"] as Style;
			btn_IPOK.IsEnabled = false;
			SKvmConnectHelper.ConnectResult connectResult = await ConnectIP(address, SKvmSetup.DifferentMonitor);
			if (connectResult == SKvmConnectHelper.ConnectResult.PCNotOnline ||
			    connectResult == SKvmConnectHelper.ConnectResult.VersionMismatch ||
			    connectResult == SKvmConnectHelper.ConnectResult.WlanEadError)
			{
				string _errorMsg = null;
				SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(
					SKvmConnectHelper.ConnectResult.PCNotOnline, out _errorMsg);
				showWarning(_errorMsg, fromIP);
				SpinnerAddingPC.Visibility = Visibility.Collapsed;
				btn_IPOK.Style = Application.Current.Resources["BlueRoundedButton"] as Style;
				btn_IPOK.IsEnabled = true;
			}
			else if (connectResult == SKvmConnectHelper.ConnectResult.WlanEncryptFailed)
			{
				string _errorMsg = null;
				SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(
					SKvmConnectHelper.ConnectResult.WlanNotConfigured, out _errorMsg);
				showWarning(_errorMsg, fromIP);
				SpinnerAddingPC.Visibility = Visibility.Collapsed;
				btn_IPOK.Style = Application.Current.Resources["BlueRoundedButton"] as Style;
				btn_IPOK.IsEnabled = true;
			}
			else if (connectResult == SKvmConnectHelper.ConnectResult.WlanUnSupported)
			{
				string _errorMsg = null;
				SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(
					SKvmConnectHelper.ConnectResult.WlanUnSupported, out _errorMsg);
				showWarning(_errorMsg, fromIP);
				SpinnerAddingPC.Visibility = Visibility.Collapsed;
				btn_IPOK.Style = Application.Current.Resources["BlueRoundedButton"] as Style;
				btn_IPOK.IsEnabled = true;
			}
			else if (connectResult == SKvmConnectHelper.ConnectResult.WlanInvalidCountryBand)
			{
				string _errorMsg = null;
				SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(
					SKvmConnectHelper.ConnectResult.WlanInvalidCountryBand, out _errorMsg);
				showWarning(_errorMsg, fromIP);
				SpinnerAddingPC.Visibility = Visibility.Collapsed;
				btn_IPOK.Style = Application.Current.Resources["BlueRoundedButton"] as Style;
				btn_IPOK.IsEnabled = true;
			}
			else if (connectResult == SKvmConnectHelper.ConnectResult.CaptureSchedulerPauseFail)
			{
				string _errorMsg = null;
				SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(
					SKvmConnectHelper.ConnectResult.CaptureSchedulerPauseFail, out _errorMsg);
				showWarning(_errorMsg, fromIP);
				SpinnerAddingPC.Visibility = Visibility.Collapsed;
				btn_IPOK.Style = Application.Current.Resources["BlueRoundedButton"] as Style;
				btn_IPOK.IsEnabled = true;
			}
			else if (connectResult == SKvmConnectHelper.ConnectResult.CaptureSchedulerAcquireFail)
			{
				string _errorMsg = null;
				SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(
					SKvmConnectHelper.ConnectResult.CaptureSchedulerAcquireFail, out _errorMsg);
				showWarning(_errorMsg, fromIP);
				SpinnerAddingPC.Visibility = Visibility.Collapsed;
				btn_IPOK.Style = Application.Current.Resources["BlueRoundedButton"] as Style;
				btn_IPOK.IsEnabled = true;
			}
			else if (connectResult == SKvmConnectHelper.ConnectResult.Duplicate)
			{
				string _errorMsg = null;
				SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(
					SKvmConnectHelper.ConnectResult.Duplicate, out _errorMsg);
				showDuplicateWarning(_errorMsg, fromIP);
				SpinnerAddingPC.Visibility = Visibility.Collapsed;
				btn_IPOK.Style = Application.Current.Resources["BlueRoundedButton"] as Style;
				btn_IPOK.IsEnabled = true;
			}
			else if (connectResult ==
			         SKvmConnectHelper.ConnectResult.Timeout ||
			         connectResult ==
			         SKvmConnectHelper.ConnectResult.ConnectionRefused ||
			         connectResult ==
			         SKvmConnectHelper.ConnectResult
				         .ConnectPeerIpFailed ||
			         connectResult ==
			         SKvmConnectHelper.ConnectResult.ConnectionClosed ||
			         connectResult ==
			         SKvmConnectHelper.ConnectResult
				         .SupportWindows10SP1AboveError)
			{
				string _errorMsg = null;
				SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(connectResult, out _errorMsg);
				showWarning(_errorMsg, fromIP);
				SpinnerAddingPC.Visibility = Visibility.Collapsed;
				btn_IPOK.Style = Application.Current.Resources["BlueRoundedButton"] as Style;
				btn_IPOK.IsEnabled = true;
			}
			else if (connectResult == SKvmConnectHelper.ConnectResult.AuthFailed)
			{
				ConnectWithPinCode(address, (c, d) =>
				{
					StartScan();
				});
				SpinnerAddingPC.Visibility = Visibility.Collapsed;
				btn_IPOK.Style = Application.Current.Resources["BlueRoundedButton"] as Style;
				btn_IPOK.IsEnabled = true;
			}
			else if (connectResult == SKvmConnectHelper.ConnectResult.WlanP2pBusy)
			{
				string _errorMsg = null;
				SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(
					SKvmConnectHelper.ConnectResult.WlanP2pBusy, out _errorMsg);
				showWarning(_errorMsg, fromIP);
				SpinnerAddingPC.Visibility = Visibility.Collapsed;
				btn_IPOK.Style = Application.Current.Resources["BlueRoundedButton"] as Style;
				btn_IPOK.IsEnabled = true;
			}
			else if (connectResult == SKvmConnectHelper.ConnectResult.Success ||
			         connectResult == SKvmConnectHelper.ConnectResult.AlreadyConnected)
			{
				SpinnerAddingPC.Visibility = Visibility.Collapsed;
				btn_IPOK.Style = Application.Current.Resources["BlueRoundedButton"] as Style;
				btn_IPOK.IsEnabled = true;
				StartScan();
			}
			else
			{
				string _errorMsg = null;
				SKvmConnectHelper.ERROR_MESSAGE.TryGetValue(
					SKvmConnectHelper.ConnectResult.PCNotOnline, out _errorMsg);
				showWarning(_errorMsg, fromIP);
				SpinnerAddingPC.Visibility = Visibility.Collapsed;
				btn_IPOK.Style = Application.Current.Resources["BlueRoundedButton"] as Style;
				btn_IPOK.IsEnabled = true;
			}

			// Runs after every connect outcome; the invalid-input paths return earlier and skip
			// it.
			IpAddressTextBox.FinishInput();
		}

		private void IpAddressTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{

		}
		
		/// <summary>
		/// error is a resource key. Its string has "xxx" replaced by the typed IP when from is 1,
		/// otherwise by getName, and a non-string resource becomes empty text.
		/// </summary>
		private async void showWarning(string error, int from)
		{
			dialog = new ShowMsgDialog();
			string content = FindResource(error) as string;
			content = content == null ? "" : content;
			if(from == 1)
				content = content?.Replace("xxx", _IPAddressText);
			else
				content = content?.Replace("xxx", getName);
			dialog.SetButton("OK", "");
			MyResult res = await dialog.ShowDialog("", content, false, "", "OK");
		}
		
		/// <summary>
		/// Like showWarning, but "YYY" takes the IP or item name and "xxx" takes the current
		/// cluster name.
		/// </summary>
		private async void showDuplicateWarning(string error, int from)
		{
			dialog = new ShowMsgDialog();
			string content = FindResource(error) as string;
			if(from == 1)
				content = content?.Replace("YYY", _IPAddressText);
			else
				content = content?.Replace("YYY", getName);
			content = content?.Replace("xxx",_skvmControl.GetCurrentClusterName());
			dialog.SetButton("OK", "");
			MyResult res = await dialog.ShowDialog("", content, false, "", "OK");
		}

		/// <summary>
		/// True only when the list has one to three items and every one is same-monitor and not
		/// online. Three such items give true, four give false and an empty list gives false.
		/// </summary>
		public bool isAllSameMoniter()
		{
			try
			{
				int TotalCount = 0;
				foreach (var item in FoundList.Items.SourceCollection)
				{
					TotalCount++;
					NetworkKvmAddPCItemModel model = (NetworkKvmAddPCItemModel)item;
					if (!model.IsSameMoniter || model.IsOnline)
					{
						return false;
					}
				}
				return (TotalCount >= 1 && TotalCount < 4);
			}
			catch (Exception)
			{
				Logger.LogLine("[NetworkKVM] Failed to Check Monitor in wiz", LogLevel.Error);
				return false;
			}
		}
		/// <summary>
		/// Starts a SameMonitor connect on the thread pool for each listed item and returns without
		/// waiting for any of them. A non-model item makes the cast throw, which is logged.
		/// </summary>
		public void connectAll()
		{
			try
			{
				foreach (var item in FoundList.Items.SourceCollection)
				{
					NetworkKvmAddPCItemModel model = (NetworkKvmAddPCItemModel)item;
					Task<SKvmConnectHelper.ConnectResult> connectedTask = ConnectIP(model.IpAddress, SKvmSetup.SameMonitor);
				}
			}
			catch (Exception)
			{

				Logger.LogLine("[NetworkKVM] Failed Connect All in wiz when all Same Monitor", LogLevel.Error);
			}

		}
	}
}
