/*
 * Offers the display layout modes as selectable tiles in up to five ListViews: full screen, three
 * PbP rows and hybrid. On load it fills the lists in order and then selects the layout the system
 * manager reports. PbP modes come from the supported-mode list, skipping numbers below 35 and
 * entries with no image. They are placed in a fixed category order and cut into rows of
 * MaxColumns. _allListViews collects each list that was filled, so a selection in one list clears
 * the others before SelectionChanged reports the chosen structure.
 */
using DorreTia.Utility;
using ModernWpf.SampleApp.ControlPages;
using SeamlessKVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DDMextension.SeamlessKVM;

namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM
{
    public partial class NetworkKvmPxPListView : UserControl
    {
        private ISKvmSystemManager _systemManager;
        public event EventHandler<PIPPBPStructure> SelectionChanged;
        /// <summary>
        /// _currentPxPStructure holds the mode found at load, and _selectedPxPStructure follows the
        /// latest selection.
        /// </summary>
        private PIPPBPStructure _currentPxPStructure;
        private PIPPBPStructure _selectedPxPStructure;
        public int MaxColumns
        {
            get { return (int)GetValue(MaxColumnsProperty); }
            set { SetValue(MaxColumnsProperty, value); }
        }
        /// <summary>
        /// Number of modes per PbP row, 5 by default.
        /// </summary>
        public static readonly DependencyProperty MaxColumnsProperty =
            DependencyProperty.Register("MaxColumns", typeof(int), typeof(NetworkKvmPxPListView), new PropertyMetadata(5));
        /// <summary>
        /// Only lists that received items are added, so the clearing in ListView_SelectionChanged
        /// touches just these.
        /// </summary>
        private List<ListView> _allListViews = new List<ListView>();
        public NetworkKvmPxPListView()
        {
            InitializeComponent();
            _systemManager = DDMSKvmSystemManager.GetInstance();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The lists must be filled before SelectCurrentPxPMode searches them for the active
            // mode.
            PopulateFullScreenList();
            PopulatePxPList();
            PopulateHybridPbpList();
            SelectCurrentPxPMode();
        }

        private void PopulateFullScreenList()
        {
            List<PIPPBPStructure> fullScreenList = new List<PIPPBPStructure>();
            // Mode 0 is the full-screen entry. If the table lacks it, the full-screen list stays
            // empty and is not registered.
            if (InputSelectStructure.PIPPBPMode.TryGetValue(0, out var fullScreenItem))
            {
                fullScreenItem.percentHint = LanguageLibrary.FindResourceString("FullScreen");
                // A missing or blank resource string falls back to the English text.
                if (string.IsNullOrWhiteSpace(fullScreenItem.percentHint))
                {
                    fullScreenItem.percentHint = "Full screen";
                }
                fullScreenList.Add(fullScreenItem);
                FullScreenListView.ItemsSource = fullScreenList;
                _allListViews.Add(FullScreenListView);
            }
        }

        private void PopulatePxPList()
        {
            var tmpPipMode = ((SKvmSystemManager)DDMSKvmSystemManager.GetInstance()).GetPipPbpSupportMode();
            var pxpInputs = new List<PIPPBPStructure>();

            foreach (var item in tmpPipMode)
            {
                if (item < 35)
                {
                    continue;
                }
                if (InputSelectStructure.PIPPBPMode.TryGetValue(item, out var tmpMode))
                {
                    // Modes without an image location get no tile.
                    if (tmpMode.PIPPBPImageLocation.Length > 0)
                    {
                        pxpInputs.Add(tmpMode);
                    }
                }
            }

            pxpInputs = SortPxPInputsByCategory(pxpInputs);
            // For example, 12 modes with MaxColumns 5 give rows of 5, 5 and 2.
            var pxpLists = SplitList(pxpInputs, MaxColumns);
            ListView lastListView = null;

            for (int i = 0; i < pxpLists.Count; i++)
            {
                var pxpList = pxpLists[i];
                // Only three row controls exist. The third row takes every mode from its start
                // on, so the modes of a fourth or later row are shown there too.
                switch (i)
                {
                    case 0:
                        lastListView = PBPListView1;
                        break;
                    case 1:
                        lastListView = PBPListView2;
                        break;
                    case 2:
                        lastListView = PBPListView3;
                        // With 17 modes and MaxColumns 5, Skip(10) puts modes 11 to 17 (seven
                        // items) in the third row.
                        pxpList = pxpInputs.Skip(i * MaxColumns).ToList();
                        break;
                    default:
                        // Rows after the third were already placed in PBPListView3, so they get no
                        // list of their own.
                        lastListView = null;
                        break;
                }
                if (lastListView != null)
                {
                    lastListView.Visibility = Visibility.Visible;
                    lastListView.ItemsSource = pxpList;
                    _allListViews.Add(lastListView);
                }
            }
            // The PbP panel is made visible only when at least one mode qualified.
            if (pxpInputs.Count > 0)
            {
                PbpScreenPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Output is the four fixed groups in their listed order, then any remaining modes in
        /// ascending number. For example, inputs 37, 35, 60 and 52 come out as 35, 37, 52, 60.
        /// </summary>
        private List<PIPPBPStructure> SortPxPInputsByCategory(List<PIPPBPStructure> pxpInputs)
        {
            List<PIPPBPStructure> sortedList = new List<PIPPBPStructure>();

            var firstOrderedModes = new[]
            {
                33, 34,
            };
            sortedList.AddRange(GetPxPInputsByModeOrder(pxpInputs, firstOrderedModes));

            var secondOrderedModes = new[]
            {
                35, 36, 40, 39, 42, 41, 44, 43, 38, 37, 46, 45, 47, 81,
            };
            sortedList.AddRange(GetPxPInputsByModeOrder(pxpInputs, secondOrderedModes));

            var thirdOrderedModes = new[]
            {
                52, 54, 50, 49, 51, 53,
            };
            sortedList.AddRange(GetPxPInputsByModeOrder(pxpInputs, thirdOrderedModes));

            var fourthOrderedModes = new[]
            {
                66, 65,
            };
            sortedList.AddRange(GetPxPInputsByModeOrder(pxpInputs, fourthOrderedModes));

            var includedModes = firstOrderedModes
                .Concat(secondOrderedModes)
                .Concat(thirdOrderedModes)
                .Concat(fourthOrderedModes);
           
            var allOrderedModes = includedModes.ToHashSet();
            var otherPxPInput = pxpInputs.Where(x => !allOrderedModes.Contains(x.mode))
                .OrderBy(mode => mode.mode);
            sortedList.AddRange(otherPxPInput);

            return sortedList;
        }

        private List<PIPPBPStructure> GetPxPInputsByModeOrder(List<PIPPBPStructure> pxpInputs, int[] modeOrder)
        {
            var orderedList = new List<PIPPBPStructure>();
            // Each mode must appear once, because ToDictionary throws ArgumentException on a
            // duplicate key.
            var modeDict = pxpInputs.ToDictionary(x => x.mode);

            foreach (var mode in modeOrder)
            {
                // Modes in the order list that are not among the inputs are left out.
                if (modeDict.TryGetValue(mode, out var item))
                {
                    orderedList.Add(item);
                }
            }
            return orderedList;
        }

        /// <summary>
        /// Cuts the list into consecutive chunks of nSize, with a shorter last chunk. For example,
        /// 7 items with nSize 3 give 3, 3 and 1. An empty list gives no chunks.
        /// </summary>
        private List<List<PIPPBPStructure>> SplitList(List<PIPPBPStructure> locations, int nSize = int.MaxValue)
        {
            var list = new List<List<PIPPBPStructure>>();
            for (int i = 0; i < locations.Count; i += nSize)
            {
                list.Add(locations.GetRange(i, Math.Min(nSize, locations.Count - i)));
            }
            return list;
        }

        private void PopulateHybridPbpList()
        {
            var hybridPbps = new List<PIPPBPStructure>();
            bool isHybridPbpSupported = _systemManager.GetHybridPBPSupported();
            // Hybrid has a single tile, a fresh HybridPBPStructure, and is shown only when the
            // system manager reports support.
            if (isHybridPbpSupported)
            {
                hybridPbps.Add(new HybridPBPStructure());
                HybridScreenListView.ItemsSource = hybridPbps;
                _allListViews.Add(HybridScreenListView);
                HybridScreenPanel.Visibility = Visibility.Visible;
            }
        }

        private void SelectCurrentPxPMode()
        {
            int currentMode = _systemManager.PbpLayout;
            // The reported PbpLayout is converted into the mode numbering that the list items
            // carry, so the comparisons below can match.
            currentMode = (int)InputSelectStructure.ConvertPxPMode((InputSelectStructure.PxPModeNames)currentMode);
            // Hybrid is checked first, so it wins over whatever mode number was reported.
            if (_systemManager.IsHybridPBP())
            {
                HybridScreenListView.SelectedIndex = 0;
                SetCurrentPxPStructure(HybridScreenListView.SelectedItem as PIPPBPStructure);
                return;
            }
            if (currentMode == 0)
            {
                FullScreenListView.SelectedIndex = 0;
                SetCurrentPxPStructure(FullScreenListView.SelectedItem as PIPPBPStructure);
                return;
            }
            // The three rows together hold every PbP mode, since the third row takes all overflow.
            // If no row matches, nothing is selected and the current structure stays unset.
            foreach (PIPPBPStructure item in PBPListView1.Items)
            {
                if (item.mode == currentMode)
                {
                    PBPListView1.SelectedItem = item;
                    SetCurrentPxPStructure(PBPListView1.SelectedItem as PIPPBPStructure);
                    break;
                }
            }
            foreach (PIPPBPStructure item in PBPListView2.Items)
            {
                if (item.mode == currentMode)
                {
                    PBPListView2.SelectedItem = item;
                    SetCurrentPxPStructure(PBPListView2.SelectedItem as PIPPBPStructure);
                    break;
                }
            }
            foreach (PIPPBPStructure item in PBPListView3.Items)
            {
                if (item.mode == currentMode)
                {
                    PBPListView3.SelectedItem = item;
                    SetCurrentPxPStructure(PBPListView3.SelectedItem as PIPPBPStructure);
                    break;
                }
            }
        }

        private void SetCurrentPxPStructure(PIPPBPStructure item)
        {
            // Setting both makes the current and selected modes agree right after load.
            _currentPxPStructure = item;
            _selectedPxPStructure = item;
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Events that only remove items are ignored, such as the ones this handler causes by
            // clearing other lists.
            if (e.AddedItems.Count > 0 && sender is ListView selectedListView)
            {
                foreach (ListView listView in _allListViews)
                {
                    if (!listView.Equals(selectedListView))
                    {
                        // Clearing the other lists keeps a single selection across all of them.
                        listView.SelectedItem = null;
                    }
                }
                _selectedPxPStructure = e.AddedItems[0] as PIPPBPStructure;
                SelectionChanged?.Invoke(this, _selectedPxPStructure);
            }
        }

        private void TipsImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                ((ToolTip)element.ToolTip).IsOpen = !((ToolTip)element.ToolTip).IsOpen;
            }
        }

        private void TipsImage_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                ((ToolTip)element.ToolTip).IsOpen = false;
            }
        }
    }
}
