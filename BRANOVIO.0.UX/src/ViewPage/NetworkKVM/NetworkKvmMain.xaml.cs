/*
 * Drives the network KVM settings page: it mirrors the state of the shared SKvmControl instance in
 * the single- and multiple-display layouts, the client list and the recent-cluster combo box, and
 * turns user clicks into start, stop, resume and cluster-switch calls. Page_Loaded attaches all
 * control events and asks the control to push its current UI state, and Page_Unloaded detaches
 * them; _loaded stops a second load from subscribing twice. Most event handlers post their work to
 * the application dispatcher so that controls are only touched on the UI thread. Two spinner
 * dialogs share the screen: one covers the wait for the first status update, and the other covers
 * cluster resume, with isspinneron recording whether it is showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using BRANOVIO._0_UX.DorreTia.Utility;
using DDMextension.SeamlessKVM;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.UISetting;
using DorreTia.Utility;
using DDMextension.Utility;
using DDMExtension.Utility;
using ModernWpf.SampleApp.ControlPages;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Net;
using SeamlessKVM.Utils;
using LanguageLibrary = DorreTia.Utility.LanguageLibrary;
using BRANOVIO._0_UX.UIComponent;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM;

public partial class NetworkKvmMain : System.Windows.Controls.UserControl, IComponentConnector
{
	/// <summary>
	/// Spinner shown while recent clusters resume; its cancel button is wired to cancelResume in
	/// the constructor, and OpenSpinner, CloseSpinner and IsShowSpinner keep isspinneron in step
	/// with it.
	/// </summary>
	private ModernWpf.SampleApp.ControlPages.NetworkKVMspinnerContentDialog _waitingDialog = new ModernWpf.SampleApp.ControlPages.NetworkKVMspinnerContentDialog();

	/// <summary>
	/// Second spinner, opened with the "PleaseWait" text when the page loads visible and closed by
	/// the first SKvm_StatusUpdated call.
	/// </summary>
	private ModernWpf.SampleApp.ControlPages.NetworkKVMspinnerContentDialog _waitingDialog255 = new ModernWpf.SampleApp.ControlPages.NetworkKVMspinnerContentDialog();

	private ShowMsgDialog _keyExpiredDialog = new ShowMsgDialog();

	/// <summary>
	/// Replaced in the constructor by SKvmControl.GetInstance(), so every instance of this page
	/// talks to the same control object.
	/// </summary>
	private SKvmControl _skvmControl = null;

	/// <summary>
	/// Setup the page currently shows; the constructor sets it to AutoSetup and only
	/// SwitchToSingleDisplay or SwitchToMultipleDisplays change it later, so
	/// KvmToggleButton_OnClick resumes clusters only after one of those has run.
	/// </summary>
	private SKvmSetup _setup = SKvmSetup.SingleDisplay;

	private bool _lastOnlineStatus = false;

	private bool _loaded = false;

	/// <summary>
	/// Radio button of the last applied setup; the click handlers check it again so the visible
	/// choice does not change until the switch is actually carried out.
	/// </summary>
	private System.Windows.Controls.RadioButton _previousSetupButton = null;

	private CustomWindow window;

	/// <summary>
	/// This value, _TeleKVMPCs and _TeleNetworkKVMMode are static, so they hold the last telemetry
	/// values sent by any instance, and SKvm_StatusUpdated sends a new event only when a value
	/// changes.
	/// </summary>
	private static uint _TeleKVMMaxMonitorPerPCs = 1u;

	private static uint _TeleKVMPCs = 1u;

	private static string _TeleNetworkKVMMode;

	/// <summary>
	/// PxP mode number that SKvm_StatusUpdated passes to the client list and single-display layout
	/// instead of status.PxPMode whenever IsHybridPBP() is true.
	/// </summary>
	private const int HybridSinglePbpMode = 47;

	public EventHandler ClusterName;

	/// <summary>
	/// Flag of 0 or 1 switched with Interlocked.CompareExchange, so a second AskStopKvmIfIsOn call
	/// made while one is already running returns at once.
	/// </summary>
	private int _execAskStopKvmIfIsOn;

	/// <summary>
	/// Set to true when the multiple-display layout selects the "None" cluster;
	/// SwitchToSingleDisplay reads it to hide the add-PC hint.
	/// </summary>
	private bool ClusterNameNone = false;

	/// <summary>
	/// True while _waitingDialog is showing for a cluster resume; every open path checks it first,
	/// so the dialog is never shown twice.
	/// </summary>
	public bool isspinneron;

	/// <summary>
	/// One-shot debounce: each tick stops the timer before calling UpdateUiAction, so the action
	/// runs once per Start.
	/// </summary>
	private DispatcherTimer _debounceTimer;

	private const int DebounceInterval = 1000;

	public event EventHandler SetupWizardLinkClicked;

	public event EventHandler KVMSettingLinkClicked;

	public event EventHandler UsbKvmModeSelected;

	/// <summary>
	/// Sets up the singleton control, the spinner owners and the one-second debounce timer; event
	/// subscriptions wait until Page_Loaded.
	/// </summary>
	public NetworkKvmMain()
	{
		InitializeComponent();
		_skvmControl = SKvmControl.GetInstance();
		_setup = SKvmSetup.AutoSetup;
		_lastOnlineStatus = false;
		_loaded = false;
		// Both spinners are owned by whatever window FormHandler reports as shown at construction
		// time; when FormHandler or that window is missing, null is passed.
		_waitingDialog.SetOwner(FormHandler.GetInstance()?.GetCurrentShowWindow());
		_waitingDialog.btnCancel_NetworkKVMSpinnerDialog.Click += cancelResume;
		_waitingDialog255?.SetOwner(FormHandler.GetInstance()?.GetCurrentShowWindow());
		_debounceTimer = new DispatcherTimer();
		_debounceTimer.Interval = TimeSpan.FromMilliseconds(1000.0);
		_debounceTimer.Tick += DebounceTimer_Tick;
	}

	private void DebounceTimer_Tick(object sender, EventArgs e)
	{
		_debounceTimer.Stop();
		UpdateUiAction();
	}

	/// <summary>
	/// Builds the KVM mode list from what the current monitor supports: network KVM when supported,
	/// and USB KVM only when upstream USB is supported and iMST is off.
	/// </summary>
	private void InitKvmModeComboBox()
	{
		List<ExpKVMModeComboItem> list = new List<ExpKVMModeComboItem>();
		MISC misc = new MISC();
		ExpKVMModeComboItem expKVMModeComboItem = null;
		if (misc.isMonitorSupportNetworkKVM())
		{
			expKVMModeComboItem = new ExpKVMModeComboItem(global::DorreTia.Utility.KVM.KVMType.NetowrkKVM, LanguageLibrary.FindResourceString("NetworkKVM"));
			list.Add(expKVMModeComboItem);
		}
		if (misc.isMonitorSupportUSBUpStream() && !IsiMSTOn())
		{
			expKVMModeComboItem = new ExpKVMModeComboItem(global::DorreTia.Utility.KVM.KVMType.USBKVM, LanguageLibrary.FindResourceString("NetworkUSB"));
			list.Add(expKVMModeComboItem);
		}
		KvmModeComboBox.ItemsSource = list;
		// The combo box reads the item's "mode" property as its value and "displayString" as its
		// text, which is why SelectedValue can be set to a KVMType directly.
		KvmModeComboBox.SelectedValuePath = "mode";
		KvmModeComboBox.DisplayMemberPath = "displayString";
		KvmModeComboBox.SelectedValue = global::DorreTia.Utility.KVM.KVMType.NetowrkKVM;
		// With one choice or none there is nothing to switch, so the box is disabled; for example
		// a monitor with iMST on gets only the network entry and shows it as fixed text.
		if (list.Count <= 1)
		{
			KvmModeComboBox.IsEnabled = false;
			KvmModeComboBox.IsEditable = true;
			KvmModeComboBox.FontSize = 16.0;
		}
		else
		{
			KvmModeComboBox.IsEnabled = true;
		}
	}

	/// <summary>
	/// Writes the chosen mode to the USB KVM setting first and then to the network KVM setting. If
	/// the network setting lookup returns null, the USB setting has already been changed.
	/// </summary>
	private void KvmModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (sender is System.Windows.Controls.ComboBox comboBox)
		{
			ExpKVMModeComboItem expKVMModeComboItem = (ExpKVMModeComboItem)((Selector)comboBox).SelectedItem;
			global::DorreTia.Utility.KVM.KVMType mode = expKVMModeComboItem.mode;
			KVMSetting usbKvmSetting = this.GetUsbKvmSetting();
			if (usbKvmSetting == null)
			{
				return;
			}
			usbKvmSetting.KVMMode = mode;
			NetworkKvmSetting setting = this.GetSetting();
			if (setting == null)
			{
				return;
			}
			setting.KVMMode = mode;
			// Choosing USB KVM turns network KVM off and raises UsbKvmModeSelected so the host can
			// move to the USB page.
			if (mode == global::DorreTia.Utility.KVM.KVMType.USBKVM)
			{
				MISCEX.SetNetworkKVMOn(false);
				this.UsbKvmModeSelected?.Invoke(this, e);
			}
		}
	}

	private void Page_Loaded(object sender, RoutedEventArgs e)
	{
		// Without this guard, a second Loaded event would subscribe every handler again and each
		// event would run twice.
		if (_loaded)
		{
			return;
		}
		SetKvmEnabled(_skvmControl.IsRunning());
		_skvmControl.Started += SKvm_Started;
		_skvmControl.Stopped += SKvm_Stopped;
		_skvmControl.StatusUpdated += SKvm_StatusUpdated;
		_skvmControl.DisplayChanged += SKvm_DisplayChanged;
		_skvmControl.ServiceStatusUpdated += SKvm_ServiceStatusUpdated;
		ClientListView.AddPCClick += ClientList_AddPCClick;
		MultipleDisplaysLayout.ClusterName += ClusterName_Changed;
		// These UpdateUI calls make the control push its current status, service state and recent
		// clusters to the handlers attached just above.
		_skvmControl.UpdateUI();
		_skvmControl.UpdateServiceUI();
		_skvmControl.MultiDisplayRecentClusterUpdated += SKvm_RecentClusterUpdated;
		_skvmControl.UpdateMultipleDisplaysRecentClusterUI();
		Application.Current.Dispatcher.Invoke(delegate
		{
			_waitingDialog.btnCancel_NetworkKVMSpinnerDialog.Visibility = Visibility.Visible;
		}, DispatcherPriority.Normal);
		_loaded = true;
		_execAskStopKvmIfIsOn = 0;
		_skvmControl.RefreshLocalClientIP();
		_skvmControl.ResumeFinish += CloseSpinner;
		_skvmControl.ResumeStart += OpenSpinner;
		this.IsVisibleChanged += IsShowSpinner;
		_waitingDialog.IsVisibleChanged += DoubleCheckSpinner;
		// Covers a resume that started before this page loaded, which ResumeStart would otherwise
		// not report to it.
		if (this.IsVisible && _skvmControl.IsinResume() && !isspinneron)
		{
			isspinneron = true;
			_waitingDialog.ShowWaitDialog(Application.Current.FindResource("ResumeCluster") as string, 0);
		}
		if (this.IsVisible)
		{
			_waitingDialog255?.ShowWaitDialog(Application.Current.FindResource("PleaseWait") as string, 10);
		}
	}

	/// <summary>
	/// Runs whenever the resume spinner's visibility changes and closes it if the page no longer
	/// tracks it as open.
	/// </summary>
	private void DoubleCheckSpinner(object sender, DependencyPropertyChangedEventArgs e)
	{
		if (!isspinneron)
		{
			_waitingDialog.CloseDialog();
		}
	}

	/// <summary>
	/// Shows the resume spinner when the page becomes visible during a resume, and closes it when
	/// the page hides or the resume is over.
	/// </summary>
	private void IsShowSpinner(object sender, DependencyPropertyChangedEventArgs e)
	{
		if (_skvmControl.IsinResume() && this.IsVisible)
		{
			if (isspinneron)
			{
				return;
			}
			isspinneron = true;
			_waitingDialog.ShowWaitDialog(Application.Current.FindResource("ResumeCluster") as string, 0);
		}
		else if (isspinneron)
		{
			isspinneron = false;
			_waitingDialog.CloseDialog();
		}
	}

	/// <summary>
	/// Sets the toggle state and enables or disables the controls that depend on a running KVM; the
	/// toggle button's own IsEnabled is set separately through SetKvmToggleButtonEnabled.
	/// </summary>
	public void SetKvmEnabled(bool enabled)
	{
		KvmToggleButton.SetToggle(enabled);
		SingleDisplayLayout.IsEnabled = enabled;
		MultipleDisplaysLayout.IsEnabled = enabled;
		ClientListView.IsEnabled = enabled;
		SingleDisplayRadioButton.IsEnabled = enabled;
		MultipleDisplaysRadioButton.IsEnabled = enabled;
		SetupWizardLink.IsEnabled = enabled;
		RepositionScreenLink.IsEnabled = enabled;
		RecentClusterComboBox.IsEnabled = enabled;
	}

	private void SetKvmToggleButtonEnabled(bool enabled)
	{
		KvmToggleButton.IsEnabled = enabled;
	}

	/// <summary>
	/// A start enables the toggle button as well, and SKvm_ServiceStatusUpdated may later disable
	/// it again if the service is not valid.
	/// </summary>
	private void SKvm_Started(object sender, EventArgs e)
	{
		Application.Current.Dispatcher.BeginInvoke((Action)delegate
		{
			SetKvmToggleButtonEnabled(enabled: true);
			SetKvmEnabled(enabled: true);
		}, DispatcherPriority.Normal);
	}

	private void SKvm_Stopped(object sender, EventArgs e)
	{
		Application.Current.Dispatcher.BeginInvoke((Action)delegate
		{
			SetKvmEnabled(enabled: false);
		}, DispatcherPriority.Normal);
	}

	/// <summary>
	/// Converts the system manager's current monitor data into a MonitorInfo; it returns null on a
	/// failed conversion or an exception, and GetSetting, GetUsbKvmSetting and IsiMSTOn all treat
	/// null as "no monitor".
	/// </summary>
	private MonitorInfo GetCurrentMonitorInfo()
	{
		try
		{
			MonitorInfoFormatUtil monitorInfoFormatUtil = new MonitorInfoFormatUtil();
			if (!monitorInfoFormatUtil.ToMonitorInfo(DDMSKvmSystemManager.GetInstance()?.CurrentMonitorInfo, out var monitorInfo))
			{
				Logger.LogLine("[NetworkKvmMain] GetCurrentMonitorInfo ToMonitorInfo fail");
				return null;
			}
			return monitorInfo;
		}
		catch (Exception ex)
		{
			Logger.LogLine($"[NetworkKvmMain] GetCurrentMonitorInfo ex={ex}");
			return null;
		}
	}

	/// <summary>
	/// Per-monitor network KVM setting; many handlers return early when this is null, so without a
	/// recognised monitor the page ignores most clicks.
	/// </summary>
	private NetworkKvmSetting GetSetting()
	{
		try
		{
			MonitorInfo currentMonitorInfo = GetCurrentMonitorInfo();
			if (currentMonitorInfo == null)
			{
				Logger.LogLine("[NetworkKvmMain] GetSetting null info");
				return null;
			}
			NetworkKvmSetting networkKvmSetting = ClassNetworkKvmSetting.GetInstance().GetNetworkKvmSetting(currentMonitorInfo);
			return networkKvmSetting;
		}
		catch (Exception ex)
		{
			Logger.LogLine($"[NetworkKvmMain] GetSetting ex={ex}");
			return null;
		}
	}

	private KVMSetting GetUsbKvmSetting()
	{
		try
		{
			MonitorInfo currentMonitorInfo = GetCurrentMonitorInfo();
			if (currentMonitorInfo == null)
			{
				Logger.LogLine("[NetworkKvmMain] GetUsbKvmSetting null info");
				return null;
			}
			KVMSetting kVMSetting = ClassKVMSetting.GetInstance().GetKVMSetting(currentMonitorInfo);
			return kVMSetting;
		}
		catch (Exception ex)
		{
			Logger.LogLine($"[NetworkKvmMain] GetUsbKvmSetting ex={ex}");
			return null;
		}
	}

	private void SKvm_StatusUpdated(object sender, SKvmStatusForUi status)
	{
		// Called outside the dispatcher post, so the load spinner closes as soon as the first
		// status arrives.
		_waitingDialog255?.CloseDialog();
		Application.Current.Dispatcher.BeginInvoke((Action)delegate
		{
			// Only single-display setup with PxP mode 0 counts as full screen; for example
			// Setup=SingleDisplay with PxPMode=2 gives isPxPOff=false and is reported as
			// "SinglePBP".
			bool isPxPOff = status.Setup == SKvmSetup.SingleDisplay && status.PxPMode == 0;
			Logger.LogLine(LogLevel.DEBUG, $"[SKVM]SKvm_StatusUpdated isPxPOff={isPxPOff} status.Setup={status.Setup}");
			bool updateSingleDisplay = status.Setup == SKvmSetup.AutoSetup || status.Setup == SKvmSetup.SingleDisplay;
			Logger.LogLine(LogLevel.DEBUG, $"[SKVM]SKvm_StatusUpdated updateSingleDisplay={updateSingleDisplay}");
			if (IsHybridPBP())
			{
				ClientListView.setAllclients(status.Clients, HybridSinglePbpMode, status.Setup);
			}
			else
			{
				ClientListView.setAllclients(status.Clients, status.PxPMode, status.Setup);
			}
			if (IsHybridPBP())
			{
				SingleDisplayLayout.SetPxPLayout((InputSelectStructure.PxPModeNames)HybridSinglePbpMode, status.MonitorRotation);
			}
			else
			{
				SingleDisplayLayout.SetPxPLayout((InputSelectStructure.PxPModeNames)status.PxPMode, status.MonitorRotation);
			}
			// With PxP on, the layout places each client in its own region and repositioning is
			// hidden; with PxP off, clients are drawn as full screens and the reposition link is
			// offered.
			if (status.PxPMode != 0)
			{
				RepositionScreenLink.Visibility = Visibility.Hidden;
				SingleDisplayLayout.SetClients(status.Clients);
			}
			else
			{
				RepositionScreenLink.Visibility = Visibility.Visible;
				SingleDisplayLayout.SetFullClients(status.Clients);
			}
			bool updateMultipleDisplays = status.Setup == SKvmSetup.AutoSetup || status.Setup == SKvmSetup.MultipleDisplay;
			Logger.LogLine(LogLevel.DEBUG, $"[SKVM]SKvm_StatusUpdated updateMultipleDisplays={updateMultipleDisplays}");
			MultipleDisplaysLayout.SetClients(status.Clients);
			// Telemetry is skipped under AutoSetup. Under a fixed setup at most one mode string
			// applies; for example switching from PxP to full screen sends "SingleFullScreen"
			// once, and later identical statuses send nothing.
			if (status.Setup != SKvmSetup.AutoSetup)
			{
				if (updateSingleDisplay)
				{
					if (isPxPOff && _TeleNetworkKVMMode != "SingleFullScreen")
					{
						_TeleNetworkKVMMode = "SingleFullScreen";
						DDMSKvmSystemManager.GetInstance().SendTelemetry("SingleFullScreen");
					}
					else if (!isPxPOff && _TeleNetworkKVMMode != "SinglePBP")
					{
						_TeleNetworkKVMMode = "SinglePBP";
						DDMSKvmSystemManager.GetInstance().SendTelemetry("SinglePBP");
					}
				}
				if (updateMultipleDisplays && _TeleNetworkKVMMode != "MultipleMonitors")
				{
					_TeleNetworkKVMMode = "MultipleMonitors";
					DDMSKvmSystemManager.GetInstance().SendTelemetry("MultipleMonitors");
				}
				// The client count goes into the event name; for example three clients send
				// "Network_3PC" once, until the count changes again.
				if (_TeleKVMPCs != status.Clients.Count)
				{
					_TeleKVMPCs = (uint)status.Clients.Count;
					DDMSKvmSystemManager.GetInstance().SendTelemetry(null, "Network_" + _TeleKVMPCs + "PC");
				}
				// Largest MonitorAmount over all clients, starting from 1; for example clients
				// with 1, 3 and 2 monitors give 3, and an empty list or all zeros gives 1.
				uint maxMonitorAmount = 1u;
				foreach (SKvmStatusForUi.Client client in status.Clients)
				{
					maxMonitorAmount = ((client.MonitorAmount <= maxMonitorAmount) ? maxMonitorAmount : client.MonitorAmount);
				}
				if (_TeleKVMMaxMonitorPerPCs != maxMonitorAmount)
				{
					_TeleKVMMaxMonitorPerPCs = maxMonitorAmount;
					DDMSKvmSystemManager.GetInstance().SendTelemetry(null, null, "Network_" + _TeleKVMMaxMonitorPerPCs + "Monitor");
				}
			}

			if (status.Setup == SKvmSetup.SingleDisplay)
			{
				SwitchToSingleDisplay();
			}
			else if (status.Setup == SKvmSetup.MultipleDisplay)
			{
				SwitchToMultipleDisplays();
			}
			else if (status.Setup == SKvmSetup.AutoSetup)
			{
				SwitchToSingleDisplay();
			}
		}, DispatcherPriority.Normal);
	}

	private void StartSKvm()
	{
		DDMSKvmSystemManager.GetInstance().TryToStartSKVM();
	}

	/// <summary>
	/// Does nothing if network KVM is already on. Otherwise it sets both settings flags, starts the
	/// KVM and resumes recent clusters, but only when a single or multiple setup has been chosen.
	/// Exceptions are logged only.
	/// </summary>
	private void KvmToggleButton_OnClick()
	{
		try
		{
			if (DDMNetworkKVMSettings.isNetowrkKVMOn())
			{
				return;
			}
			DDMNetworkKVMSettings.setNetowrkKVMOn(true);
			DDMNetworkUserSettings.setNetworkKVMOn(true);
			StartSKvm();
			if (_setup == SKvmSetup.SingleDisplay || _setup == SKvmSetup.MultipleDisplay)
			{
				MultipleResume();
			}
		}
		catch (Exception ex)
		{
			Logger.LogLine(LogLevel.DEBUG, $"[NetworkKVM] KvmToggleButton_OnClick exception={ex}");
		}
	}

	/// <summary>
	/// Clears both settings flags, stops the KVM, waits two seconds and then asks the system
	/// manager to disable network KVM or close the app. Being async void, callers do not wait for
	/// that second step.
	/// </summary>
	private async void KvmToggleButton_OffClick()
	{
		DDMNetworkUserSettings.setNetworkKVMOn(false);
		DDMNetworkKVMSettings.setNetowrkKVMOn(false);
		DDMSKvmSystemManager.GetInstance().StopSKVM();
		await Task.Delay(2000);
		DDMSKvmSystemManager.GetInstance().DisableNkvmOrCloseApp();
	}

	private void ClientList_AddPCClick(object sender, EventArgs e)
	{
		ShowAddPC();
	}

	/// <summary>
	/// Sender must be the cluster combo box. "None" shows the add-PC tooltip with localized text,
	/// or an empty string if the resource is missing, and marks the hint as shown; any other
	/// cluster hides it.
	/// </summary>
	private void ClusterName_Changed(object sender, EventArgs e)
	{
		if (sender is System.Windows.Controls.ComboBox { } comboBox)
		{
			System.Windows.Controls.ComboBoxItem comboBoxItem = (System.Windows.Controls.ComboBoxItem)((Selector)comboBox).SelectedItem;
			if (((ContentControl)comboBoxItem).Content.Equals("None"))
			{
				ClientListView.AddPC_Tooltip.Visibility = Visibility.Visible;
				ClusterNameNone = true;
				DDMNetworkKVMSettings.setNetworkKVMHintShowed(true);
				string text = LanguageLibrary.FindResourceString("ClusterNameNone");
				text = ((text == null) ? "" : text);
				ClientListView.AddPC_Tooltip.Content = text;
			}
			else
			{
				ClientListView.AddPC_Tooltip.Visibility = Visibility.Collapsed;
				ClusterNameNone = false;
			}
		}
	}

	/// <summary>
	/// Closes the window held in the window field if one is set, then shows a modal add-PC dialog
	/// whose page already scans and uses the current setup.
	/// </summary>
	public void ShowAddPC()
	{
		window?.Close();
		CustomWindow customWindow = (CustomWindow)MISC.InitCustomWindowForShowDialog("NetworkKvmAddPCPage");
		((window as FrameworkElement)?.Parent)?.SetValue(ContentPresenter.ContentProperty, null);
		NetworkKvmAddPCPage networkKvmAddPCPage = new NetworkKvmAddPCPage();
		networkKvmAddPCPage.SetSetup(_setup);
		networkKvmAddPCPage.StartScan();
		customWindow.PageContent = networkKvmAddPCPage;
		customWindow.ShowDialog();
	}

	public void ShowAddPC(NetworkKvmAddPCPage addPCPage, bool isWizard = false, Action wizardAction = null)
	{
		try
		{
			CustomWindow window = (CustomWindow)MISC.InitCustomWindowForShowDialog("NetworkKvmAddPCPage");
			((this.window as FrameworkElement)?.Parent)?.SetValue(ContentPresenter.ContentProperty, null);
			addPCPage.SetSetup(SKvmSetup.SingleDisplay);
			addPCPage.StartScan();
			window.PageContent = addPCPage;
			if (isWizard)
			{
				// The timer is started before ShowDialog because ShowDialog blocks; after 10
				// seconds, on the UI thread, it closes the dialog if the page reports that all PCs
				// share a monitor, and then runs wizardAction either way.
				Task.Run(delegate
				{
					Thread.Sleep(10000);
					Application.Current.Dispatcher.Invoke(delegate
					{
						if (addPCPage != null && addPCPage.isAllSameMoniter())
						{
							window.Close();
						}
						wizardAction?.Invoke();
					});
				});
			}
			window.ShowDialog();
		}
		catch (Exception ex)
		{
			Logger.LogLine("[NetworkKVM] wiz show add pc page error failed exception=" + ex.Message);
		}
	}

	/// <summary>
	/// Reverses Page_Loaded's subscriptions and closes the resume spinner. Clearing _loaded lets
	/// the next load subscribe again.
	/// </summary>
	private void Page_Unloaded(object sender, RoutedEventArgs e)
	{
		if (_loaded)
		{
			_skvmControl.Started -= SKvm_Started;
			_skvmControl.Stopped -= SKvm_Stopped;
			_skvmControl.StatusUpdated -= SKvm_StatusUpdated;
			_skvmControl.ServiceStatusUpdated -= SKvm_ServiceStatusUpdated;
			_skvmControl.ResumeFinish -= CloseSpinner;
			_skvmControl.ResumeStart -= OpenSpinner;
			this.IsVisibleChanged -= IsShowSpinner;
			_skvmControl.DisplayChanged -= SKvm_DisplayChanged;
			ClientListView.AddPCClick -= ClientList_AddPCClick;
			MultipleDisplaysLayout.ClusterName -= ClusterName_Changed;
			_skvmControl.MultiDisplayRecentClusterUpdated -= SKvm_RecentClusterUpdated;
			if (_waitingDialog.IsVisible)
			{
				_waitingDialog.CloseDialog();
			}
			_loaded = false;
		}
	}

	/// <summary>
	/// WPF has already checked the clicked button, so checking the previous one again undoes that;
	/// the switch and the new check happen later in AskEndSessionIfOnline_SingleClicked.
	/// </summary>
	private void SingleDisplayRadioButton_Click(object sender, RoutedEventArgs e)
	{
		if (_previousSetupButton != sender)
		{
			NetworkKvmSetting setting = GetSetting();
			if (setting == null)
			{
				return;
			}
			if (_previousSetupButton != null)
			{
				_previousSetupButton.IsChecked = true;
			}
			AskEndSessionIfOnline_SingleClicked();
		}
	}

	/// <summary>
	/// If the KVM is stopped or offline it switches at once. Otherwise it asks first, and "Yes"
	/// resets the cluster before switching; "No" leaves the earlier setup and its checked button as
	/// they were. After a switch it resumes clusters and refreshes the UI.
	/// </summary>
	private async void AskEndSessionIfOnline_SingleClicked()
	{
		if (!_skvmControl.IsRunning() || !_skvmControl.IsOnline())
		{
			SwitchToSingleDisplay();
			MultipleResume();
			_skvmControl.UpdateUI();
			return;
		}
		ShowMsgDialog showMsgDialog = new ShowMsgDialog();
		showMsgDialog.SetButton("Yes", "No");
		string content = ((FrameworkElement)this).FindResource("NetworkKvmMainSwitchSetupWarning") as string;
		if (await showMsgDialog.ShowDialog("", content, isLang: false, "Yes", "No") == MyResult.Yes)
		{
			_skvmControl.resetCluster();
			SwitchToSingleDisplay();
			MultipleResume();
			_skvmControl.UpdateUI();
		}
	}

	/// <summary>
	/// Same flow as the single-display variant, ending in SwitchToMultipleDisplays.
	/// </summary>
	private async void AskEndSessionIfOnline_MultipleClicked()
	{
		if (!_skvmControl.IsRunning() || !_skvmControl.IsOnline())
		{
			SwitchToMultipleDisplays();
			MultipleResume();
			_skvmControl.UpdateUI();
			return;
		}
		ShowMsgDialog showMsgDialog = new ShowMsgDialog();
		showMsgDialog.SetButton("Yes", "No");
		string content = ((FrameworkElement)this).FindResource("NetworkKvmMainSwitchSetupWarning") as string;
		if (await showMsgDialog.ShowDialog("", content, isLang: false, "Yes", "No") == MyResult.Yes)
		{
			_skvmControl.resetCluster();
			SwitchToMultipleDisplays();
			MultipleResume();
			_skvmControl.UpdateUI();
		}
	}

	/// <summary>
	/// Centers the dialog on this page's window; for example a window at Left 100 and 800 wide with
	/// a 200-wide dialog gives Left = 100 + 400 − 100 = 400.
	/// </summary>
	private void CenterDialog(System.Windows.Window dialog)
	{
		System.Windows.Window window = System.Windows.Window.GetWindow(this);
		dialog.Left = window.Left + window.Width / 2.0 - dialog.Width / 2.0;
		dialog.Top = window.Top + window.Height / 2.0 - dialog.Height / 2.0;
	}

	/// <summary>
	/// Returns before any visible change when no setting is found, unlike SwitchToMultipleDisplays,
	/// which updates the UI first. Setup type 1 marks single display in the stored setting.
	/// </summary>
	public void SwitchToSingleDisplay()
	{
		NetworkKvmSetting setting = GetSetting();
		if (setting == null)
		{
			return;
		}
		_setup = SKvmSetup.SingleDisplay;
		SingleDisplayLayout.Visibility = Visibility.Visible;
		MultipleDisplaysLayout.Visibility = Visibility.Hidden;
		ClientListView.SetDragEnabled(enabled: true);
		SingleDisplayRadioButton.IsChecked = true;
		_previousSetupButton = SingleDisplayRadioButton;
		SettingLink.Visibility = Visibility.Visible;
		if (!setting.IsLastSetupSingleDisplay)
		{
			setting.SetLastSetupSingleDisplay();
		}
		setting.NetworkKVMSetupType = 1;
		setting.NetworkKVMSetupType_IsChecked = true;
		// A hint shown because of a "None" cluster is hidden again when the page returns to single
		// display, and the hint flag is cleared.
		if (ClusterNameNone && DDMNetworkKVMSettings.isNetworkKVMHintShowed())
		{
			ClientListView.AddPC_Tooltip.Visibility = Visibility.Collapsed;
			DDMNetworkKVMSettings.setNetworkKVMHintShowed(false);
		}
	}

	/// <summary>
	/// Raises ClusterName for listeners, then acts on the selection. "None" disconnects and resets
	/// the cluster on a worker thread; any other name is matched against the recent clusters, and
	/// the first match is switched to using the scan interface. The search stops when no interface
	/// is found.
	/// </summary>
	private async void RecentCluster_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		NetworkKvmSetting setting = GetSetting();
		if (setting == null)
		{
			return;
		}
		if (sender is System.Windows.Controls.ComboBox comboBox)
		{
			System.Windows.Controls.ComboBoxItem selectedCar = (System.Windows.Controls.ComboBoxItem)((Selector)comboBox).SelectedItem;
			ClusterName?.Invoke(sender, e);
			if (((ContentControl)selectedCar).Content.Equals("None"))
			{
				await Task.Run(delegate
				{
					_skvmControl.DisconnectSelf();
					_skvmControl.resetCluster();
				});
				return;
			}
			foreach (SkvmRecentCluster f in _skvmControl.GetRecentClusters())
			{
				if (!string.Equals(((ContentControl)selectedCar).Content.ToString(), f.ClusterName))
				{
					continue;
				}
				string scanNetworkInterface = GetScanNetworkInterface();
				if (string.IsNullOrWhiteSpace(scanNetworkInterface))
				{
					Logger.LogLine("[NetworkKVM] Can't find any network, auto connect failed");
					break;
				}
				try
				{
					await Task.Run(delegate
					{
						_skvmControl?.switchClusterAsync(f.ClusterId, scanNetworkInterface);
					});
				}
				catch (Exception ex)
				{
					Logger.LogLine("[NetworkKVM] Resume cluster " + f.ClusterName + " failed exception=" + ex.Message);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Runs when the control reports its recent clusters. The combo box is rebuilt from the list
	/// received on the UI thread.
	/// </summary>
	private void SKvm_RecentClusterUpdated(object sender, List<SkvmRecentCluster> recentclusters)
	{
		NetworkKvmSetting setting = GetSetting();
		if (setting == null)
		{
			return;
		}
		List<RecentCluster> recentClusters = new List<RecentCluster>();
		foreach (SkvmRecentCluster recentcluster in recentclusters)
		{
			RecentCluster recentCluster = new RecentCluster(recentcluster.ClusterId, recentcluster.ClusterName, recentcluster.AutoConnect, recentcluster.ContentTransfer, recentcluster.ClusterTimestamp, recentcluster.ClusterPreferMonitor);
			foreach (SkvmRecentClusterClient recentClusterClient in recentcluster.RecentClusterClients)
			{
				RecentClusterClient item = new RecentClusterClient(recentClusterClient.ClientId, recentClusterClient.SystemClientId, recentClusterClient.ClientName, recentClusterClient.Ip, recentClusterClient.OS, recentClusterClient.InputSource, recentClusterClient.Position, recentClusterClient.MonitorAmount, recentClusterClient.AutoConnectFeature, recentClusterClient.ContentTransferFeature);
				recentCluster.RecentClusterClients.Add(item);
			}
			recentClusters.Add(recentCluster);
		}
		Application.Current.Dispatcher.BeginInvoke((Action)delegate
		{
			// The handler is detached during the rebuild so that clearing items and setting the
			// selection do not trigger a disconnect or cluster switch.
			RecentClusterComboBox.SelectionChanged -= RecentCluster_SelectionChanged;
            RecentClusterComboBox.Items.Clear();
			PopulateRecentClusterList(recentclusters);
			RecentClusterComboBox.SelectionChanged += RecentCluster_SelectionChanged;
		}, DispatcherPriority.Normal);
	}

	/// <summary>
	/// Same rebuild as SKvm_RecentClusterUpdated, but it reads the clusters straight from the
	/// control on the calling thread.
	/// </summary>
	private void UpdateMultiDisplayList()
	{
		NetworkKvmSetting setting = GetSetting();
		if (setting == null)
		{
			return;
		}
		RecentClusterComboBox.SelectionChanged -= RecentCluster_SelectionChanged;
        RecentClusterComboBox.Items.Clear();
		List<SkvmRecentCluster> recentClusters = _skvmControl.GetRecentClusters();
		PopulateRecentClusterList(recentClusters);
		RecentClusterComboBox.SelectionChanged += RecentCluster_SelectionChanged;

	}

	/// <summary>
	/// Adds one item per cluster and then "None" last, and selects the item whose ClusterId equals
	/// the current one, else "None". For example clusters A and B with B current give A, B, None
	/// with B selected; a null list gives only None.
	/// </summary>
	private void PopulateRecentClusterList(List<SkvmRecentCluster> recentClusters)
	{
		System.Windows.Controls.ComboBoxItem noneItem = new System.Windows.Controls.ComboBoxItem();
		System.Windows.Controls.ComboBoxItem selectedItem = noneItem;
		string currentClusterId = _skvmControl.GetCurrentClusterId();
		if (recentClusters != null)
		{
			foreach (SkvmRecentCluster recentCluster in recentClusters)
			{
				System.Windows.Controls.ComboBoxItem clusterItem = new System.Windows.Controls.ComboBoxItem();
				((ContentControl)clusterItem).Content = recentCluster.ClusterName;
                RecentClusterComboBox.Items.Add(clusterItem);
				if (recentCluster.ClusterId.Equals(currentClusterId))
				{
					selectedItem = clusterItem;
				}
			}
		}
		((ContentControl)noneItem).Content = "None";
        RecentClusterComboBox.Items.Add(noneItem);
		RecentClusterComboBox.SelectedItem = selectedItem;
	}

	/// <summary>
	/// Same check-and-revert pattern as SingleDisplayRadioButton_Click, for the multiple-display
	/// choice.
	/// </summary>
	private void MultipleDisplaysRadioButton_Click(object sender, RoutedEventArgs e)
	{
		if (_previousSetupButton != sender)
		{
			NetworkKvmSetting setting = GetSetting();
			if (setting == null)
			{
				return;
			}
			if (_previousSetupButton != null)
			{
				_previousSetupButton.IsChecked = true;
			}
			AskEndSessionIfOnline_MultipleClicked();
		}
	}

	/// <summary>
	/// Updates the layout, radio button and links before looking up the setting, so the UI switches
	/// even when no setting is found. Setup type 2 marks multiple displays.
	/// </summary>
	public void SwitchToMultipleDisplays()
	{
		_setup = SKvmSetup.MultipleDisplay;
		SingleDisplayLayout.Visibility = Visibility.Hidden;
		MultipleDisplaysLayout.Visibility = Visibility.Visible;
		ClientListView.SetDragEnabled(enabled: false);
		MultipleDisplaysRadioButton.IsChecked = true;
		_previousSetupButton = MultipleDisplaysRadioButton;
		SettingLink.Visibility = Visibility.Visible;
		RepositionScreenLink.Visibility = Visibility.Hidden;
		NetworkKvmSetting setting = GetSetting();
		if (setting == null)
		{
			return;
		}
		if (!setting.IsLastSetupMultipleDisplays)
		{
			setting.SetLastSetupMultipleDisplays();
		}
		setting.NetworkKVMSetupType = 2;
		setting.NetworkKVMSetupType_IsChecked = true;
	}

	/// <summary>
	/// Cancels any resume in progress before offering to stop the KVM for the setup wizard.
	/// </summary>
	private void SetupWizardLink_Click(object sender, RoutedEventArgs e)
	{
		_skvmControl.CancelResume();
		AskStopKvmIfIsOn(sender, e);
	}

	/// <summary>
	/// While the KVM is running, asks for confirmation; "Yes" disconnects and resets the cluster on
	/// a worker thread and only then raises SetupWizardLinkClicked. If the KVM is not running it
	/// returns without raising the event.
	/// </summary>
	private async void AskStopKvmIfIsOn(object sender, RoutedEventArgs e)
	{
		if (Interlocked.CompareExchange(ref _execAskStopKvmIfIsOn, 1, 0) != 0)
		{
			return;
		}
		if (!_skvmControl.IsRunning())
		{
			return;
		}
		NetworkKVMShowMsgDialog networkKVMShowMsgDialog = new NetworkKVMShowMsgDialog();
		networkKVMShowMsgDialog.SetButton("Yes", "No");
		string content = ((FrameworkElement)this).FindResource("NetworkKvmMainSetupWizardWarning") as string;
		if (await networkKVMShowMsgDialog.ShowDialog("", content, isLang: false, "Yes", "No") == MyResult.Yes)
		{
			await Task.Run(delegate
			{
				_skvmControl.DisconnectSelf();
				_skvmControl.resetCluster();
			});
			this.SetupWizardLinkClicked?.Invoke(this, e);
		}
		// Puts the guard back to 0 so the wizard link can ask again.
		Interlocked.CompareExchange(ref _execAskStopKvmIfIsOn, 0, 1);
	}

	private void SettingLink_Click(object sender, RoutedEventArgs e)
	{
		this.KVMSettingLinkClicked?.Invoke(this, e);
	}
	/// <summary>
	/// Resumes all recent clusters on the chosen network interface; it needs a setting and an
	/// interface, and logs and returns otherwise. It passes no cancellation token, so stopping a
	/// resume goes through cancelResume calling CancelResume on the control. A null result is only
	/// logged.
	/// </summary>
	public async void MultipleResume()
	{
		NetworkKvmSetting setting = GetSetting();
		if (setting == null)
		{
			return;
		}
		string scanNetworkInterface = GetScanNetworkInterface();
		if (string.IsNullOrWhiteSpace(scanNetworkInterface))
		{
			Logger.LogLine("[NetworkKVM] Can't find any network, auto connect failed");
			return;
		}
		Application.Current.Dispatcher.Invoke(delegate
		{
			_waitingDialog.btnCancel_NetworkKVMSpinnerDialog.Visibility = Visibility.Visible;
		}, DispatcherPriority.Normal);
		try
		{
			AutoConnectResult autoConnectResult = await _skvmControl.ResumeAllRecentClustersWithInterface(scanNetworkInterface, default(CancellationToken));
			if (autoConnectResult == null)
			{
				Logger.LogLine("[NetworkKVM] Start Resume Cluster failed");
			}
		}
		catch (Exception ex)
		{
			Logger.LogLine($"[NetworkKVM] Resume cluster {ClusterName} failed exception={ex.Message}");
		}
	}

	/// <summary>
	/// Keeps the saved interface id if it is still in the available list, otherwise uses the first
	/// available one; for example saved "X" with available [Y, Z] gives "Y". With no networks it
	/// returns the saved id, which may be null.
	/// </summary>
	private string GetScanNetworkInterface()
	{
		NetworkKvmSetting networkKvmSetting = GetSetting();
		string networkInterfaceId = networkKvmSetting?.ScanInterfaceId;
		List<NetworkItem> availableNetworks = NetworkUtils.GetInstance().GetAvailableNetworks();
		if (availableNetworks.FirstOrDefault((NetworkItem x) => x.Id == networkInterfaceId) == null && availableNetworks.Count > 0)
		{
			networkInterfaceId = availableNetworks[0].Id;
		}
		return networkInterfaceId;
	}

	private void SKvm_DisplayChanged(object sender, EventArgs e)
	{
		Application.Current.Dispatcher.BeginInvoke((Action)delegate
		{
			_skvmControl.UpdateUI();
		}, DispatcherPriority.Normal);
	}

	/// <summary>
	/// Fills four PiP/PbP slots, with 0 meaning empty. First, client sources also on the monitor go
	/// to that source's monitor index. Next, the other client sources take the first free slots.
	/// Last, any slot still empty takes the monitor source at the same index, so monitorSources
	/// needs at least four entries when slots remain.
	/// </summary>
	public void AutoInputSelect()
	{
		int[] clientSources = _skvmControl.GetInputSources();
		int[] monitorSources = DDMSKvmSystemManager.GetInstance().GetInputSources();
		int remaining = 4;
		int[] selectedSources = new int[4];
		foreach (int source in clientSources)
		{
			int index = Array.IndexOf(monitorSources, source);
			if (index != -1)
			{
				selectedSources[index] = source;
				remaining--;
			}
		}
		// Example: monitor [15,17,18,27] and client [17,99]: the first pass gives [0,17,0,0] with
		// 3 remaining, this pass gives [99,17,0,0] with 2, and the last pass gives [99,17,18,27].
		if (remaining > 0)
		{
			foreach (int source in clientSources)
			{
				int index = Array.IndexOf(monitorSources, source);
				if (index != -1)
				{
					continue;
				}
				int freeSlot = Array.IndexOf(selectedSources, 0);
				if (freeSlot == -1)
				{
					break;
				}
				selectedSources[freeSlot] = source;
				remaining--;
				if (remaining == 0)
				{
					break;
				}
			}
		}
		if (remaining > 0)
		{
			for (int j = 0; j < selectedSources.Length; j++)
			{
				if (selectedSources[j] == 0)
				{
					selectedSources[j] = monitorSources[j];
				}
			}
		}
		DDMSKvmSystemManager.GetInstance().SetPipPbpSources(selectedSources);
	}

	private void RepositionScreenLink_Click(object sender, RoutedEventArgs e)
	{
		Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate
		{
			CustomWindowRepositionScreen customWindowRepositionScreen = (CustomWindowRepositionScreen)MISC.CustomWindowRepositionScreenForShowDialog("NetworkKvmRepositionScreenPage");
			customWindowRepositionScreen.ShowDialog();
		});
	}

	/// <summary>
	/// Clears FormHandler's NavigationWindowShow flag when the window closes.
	/// </summary>
	private void Window_Closed(object sender, EventArgs e)
	{
		FormHandler.GetInstance().NavigationWindowShow = false;
	}

	/// <summary>
	/// The toggle button can be pressed only while the service status is Valid.
	/// </summary>
	private void SKvm_ServiceStatusUpdated(object sender, SKvmServiceStatusForUi e)
	{
		Application.Current.Dispatcher.BeginInvoke((Action)delegate
		{
			bool isValid = e.Status == SKvmServiceStatusForUi.ServiceStatus.Valid;
			SetKvmToggleButtonEnabled(isValid);
		}, DispatcherPriority.Normal);
	}

	/// <summary>
	/// Reads the setup from the control, which may differ from _setup on this page.
	/// </summary>
	public SKvmSetup GetSetup()
	{
		return _skvmControl.GetSetup();
	}

	/// <summary>
	/// Returns a single-display add-PC page that is already scanning, ready for the ShowAddPC
	/// overload that takes a page, or null if creating it threw.
	/// </summary>
	public NetworkKvmAddPCPage GetAddpcPageWithScan()
	{
		try
		{
			NetworkKvmAddPCPage networkKvmAddPCPage = new NetworkKvmAddPCPage();
			networkKvmAddPCPage.SetSetup(SKvmSetup.SingleDisplay);
			networkKvmAddPCPage.StartScan();
			return networkKvmAddPCPage;
		}
		catch (Exception ex)
		{
			Logger.LogLine("[NetworkKVM] wiz Scan error failed exception=" + ex.Message);
			return null;
		}
	}

	/// <summary>
	/// False when no monitor info is available or reading it throws; InitKvmModeComboBox hides USB
	/// KVM when this is true.
	/// </summary>
	private bool IsiMSTOn()
	{
		try
		{
			MonitorInfo currentMonitorInfo = GetCurrentMonitorInfo();
			if (currentMonitorInfo == null)
			{
				return false;
			}
			return currentMonitorInfo.iMST;
		}
		catch (Exception ex)
		{
			TryCacheLogger.LogLine(ex.ToString());
			return false;
		}
	}

	/// <summary>
	/// False when the control is null or the call throws.
	/// </summary>
	private bool IsHybridPBP()
	{
		try
		{
			bool isHybrid = _skvmControl?.IsHybridMode() ?? false;
			return isHybrid;
		}
		catch (Exception ex)
		{
			TryCacheLogger.LogLine(ex.ToString());
			return false;
		}
	}

	/// <summary>
	/// Handler for ResumeStart; the spinner opens only if the page is visible and it is not already
	/// open.
	/// </summary>
	public void OpenSpinner(object sender, EventArgs e)
	{
		if (this.IsVisible && !isspinneron)
		{
			isspinneron = true;
			_waitingDialog.ShowWaitDialog(Application.Current.FindResource("ResumeCluster") as string, 0);
		}
	}

	/// <summary>
	/// Handler for ResumeFinish and the closing half of IsShowSpinner.
	/// </summary>
	public void CloseSpinner(object sender, EventArgs e)
	{
		if (isspinneron)
		{
			isspinneron = false;
			_waitingDialog.CloseDialog();
		}
	}

	/// <summary>
	/// Spinner cancel: stops the resume, resets the cluster, refreshes the UI and selects "None" in
	/// the recent-cluster list.
	/// </summary>
	private void cancelResume(object sender, RoutedEventArgs e)
	{
		_skvmControl?.CancelResume();
		_skvmControl?.resetCluster();
		_skvmControl?.UpdateUI();
        foreach (var item in RecentClusterComboBox.Items)
        {
			if(item is System.Windows.Controls.ComboBoxItem cbItem)
            {
				// Reference comparison matches because "None" content comes from the same string
				// literal in PopulateRecentClusterList, and identical C# string literals are
				// interned.
				if (cbItem.Content == (object)"None")
                {
					Application.Current.Dispatcher.Invoke(delegate
					{
						RecentClusterComboBox.SelectedItem = item;
					}, DispatcherPriority.Normal);
					break;
                }
            }
        }
	}

	private void Button_Click(object sender, RoutedEventArgs e)
	{
		UpdateUiAction();
	}

	private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
	}

	private void UpdateUiAction()
	{
	}
}
