/*
 * Builds a page where the user picks a PxP layout for the monitor returned by
 * MISCEX.GetMonitorInfo. On load, the supported modes are read into PIPPBPInputs and sorted into
 * full, PIP and PBP groups. Each group is shown as KVMPagePxPListView rows on spFull, spPIP and
 * spPBP, and the tab for an unsupported kind is removed. A mouse selection or an Enter press
 * commits a mode: it goes into the page setting, is reported through DoDelegate with UpdatePIPPBP,
 * and is sent to the monitor on a background thread, while arrow and Tab keys only record a
 * candidate. Most UI work is queued on the dispatcher, so the queuing order decides what exists
 * when each action runs.
 */
using BRANOVIO._0_UX.DorreTia.Utility;
using BRANOVIO._0_UX.UI.UIComponent.KVM;
using BRANOVIO._0_UX.ViewPage.KVM;
using DDMExtension.Utility;
using DorreTia;
using DorreTia.Communication;
using DorreTia.Monitor;
using DorreTia.UISetting;
using DorreTia.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace BRANOVIO._0_UX.ViewPage
{
    /// <summary>
    /// Interaction logic for KVMConfigureScreenPage.xaml
    /// </summary>
    public partial class KVMConfigureScreenPage : KVMPageBase
    {
        /// <summary>
        /// Set while code changes selections itself, so that onLVSelectionChanged and
        /// gvPIPPBP_KeyDown return early instead of treating the change as a user choice; each
        /// queued UI action sets it on entry and clears it on exit.
        /// </summary>
        bool blockHandlers = false;
        /// <summary>
        /// Supported modes for the current monitor, filled by initPIPPBPInputs; it stays empty when
        /// no monitor info is found, and it is what onChildDelegate hands out for param1 3.
        /// </summary>
        List<PIPPBPStructure> PIPPBPInputs = new List<PIPPBPStructure>();
        MISC misc = new MISC();
        /// <summary>
        /// Last committed mode; gvPIPPBP_KeyDown compares it with CurrentSelectedItem to tell
        /// whether an arrow-key candidate is still pending.
        /// </summary>
        PIPPBPStructure LastSelectedItem = null;
        /// <summary>
        /// Candidate or committed mode, updated by arrow or Tab navigation, mouse selection, focus
        /// and Enter.
        /// </summary>
        PIPPBPStructure CurrentSelectedItem = null;
        ListView CurrentListView = null;
        /// <summary>
        /// Previous value of CurrentListView; UpdatePBPListTabSelectedItem uses it to clear the row
        /// that held the earlier PBP selection.
        /// </summary>
        ListView LastListView = null;
        /// <summary>
        /// Set when the PIP list's selection moves by keyboard and cleared when Enter commits from
        /// that list; it makes Enter keep the recorded candidate instead of jumping to the first
        /// item.
        /// </summary>
        bool IsPIPSelectedChange = false;

        public KVMConfigureScreenPage(onDelegateHandler dh)
        {
            // The parent's handler is attached before InitializeComponent, so it is already in
            // place for any event raised while the XAML loads.
            OnDelegate += dh;

            InitializeComponent();
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Cleared on every load so that a flag left set by an earlier visit cannot block the
            // handlers.
            blockHandlers = false;
            init();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        #region EventHandler
        /// <summary>
        /// Serves data requests from child list views: for GetPXPItemSource, param1 3 returns
        /// PIPPBPInputs and 0 returns GetSetting(). Any other job or parameter returns the boxed
        /// int.MinValue, so callers must check the type before casting.
        /// </summary>
        private object onChildDelegate(MessageObject mo)
        {
            object obj = int.MinValue;
            switch (mo.job)
            {
                case TargetJob.GetPXPItemSource:
                    switch (mo.param1)
                    {
                        case 3:
                            obj = PIPPBPInputs;
                            break;
                        case 0:
                            obj = GetSetting();
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return obj;

        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                Button btn = sender as Button;
                switch (btn.Name)
                {
                    case "btnToggle":
                        var cur_mode = GetPxPMode();
                        // The toggle only acts while the monitor is in one of the two PIP modes;
                        // in any other mode the click does nothing.
                        if ((cur_mode == (int)PIPPBPMode.UpperLeft || cur_mode == (int)PIPPBPMode.PixelByPixel_2))
                        {
                            // The monitor call runs on a new thread so that it does not hold the
                            // UI thread; the page state is not updated here.
                            Thread applyThread = new Thread(() =>
                            {
                                MISCEX.SetPIPPBPMode(MISCEX.GetMonitorInfo(int.MinValue), 2);
                            });
                            applyThread.Start();
                        }
                        break;
                    case "btnClose":
                    case "btnOK":
                    case "btnNext":
                        // Close, OK and Next all shut the hosting window; this page does not
                        // commit anything at that point.
                        Close();
                        break;
                }
            }
        }
        #endregion EventHandler 

        private void Close()
        {
            Window window = Window.GetWindow(this);
            window.Close();
        }

        #region Init
        private void init()
        {
            initUIComponent();
        }
        private void initUIComponent()
        {
            // The setting is read once here and passed to each init step, so all of them see the
            // same PxPMode.
            KVMSetting setting = GetSetting();
            // Must run before initSpPxP, which builds its groups from PIPPBPInputs.
            initPIPPBPInputs();
            initSpPxP(setting);
            initBtnNext(setting);
            initBtnToggle(setting);
        }
        private void initPIPPBPInputs()
        {
            MonitorInfo monitorInfo = MISCEX.GetMonitorInfo(int.MinValue);
            if (monitorInfo == null) return;
            PIPPBPInputs = MonitorCapabilities.GetMonitorSupportPXPModes(monitorInfo);
        }
        private void initSpPxP(KVMSetting setting)
        {
            bool bIsFull = false;
            bool bIsPIP = false;
            bool bIs2Windows = false, bIs3Windows = false, bIs4Windows = false;
            // A mode with one window counts as full. A two-window mode counts as PIP only when it
            // is UpperLeft or PixelByPixel_2, and every other two-window mode counts as PBP, as do
            // all three- and four-window modes. Modes with other window counts set no flag.
            foreach (var item in PIPPBPInputs)
            {
                switch (item.windowCount)
                {
                    case 1:
                        bIsFull = true;
                        break;
                    case 2:
                        if (item.mode == (int)PIPPBPMode.UpperLeft || item.mode == (int)PIPPBPMode.PixelByPixel_2)
                        {
                            bIsPIP = true;
                        }
                        else
                        {
                            bIs2Windows = true;
                        }
                        break;
                    case 3:
                        bIs3Windows = true;
                        break;
                    case 4:
                        bIs4Windows = true;
                        break;
                }
            }
            // A null setting falls back to the Off mode. If the key is missing, selectedItem stays
            // null and no row starts out selected.
            InputSelectStructure.PIPPBPMode.TryGetValue(setting?.PxPMode ?? (int)PIPPBPMode.Off, out PIPPBPStructure selectedItem);

            bool isMonitorSupportPIP = misc.isMonitorSupportPIP();
            bool isMonitorSupportPBP = misc.isMonitorSupportPBP();

            // The capability checks run before this point and the results are captured, so the
            // queued action only touches controls.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                blockHandlers = true;
                // When only one of PIP and PBP is unsupported, its tab is removed. The
                // StyleOnlyOne style goes on the remaining tab only when that tab is also absent
                // from the control.
                if (!isMonitorSupportPIP)
                {
                    tabControl.Items.Remove(tabPIP);

                    if (!tabControl.Items.Contains(tabPBP))
                    {
                        tabPBP.Style = (Style)FindResource("StyleOnlyOne");
                    }
                }

                if (!isMonitorSupportPBP)
                {
                    tabControl.Items.Remove(tabPBP);

                    if (!tabControl.Items.Contains(tabPIP))
                    {
                        tabPIP.Style = (Style)FindResource("StyleOnlyOne");
                    }
                }
                spFull.Visibility = bIsFull ? Visibility.Visible : Visibility.Collapsed;
                spPIP.Visibility = bIsPIP ? Visibility.Visible : Visibility.Collapsed;
                spPBP.Visibility = bIs2Windows | bIs3Windows | bIs4Windows ? Visibility.Visible : Visibility.Collapsed;
                // The list-view builders queue their own dispatcher actions, and
                // SetKVMPagePxPListViewFocus queues one per panel after them. Because all use
                // Normal priority they run in that order, so selections are applied only after the
                // rows exist.
                if (spPIP.Visibility == Visibility.Visible)
                {
                    CreateAndAddKVMPagePxPListView(spPIP, PxPModeCategory.PIP, selectedItem);
                }
                if (spFull.Visibility == Visibility.Visible)
                {
                    CreateAndAddKVMPagePxPListView(spFull, PxPModeCategory.FULL, selectedItem);
                }
                if (spPBP.Visibility == Visibility.Visible)
                {
                    CreateAndAddKVMPagePBPListView(spPBP, PxPModeCategory.PBP, selectedItem);
                }
                SetKVMPagePxPListViewFocus();
                blockHandlers = false;
            }));

        }
        private void initBtnNext(KVMSetting setting)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                blockHandlers = true;
                btnNext.Visibility = Visibility.Collapsed;
                btnOK.Visibility = Visibility.Collapsed;
                // OK is shown only when the saved mode is one of the two PIP modes. Next is shown
                // when there is no setting or for any other mode.
                if (setting == null)
                {
                    btnNext.Visibility = Visibility.Visible;
                }
                else if (setting.PxPMode == (int)PIPPBPMode.UpperLeft || setting.PxPMode == (int)PIPPBPMode.PixelByPixel_2)
                {
                    btnOK.Visibility = Visibility.Visible;
                }
                else
                {
                    btnNext.Visibility = Visibility.Visible;
                }
                blockHandlers = false;
            }));
        }
        private void initBtnToggle(KVMSetting settin)
        {
            // The mode and the position capability are read before queuing, so the queued action
            // only sets control state.
            var mode = GetPxPMode();
            MISC misc = new MISC();
            bool isMonitorSupportPIPPosision = misc.isMonitorSupportPIPPosision();

            System.Windows.Application.Current.Dispatcher.BeginInvoke(
           System.Windows.Threading.DispatcherPriority.Normal,
           new Action(() =>
           {
               blockHandlers = true;
               btnToggle.IsEnabled = (mode == (int)PIPPBPMode.UpperLeft || mode == (int)PIPPBPMode.PixelByPixel_2) ? true : false;
               spTogglePosition.Visibility = isMonitorSupportPIPPosision ? Visibility.Visible : Visibility.Collapsed;
               blockHandlers = false;
           }));
        }
        #endregion init 
        /// <summary>
        /// Rebuilds the single list view of a full or PIP panel. The view loads its own items
        /// through onChildDelegate, since it gets no ItemsSource here. The await only waits for the
        /// queued action to run, and callers get control back at once because the method is async
        /// void.
        /// </summary>
        private async void CreateAndAddKVMPagePxPListView(StackPanel parent, PxPModeCategory mc, PIPPBPStructure selectedItem)
        {
            await System.Windows.Application.Current.Dispatcher.BeginInvoke(
           System.Windows.Threading.DispatcherPriority.Normal,
           new Action(() =>
           {
               blockHandlers = true;
               // Only the first existing list view is removed. The break is needed because
               // changing Children during foreach would throw on the next iteration.
               foreach (var uie in parent.Children)
               {
                   if (uie is KVMPagePxPListView)
                   {
                       var lv = (KVMPagePxPListView)uie;
                       parent.Children.Remove(lv);
                       break;
                   }
               }
               KVMPagePxPListView child = new KVMPagePxPListView();
               child.Height = 90;
               child.HorizontalAlignment = HorizontalAlignment.Stretch;
               child.PxPmc = mc;
               child.SelectedItem = selectedItem;
               child.onDelegate += new KVMPagePxPListView.onDelegateHandler(onChildDelegate);
               child.onLVSelectionChanged += new KVMPagePxPListView.onSelectionChangedHandler(onLVSelectionChanged);
               child.KeyDown += gvPIPPBP_KeyDown;
               child.Name = mc.ToString();
               parent.Children.Add(child);
               blockHandlers = false;
           }));
        }
        /// <summary>
        /// Rebuilds the PBP panel as rows of at most five list views. It gets the full mode list
        /// through onChildDelegate with param1 3 and keeps modes that have two or more windows and
        /// a mode value above PixelByPixel_2. Each row gets an explicit ItemsSource and a Tag
        /// holding its row index.
        /// </summary>
        private async void CreateAndAddKVMPagePBPListView(StackPanel parent, PxPModeCategory mc, PIPPBPStructure selectedItem)
        {
            await System.Windows.Application.Current.Dispatcher.BeginInvoke(
          System.Windows.Threading.DispatcherPriority.Normal,
          new Action(() =>
          {
              // As in the PxP builder, the break avoids changing Children during enumeration, so
              // only one existing list view is removed per rebuild.
              foreach (var uie in parent.Children)
              {
                  if (uie is KVMPagePxPListView)
                  {
                      var lv = (KVMPagePxPListView)uie;
                      parent.Children.Remove(lv);
                      break;
                  }
              }

              switch (mc)
              {
                  case PxPModeCategory.PBP:
                      MessageObject mo = new MessageObject();
                      mo.job = TargetJob.GetPXPItemSource;
                      mo.param1 = 3;
                      mo.obj = this;
                      List<PIPPBPStructure> pbpModes = (List<PIPPBPStructure>)onChildDelegate(mo);
                      List<PIPPBPStructure> items = new List<PIPPBPStructure>();
                      foreach (var item in pbpModes)
                      {
                          // Only the PBP branch can match here, because the outer switch already
                          // limits mc to PBP.
                          switch (mc)
                          {
                              case PxPModeCategory.FULL:
                                  if (item.windowCount == 1)
                                      items.Add(item);
                                  break;
                              case PxPModeCategory.PIP:
                                  if (item.mode == (int)PIPPBPMode.UpperLeft || item.mode == (int)PIPPBPMode.PixelByPixel_2)
                                      items.Add(item);
                                  break;
                              case PxPModeCategory.PBP:
                                  // This depends on the numeric order of PIPPBPMode: every PBP
                                  // mode must have a value above PixelByPixel_2.
                                  if (item.windowCount >= 2 && item.mode > (int)PIPPBPMode.PixelByPixel_2)
                                      items.Add(item);
                                  break;
                          }
                      }
                      // With 12 matching modes, SplitList returns rows of 5, 5 and 2, which gives
                      // three list views tagged 0, 1 and 2.
                      var itemsList = SplitList(items, 5);
                      switch (mc)
                      {
                          case PxPModeCategory.PBP:
                              for (int i = 0; i < itemsList.Count; i++)
                              {
                                  KVMPagePxPListView child = new KVMPagePxPListView();
                                  List<PIPPBPStructure> list = itemsList[i];
                                  child.Height = 90;
                                  child.HorizontalAlignment = HorizontalAlignment.Stretch;
                                  // Auto-loading is turned off so that the view shows only its own
                                  // slice instead of the full list.
                                  child.bIsAutoLoadItemsSource = false;
                                  child.PxPmc = mc;
                                  child.ItemsSource = list;
                                  child.SelectedItem = selectedItem;
                                  child.onDelegate += onChildDelegate;
                                  child.onLVSelectionChanged += onLVSelectionChanged;
                                  child.KeyDown += gvPIPPBP_KeyDown;
                                  child.Name = mc.ToString();
                                  // Only PBP rows hook GotFocus. This is how focus moving across
                                  // several rows keeps their selections apart.
                                  child.GotFocus += LvPBP_GotFocus;
                                  // The boxed row index is what UpdatePBPListTabSelectedItem
                                  // compares to tell the PBP rows apart, since all of them share
                                  // the Name PBP.
                                  child.Tag = i;
                                  parent.Children.Add(child);
                              }
                              break;
                          default:
                              break;
                      }
                      break;
                  default:
                      break;
              }

          }));
        }
        private void LvPBP_GotFocus(object sender, RoutedEventArgs e)
        {
            // Only focus landing on a ListViewItem, whose Content is a mode, is handled. This is
            // how focus moving into a row feeds the selection tracking.
            ListViewItem focusedItem = e.OriginalSource as ListViewItem;
            if (focusedItem == null) return;
            PIPPBPStructure sSelectedItem = (PIPPBPStructure)focusedItem.Content;
            UpdatePBPListTabSelectedItem(sender, sSelectedItem);
        }
        /// <summary>
        /// Arrow and Tab keys only record the candidate, so moving through the lists does not
        /// change the monitor. Any other cause, such as a mouse click, commits the selected mode.
        /// </summary>
        private void onLVSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (blockHandlers) return;
            e.Handled = true;
            if (Keyboard.PrimaryDevice.IsKeyDown(Key.Tab) ||
                    Keyboard.PrimaryDevice.IsKeyDown(Key.Left) ||
                    Keyboard.PrimaryDevice.IsKeyDown(Key.Up) ||
                    Keyboard.PrimaryDevice.IsKeyDown(Key.Down) ||
                    Keyboard.PrimaryDevice.IsKeyDown(Key.Right))
            {
                // Navigation records the candidate but leaves LastSelectedItem unchanged, and this
                // difference is what gvPIPPBP_KeyDown later reads as a pending choice.
                if (sender is KVMPagePxPListView)
                {
                    var child = sender as KVMPagePxPListView;
                    var item = child.SelectedItem as PIPPBPStructure;

                    if (child.Name == PxPModeCategory.PIP.ToString())
                    {
                        IsPIPSelectedChange = true;
                    }
                    CurrentSelectedItem = item;
                    CurrentListView = child;
                }
                blockHandlers = false;
            }
            else
            {
                blockHandlers = true;

                if (sender is KVMPagePxPListView)
                {
                    var child = sender as KVMPagePxPListView;
                    var mc = child.PxPmc;
                    var item = child.SelectedItem as PIPPBPStructure;
                    // This queues a resync of every panel so that only the list for this mode's
                    // category keeps a selection. The resync detaches this handler while it runs.
                    SetKVMPagePxPListViewFocus(item);
                    if (item != null)
                    {
                        //Last = Current
                        //Current = child(new)
                        LastListView = CurrentListView;
                        CurrentListView = child;
                        CurrentSelectedItem = item;
                        // Setting Last and Current to the same item marks the choice as committed.
                        LastSelectedItem = item;

                        KVMSetting setting = GetSetting();
                        // A null setting is still passed to DoDelegate without the new mode.
                        if (setting != null)
                            setting.PxPMode = item.mode;
                        DoDelegate(TargetJob.UpdatePIPPBP, 0, 0, setting);

                        btnToggle.IsEnabled = (item.mode == (int)PIPPBPMode.UpperLeft || item.mode == (int)PIPPBPMode.PixelByPixel_2) ? true : false;

                        // The item is captured by the lambda, so the thread applies the mode
                        // selected at this moment. Monitor info is read again inside the thread,
                        // and nothing runs if it is null.
                        Thread applyThread = new Thread(() =>
                        {
                            var monitorInfo = MISCEX.GetMonitorInfo(int.MinValue);
                            if (monitorInfo != null)
                            {
                                MISCEX.SetPIPPBPMode(MISCEX.GetMonitorInfo(int.MinValue), item.mode);
                            }
                        });
                        applyThread.Start();

                    }
                }
                blockHandlers = false;
            }
        }
        /// <summary>
        /// Enter commits a mode. The mode is the one selected in this list, the candidate recorded
        /// by arrow keys, or the first item of the list.
        /// </summary>
        private void gvPIPPBP_KeyDown(object sender, KeyEventArgs e)
        {
            if (blockHandlers) return;
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                if (sender is KVMPagePxPListView)
                {
                    var child = sender as KVMPagePxPListView;
                    var mc = child.PxPmc;
                    var s = child.SelectedItem as PIPPBPStructure;
                    // Nothing selected and no candidate, so the first item of this list is used.
                    // This throws if the list is empty.
                    if (s == null && CurrentSelectedItem == null)
                    {
                        s = child.Items[0] as PIPPBPStructure;
                        CurrentSelectedItem = s;
                        CurrentListView = child;
                    }
                    // The candidate belongs to a list with a different Name, so this list's first
                    // item is used. PBP rows share a Name, so moving between them keeps the
                    // candidate.
                    if (s == null && CurrentSelectedItem != null && CurrentListView.Name != child.Name)
                    {
                        s = child.Items[0] as PIPPBPStructure;
                        CurrentSelectedItem = s;
                        CurrentListView = child;
                    }
                    // A selection with no candidate falls back to the first item rather than the
                    // selected one.
                    if (s != null && CurrentSelectedItem == null)
                    {
                        s = child.Items[0] as PIPPBPStructure;
                        CurrentSelectedItem = s;
                        CurrentListView = child;
                    }
                    if (s != null)
                    {
                        // Current differs from Last only after arrow-key navigation, so the
                        // navigated candidate wins.
                        if (LastSelectedItem != CurrentSelectedItem)
                        {
                            s = CurrentSelectedItem;
                            CurrentListView = child;
                        }
                        else
                        {
                            // With no pending navigation, Enter picks the first item. The
                            // exception is a PIP candidate recorded by keyboard, which is kept.
                            if (!IsPIPSelectedChange)
                            {
                                s = child.Items[0] as PIPPBPStructure;
                                CurrentSelectedItem = s;
                                CurrentListView = child;
                            }
                            else
                            {
                                s = CurrentSelectedItem;
                                CurrentListView = child;
                            }
                        }
                    }
                    else
                    {
                        // Nothing is selected here, but the candidate came from a list with the
                        // same Name, so that candidate is used.
                        s = CurrentSelectedItem;
                        CurrentListView = child;
                    }

                    SetKVMPagePxPListViewFocus(s);
                    if (s != null)
                    {
                        CurrentListView = child;
                        CurrentSelectedItem = s;
                        LastSelectedItem = s;
                        if (child.Name == PxPModeCategory.PIP.ToString())
                        {
                            IsPIPSelectedChange = false;
                        }

                        KVMSetting setting = GetSetting();
                        if (setting != null)
                            setting.PxPMode = s.mode;
                        DoDelegate(TargetJob.UpdatePIPPBP, 0, 0, setting);
                        btnToggle.IsEnabled = (s.mode == (int)PIPPBPMode.UpperLeft || s.mode == (int)PIPPBPMode.PixelByPixel_2) ? true : false;

                        // The mode is sent to the monitor only if it differs from the current one,
                        // although the setting and DoDelegate are updated either way.
                        var curMode = GetPxPMode();
                        if (curMode != s.mode)
                        {
                            Thread applyThread = new Thread(() =>
                            {
                                MISCEX.SetPIPPBPMode(MISCEX.GetMonitorInfo(int.MinValue), s.mode);
                            });
                            applyThread.Start();
                        }
                    }
                }
                blockHandlers = false;
            }
        }

        /// <summary>
        /// In each list view of the panel, sets the selection to s when the view's category matches
        /// and clears it otherwise. The selection handler is detached around each change so that it
        /// does not fire.
        /// </summary>
        private void SetKVMPagePxPListViewFocus(StackPanel sp, PxPModeCategory PxPmc, PIPPBPStructure s)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() =>
            {
                blockHandlers = true;

                foreach (var uie in sp.Children)
                {
                    if (uie is KVMPagePxPListView)
                    {
                        var lv = (KVMPagePxPListView)uie;

                        lv.onLVSelectionChanged -= new KVMPagePxPListView.onSelectionChangedHandler(onLVSelectionChanged);
                        if (lv.PxPmc != PxPmc)
                        {
                            lv.SelectedItem = null;
                        }
                        else
                        {
                            lv.SelectedItem = s;
                        }
                        lv.onLVSelectionChanged += new KVMPagePxPListView.onSelectionChangedHandler(onLVSelectionChanged);
                    }

                }
                blockHandlers = false;
            }));

        }
        private void ScrollViewer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Cuts the list into consecutive chunks of nSize items, with a shorter last chunk. For
        /// example, 7 items with nSize 5 gives chunks at offsets 0 and 5 holding 5 and 2 items. An
        /// empty input gives an empty list.
        /// </summary>
        List<List<PIPPBPStructure>> SplitList(List<PIPPBPStructure> locations, int nSize = int.MaxValue)
        {
            List<List<PIPPBPStructure>> list = new List<List<PIPPBPStructure>>();

            for (int i = 0; i < locations.Count; i += nSize)
            {
                list.Add(locations.GetRange(i, Math.Min(nSize, locations.Count - i)));
            }

            return list;
        }
        /// <summary>
        /// Resyncs all three panels to one mode. It uses the given item, or else LastSelectedItem,
        /// or else the monitor's current mode looked up in InputSelectStructure. The item's
        /// category decides which panel keeps the selection.
        /// </summary>
        private void SetKVMPagePxPListViewFocus(PIPPBPStructure selectedItem = null)
        {
            try
            {
                if (selectedItem == null)
                {
                    if (LastSelectedItem != null)
                    {
                        selectedItem = LastSelectedItem;
                    }
                    else
                    {
                        InputSelectStructure.PIPPBPMode.TryGetValue(GetPxPMode(), out PIPPBPStructure sspp);
                        selectedItem = sspp;
                    }
                }
                PxPModeCategory PxPmc = 0;
                // If no item was found, reading mode throws, and the catch below logs the error
                // and skips the resync.
                switch (selectedItem.mode)
                {
                    case (int)PIPPBPMode.Off:
                        PxPmc = PxPModeCategory.FULL;
                        break;
                    case (int)PIPPBPMode.UpperLeft:
                    case (int)PIPPBPMode.PixelByPixel_2:
                        PxPmc = PxPModeCategory.PIP;
                        break;
                    default:
                        PxPmc = PxPModeCategory.PBP;
                        break;
                }
                SetKVMPagePxPListViewFocus(spFull, PxPmc, selectedItem);
                SetKVMPagePxPListViewFocus(spPIP, PxPmc, selectedItem);
                SetKVMPagePxPListViewFocus(spPBP, PxPmc, selectedItem);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.ERROR, $"{GetType().Name} {System.Reflection.MethodBase.GetCurrentMethod().Name} exception, e = {e.Message}");
            }
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The tab index is stored in the FormHandler instance before the resync.
            FormHandler.GetInstance().curSubPage = tabControl.SelectedIndex;

            SetKVMPagePxPListViewFocus();
        }

        /// <summary>
        /// Called on focus within a PBP row. When the focused item differs from the last commit, it
        /// queues a clean-up that clears the row tied to LastListView and may set the item on the
        /// focused row. The tracking fields are then updated at once.
        /// </summary>
        private void UpdatePBPListTabSelectedItem(object sender, PIPPBPStructure s)
        {
            if (sender is KVMPagePxPListView)
            {
                var child = sender as KVMPagePxPListView;

                if (s != LastSelectedItem)
                {
                    // The queued action runs after the assignments below, so the LastListView it
                    // reads is the CurrentListView from before this call.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        blockHandlers = true;
                        // 找出有無已和別的 tab 有重複選擇項目
                        int lastListViewIndex = -1;
                        if (LastListView != null)
                        {
                            foreach (var uie in spPBP.Children)
                            {
                                if (uie is KVMPagePxPListView)
                                {
                                    var lv = uie as KVMPagePxPListView;
                                    // Tag holds boxed ints compared with ==, which compares object
                                    // references. This only matches the LastListView instance
                                    // itself, and its row index is then taken.
                                    if (lv.Tag == LastListView.Tag)
                                    {
                                        lastListViewIndex = Convert.ToInt32(lv.Tag);
                                        break;
                                    }
                                }
                            }
                        }

                        var lvListSource = child.ItemsSource.Cast<PIPPBPStructure>().ToList();
                        foreach (var uie in spPBP.Children)
                        {
                            if (uie is KVMPagePxPListView)
                            {
                                var lv = uie as KVMPagePxPListView;
                                lv.onLVSelectionChanged -= new KVMPagePxPListView.onSelectionChangedHandler(onLVSelectionChanged);
                                // 經過上面迴圈，已和別的 tab 有重複選擇項目，先全清空
                                // 非剛剛選的那 tab 如果是 index 一樣，就清空
                                if (lastListViewIndex != -1)
                                {
                                    if (Convert.ToInt32(lv.Tag) == lastListViewIndex)
                                        lv.SelectedItem = null;
                                }
                                // As above, this reference comparison matches only the focused row
                                // itself.
                                if (lv.Tag == child.Tag)
                                {
                                    // The selection is set only when the focused row is not the
                                    // row just cleared and s is absent from the focused row's own
                                    // items.
                                    if (Convert.ToInt32(lv.Tag) != lastListViewIndex
                                    && lvListSource.Find(x => x == s) == null)
                                        lv.SelectedItem = s;
                                }
                                lv.onLVSelectionChanged += new KVMPagePxPListView.onSelectionChangedHandler(onLVSelectionChanged);
                            }
                        }
                        blockHandlers = false;
                    }));
                }
                // These run right away, before the queued action, so later focus events see the
                // focused row as current even before selections are cleaned up.
                LastListView = CurrentListView;
                CurrentListView = child;
                CurrentSelectedItem = s;
            }
        }

    }
}
