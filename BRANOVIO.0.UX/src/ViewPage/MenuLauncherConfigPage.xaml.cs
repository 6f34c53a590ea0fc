/*
 * Lets the user pick an ordered list of up to five menu launcher functions for the current monitor
 * and saves every edit. On load it reads the monitor key and model from the DDMHandler singleton,
 * loads the stored order and the model's default order, then probes the monitor's capabilities to
 * build the supported list and drop unsupported functions from both orders. Each entry in
 * MenuFuncOrder becomes one MenuLauncherConfigGrid row whose grid ID is its position. Selection,
 * add, delete and reset handlers all edit MenuFuncOrder in place and call SavePreference. On
 * unload the final order is sent as telemetry.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using DDMExtension.Utility;

using DorreTia;


using BRANOVIO._0_UX.UIComponent;
using BRANOVIO._0_UX.DorreTia.Utility;
using DorreTia.UISetting;
using DorreTia.Utility;
using System.Windows.Threading;
using System;
using DorreTia.Data;
using static DorreTia.Data.TelemEventData;

using DDMExtension.DDMHandler;

namespace BRANOVIO._0_UX.ViewPage
{
	/// <summary>
	/// MenuLauncherConfigPage.xaml 的互動邏輯
	/// </summary>

	using global::DorreTia.Monitor;
	using global::DorreTia.UISetting;
	using global::DorreTia.Utility;
	using global::DDMExtension.DDMHandler;
	using global::DorreTia;
	using System.Collections.Generic;
	using System.Windows.Controls;
	using System.Linq;

	using BRANOVIO._0_UX.UIComponent;
	using BRANOVIO._0_UX.DorreTia.Utility;
	using static DDMExtension.Utility.MISCEX;
	using global::DorreTia.Data;
	using static global::DorreTia.Data.TelemEventData;
	using ApplicationSettings = global::DorreTia.Data.TelemEventData.ApplicationSettings;
	using Menu = global::Personalize.Menu;

	public partial class MenuLauncherConfigPage : Page
	{
		private DDMHandler hDDM;
		/// <summary>
		/// Replaced in initSetting by the stored order for this monitor. Each MenuFuncOrder value
		/// is both a Menu value and an index into MonitorCategoryTable.totalFuncs, one per row, in
		/// row order.
		/// </summary>
		private MenuLauncherOrderSetting MenuOrderSetting = new MenuLauncherOrderSetting("", "");

		private string sCurrMonitorKey = "";
		private string sModelName = "";
		/// <summary>
		/// Stays -1 until Page_Loaded copies the handler's current index.
		/// </summary>
		private int iCurrMonitorIdx = -1;
		/// <summary>
		/// Menu values this monitor can show. Filled by FindSupportFuncs and passed to every row's
		/// dropdown. Its count caps how many rows Add may create.
		/// </summary>
		List<int> TotalSupportFuncs = new List<int>();
		/// <summary>
		/// The model's default order with unsupported functions removed. InitSpInput compares row
		/// positions against its length.
		/// </summary>
		private List<int> DefaultFuncOrder;
		public MenuLauncherConfigPage()
		{
			InitializeComponent();
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			// The monitor is read once per load, and sModelName keys every category-table lookup
			// below.
			hDDM = DDMHandler.GetInstance();
			sCurrMonitorKey = hDDM.sCurrMonitorKey;
			iCurrMonitorIdx = hDDM.iCurrMonitorIndex;
			sModelName = hDDM.monitorInfos[iCurrMonitorIdx].name;
			// Must follow the assignments above because init reads hDDM, the key and the model
			// name.
			init();
		}

		private void Page_Unloaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Six slots default to "NA", and each configured function fills the slot at its
				// position. For example, order [3, 0] sets Function1 to Menu 3's name, Function2
				// to Menu 0's name and leaves the other four as "NA".
				string[] Function = new string[] { "NA", "NA", "NA", "NA", "NA", "NA" };
				for (int i = 0; i < MenuOrderSetting.MenuFuncOrder.Count; i++)
				{
					Function[i] = ((Menu)MenuOrderSetting.MenuFuncOrder[i]).ToString();
				}

				ApplicationSettings launcherFunction = new ApplicationSettings()
				{
					LauncherFunction = MenuOrderSetting.MenuFuncOrder.Count.ToString(),

					Function1 = Function[0],
					Function2 = Function[1],
					Function3 = Function[2],
					Function4 = Function[3],
					Function5 = Function[4],
					Function6 = Function[5]
				};
				DDMHandler.GetInstance().TelemetryHandler.Send(EventTag.ApplicationSettings, launcherFunction);
			}
			catch (Exception ex)
			{
				// The failure is only logged, so unloading continues.
				Logger.LogLine(ex.ToString(), LogLevel.Error);
			}
		}

		public void init()
		{
			// The order matters. FindSupportFuncs prunes the lists that initSetting loads, and
			// InitSpInput builds rows from the pruned lists.
			initSetting();
			FindSupportFuncs();
			InitSpInput();
		}

		private void initSetting()
		{
			MenuOrderSetting = ClassMenuLauncherOrderSetting.GetInstance().GetOrderSetting(sCurrMonitorKey,sModelName);
			DefaultFuncOrder = MonitorCategoryTable.getDefaultFuncOrder(hDDM.monitorInfos[hDDM.iCurrMonitorIndex].name);
		}
		private void FindSupportFuncs()
		{

			MISC misc = new MISC();
			
			// Starts from the model's table list, then each capability check below adds or removes
			// one function.
			TotalSupportFuncs = MonitorCategoryTable.getTotalSupportFunc(sModelName);
			string SeriesName = MonitorCategoryTable.GetModelSeires(sModelName);
			//check audio
			if (misc.isMonitorSupportAudio())
			{
				if (!TotalSupportFuncs.Contains((int)Menu.Audio))
					TotalSupportFuncs.Add((int)Menu.Audio);
			}
			else
			{
				if (TotalSupportFuncs.Contains((int)Menu.Audio))
				{
					TotalSupportFuncs.Remove((int)Menu.Audio);
				}
				if (MenuOrderSetting.MenuFuncOrder.Contains((int)Menu.Audio))
				{
					MenuOrderSetting.MenuFuncOrder.Remove((int)Menu.Audio);
				}

				// Pruned from the default order too, so the row-position test in InitSpInput and a
				// later reset both see the reduced list.
				DefaultFuncOrder.Remove((int)Menu.Audio);
			}

			// AutoKVM counts as supported with network KVM, or with USB upstream and at least two
			// upstream ports. For example, one port and no network KVM removes it.
			if (misc.isMonitorSupportNetworkKVM() || (misc.isMonitorSupportUSBUpStream() && !(misc.parseSupportUSBUpstreamPortList().Count < 2)))
			{
				if (!TotalSupportFuncs.Contains((int)Menu.AutoKVM))
					TotalSupportFuncs.Add((int)Menu.AutoKVM);
			}
			else
			{
				if (TotalSupportFuncs.Contains((int)Menu.AutoKVM))
				{
					TotalSupportFuncs.Remove((int)Menu.AutoKVM);
				}
				if (MenuOrderSetting.MenuFuncOrder.Contains((int)Menu.AutoKVM))
				{
					MenuOrderSetting.MenuFuncOrder.Remove((int)Menu.AutoKVM);
				}
				DefaultFuncOrder.Remove((int)Menu.AutoKVM);

			}

			// EcoPower is added only when the capability string has "EC" and the series is not
			// "AW". On an AW model whose table list already has EcoPower, it stays.
			if (misc.isCapabilityStringContainKey("EC"))
			{
				if (!TotalSupportFuncs.Contains((int)Menu.EcoPower) && SeriesName != "AW")
					TotalSupportFuncs.Add((int)Menu.EcoPower);
			}
			else
			{
				if (TotalSupportFuncs.Contains((int)Menu.EcoPower))
				{
					TotalSupportFuncs.Remove((int)Menu.EcoPower);
				}
				if (MenuOrderSetting.MenuFuncOrder.Contains((int)Menu.EcoPower))
				{
					MenuOrderSetting.MenuFuncOrder.Remove((int)Menu.EcoPower);
				}
				DefaultFuncOrder.Remove((int)Menu.EcoPower);
			}

			MonitorInfo monitor = MISCEX.GetMonitorInfo(int.MinValue);
			// Display is removed from all three lists when the Display-page check on this monitor
			// info fails.
			if (!MonitorCapabilities.IsDDMShowDisplayPage(monitor))
			{
				if (TotalSupportFuncs.Contains((int)Menu.Display))
				{
					TotalSupportFuncs.Remove((int)Menu.Display);
				}
				if (MenuOrderSetting.MenuFuncOrder.Contains((int)Menu.Display))
				{
					MenuOrderSetting.MenuFuncOrder.Remove((int)Menu.Display);
				}
				DefaultFuncOrder.Remove((int)Menu.Display);
			}

			// Add is disabled at five entries, or once every supported function is already listed.
			if (MenuOrderSetting.MenuFuncOrder.Count >= 5 || MenuOrderSetting.MenuFuncOrder.Count == TotalSupportFuncs.Count)
				btnAddFunc.IsEnabled = false;
			else
				btnAddFunc.IsEnabled = true;
		}

		private void InitSpInput()
		{
			List<string> DropBoxList = new List<string>();
			List<MenuLauncherConfigGrid> listGrid = new List<MenuLauncherConfigGrid>();
			bool bDefaultFunction=false;
			// Each row's grid ID is i, and the handlers use that ID as the row's index into
			// MenuFuncOrder.
			for (int i = 0; i < MenuOrderSetting.MenuFuncOrder.Count; i++)
			{
				MenuLauncherConfigGrid grid = new MenuLauncherConfigGrid();
				// Once i reaches the default order's length, the flag stays true for all later
				// rows. With a default length of 3 and five entries, rows 0 to 2 get false and
				// rows 3 and 4 get true.
				if (!(i < DefaultFuncOrder.Count))
					bDefaultFunction = true;
				grid.setInput(sModelName,i, MonitorCategoryTable.totalFuncs, TotalSupportFuncs, MenuOrderSetting.MenuFuncOrder[i],bDefaultFunction);
				grid.cbFunctionItem.SelectionChanged += cbFunctionItem_SelectionChanged;
				grid.btnDelete.Click += btnDelete_Click;
				listGrid.Add(grid);
			}
			
			// Rows are built first and swapped into the panel on the dispatcher. Clearing first
			// lets delete and reset rebuild without leaving old rows behind.
			Application.Current.Dispatcher.BeginInvoke(
						DispatcherPriority.Normal,
						new System.Action(() =>
						{
							stpFunctionConfig.Children.Clear();
							foreach (MenuLauncherConfigGrid grid in listGrid)
							{
								stpFunctionConfig.Children.Add(grid);
							}

						}));
		}

		private void cbFunctionItem_SelectionChanged(object sender, RoutedEventArgs e)
		{
			// The Tag is the changed row's position. If another row already shows the chosen text,
			// the two swap: with rows [Audio, Display], picking Display in row 0 sets row 1 to
			// Audio and then row 0 to Display.
			ComboBox comboBox = ((ComboBox)sender);
			int iComboBoxIndexTag = (int)comboBox.Tag;
			string sComboBoxSelectedItem = comboBox.SelectedItem.ToString();
			int iSelectedItemIdx = 0;
			foreach (UIElement uIElement in stpFunctionConfig.Children)
			{
				if (uIElement is MenuLauncherConfigGrid)
				{
					MenuLauncherConfigGrid grid = ((MenuLauncherConfigGrid)uIElement);
					int iTempIndex = grid.getGridID();
					if (sComboBoxSelectedItem == grid.getFuncItem() &&
						iTempIndex != iComboBoxIndexTag)
					{
						//----change last one menu func to another
						grid.cbFunctionItem.SelectionChanged -= cbFunctionItem_SelectionChanged;

						// MenuFuncOrder still holds this row's old value here, so the other row
						// receives the function being replaced.
						// UP series models show brightness and contrast under the luminance label,
						// and the row's text is matched by that label.
						string localStr = MenuLauncherConfigGrid.FuncName(sModelName, MonitorCategoryTable.totalFuncs[MenuOrderSetting.MenuFuncOrder[iComboBoxIndexTag]]);
						// The handler is detached around this call so the programmatic change does
						// not re-run this method for the other row.
						grid.SetFuncItem(localStr);

						grid.cbFunctionItem.SelectionChanged += cbFunctionItem_SelectionChanged;
						MenuOrderSetting.MenuFuncOrder[iTempIndex] = MenuOrderSetting.MenuFuncOrder[iComboBoxIndexTag];
						break;
					}
				}
			}
			
			//------get current menu func idx
			for (int i = 0; i < MonitorCategoryTable.totalFuncs.Length; i++)
			{
				// Display text is mapped back to an index by comparing per-model names. If nothing
				// matches, the index stays 0.
				if (MenuLauncherConfigGrid.FuncName(sModelName, MonitorCategoryTable.totalFuncs[i]) == sComboBoxSelectedItem)
				{
					iSelectedItemIdx = i;
					break;
				}
			}
			//------update new menu func idx
			MenuOrderSetting.MenuFuncOrder[iComboBoxIndexTag] = iSelectedItemIdx;

			// Every selection change is persisted immediately.
			MenuOrderSetting.SavePreference();
		}

		private void btnAddFunc_Click(object sender, RoutedEventArgs e)
		{
			// Adds the first supported function not yet in the order as a new last row, whose ID
			// is the new last index.
			if (MenuOrderSetting.MenuFuncOrder.Count < 5)
			{
				List<string> DropBoxList = new List<string>();
				List<MenuLauncherConfigGrid> listGrid = new List<MenuLauncherConfigGrid>();
				MenuLauncherConfigGrid grid = new MenuLauncherConfigGrid();
				foreach (int item in TotalSupportFuncs)
				{
					Menu FuncTag = (Menu)item;

					if (!MenuOrderSetting.MenuFuncOrder.Contains((int)FuncTag))
					{
						MenuOrderSetting.MenuFuncOrder.Add((int)FuncTag);
						grid.setInput(sModelName, MenuOrderSetting.MenuFuncOrder.Count - 1, MonitorCategoryTable.totalFuncs, TotalSupportFuncs, (int)FuncTag,true);
						grid.cbFunctionItem.SelectionChanged += cbFunctionItem_SelectionChanged;
						grid.btnDelete.Click += btnDelete_Click;
						listGrid.Add(grid);
						break;
					}
				}

				// The panel update and the button check run later on the dispatcher, while the
				// save below runs at once.
				Application.Current.Dispatcher.BeginInvoke(
						DispatcherPriority.Normal,
						new System.Action(() =>
						{
							stpFunctionConfig.Children.Add(grid);
							if (MenuOrderSetting.MenuFuncOrder.Count >= 5 || MenuOrderSetting.MenuFuncOrder.Count == TotalSupportFuncs.Count)
								btnAddFunc.IsEnabled = false;
						}));
				MenuOrderSetting.SavePreference();
			}
		}

		/// <summary>
		/// The button's Tag equals its row's grid ID. The entry at that index is removed and all
		/// rows are rebuilt, so the IDs renumber from 0. Deleting row 1 of 4 makes the old rows 2
		/// and 3 become rows 1 and 2.
		/// </summary>
		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			Button clickedButton = (Button)sender;
			string sClickedButtonTag = clickedButton.Tag.ToString();//reomove grid according to the grid'ID which is equal with button's Tag
			foreach (UIElement uIElement in stpFunctionConfig.Children)
			{
				if (uIElement is MenuLauncherConfigGrid)
				{
					MenuLauncherConfigGrid grid = (MenuLauncherConfigGrid)uIElement;
					int iClickedGridIndex = Convert.ToInt32(sClickedButtonTag);
					if (iClickedGridIndex == grid.getGridID())
					{
						stpFunctionConfig.Children.Remove(grid);
						MenuOrderSetting.MenuFuncOrder.RemoveAt(iClickedGridIndex);
						MenuOrderSetting.SavePreference();
						InitSpInput();
						// Required because the panel's children were just changed, so the loop
						// must not continue.
						break;
					}
				}
			}

			if (MenuOrderSetting.MenuFuncOrder.Count < 5)
				btnAddFunc.IsEnabled = true;
		}


		/// <summary>
		/// Truncation happens before pruning. A six-entry default with an unsupported Audio among
		/// its first five leaves four rows. FindSupportFuncs also rebuilds TotalSupportFuncs before
		/// the button check.
		/// </summary>
		private void ResetAll_Click(object sender, RoutedEventArgs e)
		{
			List<int> defaultOrder = MonitorCategoryTable.getDefaultFuncOrder(hDDM.monitorInfos[hDDM.iCurrMonitorIndex].name);
			MenuOrderSetting.MenuFuncOrder = defaultOrder;
			if (MenuOrderSetting.MenuFuncOrder.Count > 5)
			{
				MenuOrderSetting.MenuFuncOrder = MenuOrderSetting.MenuFuncOrder.GetRange(0, 5);
			}
			FindSupportFuncs();
			MenuOrderSetting.SavePreference();
			InitSpInput();
			if (MenuOrderSetting.MenuFuncOrder.Count >= 5 || MenuOrderSetting.MenuFuncOrder.Count == TotalSupportFuncs.Count)
				btnAddFunc.IsEnabled = false;
			else
				btnAddFunc.IsEnabled = true;
		}
	}
}
