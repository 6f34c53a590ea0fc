/*
 * Hosts an interactive editor for a picture-in-picture or picture-by-picture screen layout: it
 * rebuilds its `grid` with one child pane per video region according to `ps.mode` and wires every
 * pane's `onDelegate` back to `onChildDelegate`. The panes use that callback to report focus, to
 * request a swap of two entries in the local input array, and to fetch the shared focus index and
 * view parameters. A swap that passes the time throttle rearranges `inputPxP`, rebuilds all panes
 * from the new order, and then raises `onPxPInputChange` to tell the owner. Sizing data flows the
 * other way: render-size changes and special scale factors are pushed into one
 * `VideoSwapContentViewParams` instance that panes obtain on request.
 */
using DorreTia;
using DorreTia.Communication;
using DorreTia.Utility;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace BRANOVIO._0_UX.UI.UIComponent
{
  /// <summary>
  /// VideoSwapContent.xaml 的互動邏輯
  /// </summary>
  public partial class VideoSwapContent : UserControl
  {
    /// <summary>
    /// Layout description whose `mode` picks the grid shape and whose `PIPPosition` places the sub
    /// pane; it is passed unchanged to every pane that is created.
    /// </summary>
    PIPPBPStructure ps = null;
    /// <summary>
    /// The control's own copy of the input order, indexed by pane position; swaps change it in
    /// place and every rebuild hands it to the new panes.
    /// </summary>
    int[] inputPxP = null;
    /// <summary>
    /// Last position reported by a pane as focused. It starts at 0 and is not reset by rebuilds, so
    /// it survives a swap.
    /// </summary>
    int iCurrentFocusIndex = 0;
    /// <summary>
    /// Time of the last accepted swap. Starting at `DateTime.MinValue` makes the first swap always
    /// pass the throttle, because the elapsed time is then enormous.
    /// </summary>
    DateTime onPxPInputChangeLastInvoked = DateTime.MinValue;
    /// <summary>
    /// Single instance shared with every pane through `getVideoSwapContentViewParams`, so size and
    /// scale updates reach panes without recreating them.
    /// </summary>
    VideoSwapContentViewParams vp = new VideoSwapContentViewParams();

    /// <summary>
    /// Receives the two swapped positions; the `int` return value is ignored where the event is
    /// raised.
    /// </summary>
    internal delegate int PxPInputChangeHandler(int s1, int s2);
    /// <summary>
    /// Raised after a swap has been applied to `inputPxP` and the panes have been rebuilt, so a
    /// handler sees the new layout.
    /// </summary>
    internal event PxPInputChangeHandler onPxPInputChange;

    public VideoSwapContent(PIPPBPStructure ps, int[] inputPxP)
    {
      this.ps = ps;
      // Cloning an `int[]` copies its values, so swaps made here never alter the caller's array.
      this.inputPxP = (int[])inputPxP.Clone();
      InitializeComponent();
    }

    /// <summary>
    /// Stores the new actual size in `vp` before the base call, so panes reading the shared params
    /// during layout get current dimensions.
    /// </summary>
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
      vp.SetWidthHeight(this.ActualWidth, this.ActualHeight);
      base.OnRenderSizeChanged(sizeInfo);
    }

    /// <summary>
    /// WPF can raise Loaded again when the control re-enters the visual tree; each time, the layout
    /// is built from scratch.
    /// </summary>
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      init();
    }

    /// <summary>
    /// Forwards to the shared view params, so the factors apply to panes that already exist as well
    /// as to later ones.
    /// </summary>
    internal void setSpecialScaleFactor(double sfWidth, double sfHeight)
    {
      vp.setSpecialScaleFactor(sfWidth, sfHeight);
    }

    /// <summary>
    /// Entry point for a full rebuild, also usable by the owner after construction.
    /// </summary>
    internal void init()
    {
      initUIComponent();
    }

    /// <summary>
    /// Clearing children, columns and rows first is required because modes differ in grid shape.
    /// Stale definitions would leave new panes in wrong cells, and old panes would stay subscribed
    /// and visible. A mode not listed below leaves the grid empty.
    /// </summary>
    private void initUIComponent()
    {
      grid.Children.Clear();
      grid.ColumnDefinitions.Clear();
      grid.RowDefinitions.Clear();

      // The numeric pairs are star weights, not pixels: for `PBP2_H3_7` on a 1000-px-wide grid, 3*
      // and 7* give columns of 300 and 700 px, and 25/75 yields the same split as 1/3.
      switch (ps.mode)
      {
        case DisplayMode_PIPPBP.PIP9Wx34H_9Wx34H:
        case DisplayMode_PIPPBP.PIP3Wx14H_3Wx14H:
          initPIP(ps, inputPxP);
          break;
        // Both variants share one layout here; this control does not distinguish them.
        case DisplayMode_PIPPBP.PBP2_H1_1:
        case DisplayMode_PIPPBP.PBP2_H1_1_Full:
          initPBP2hSplit(inputPxP, 1, 1);
          break;
        case DisplayMode_PIPPBP.PBP2_H3_7:
          initPBP2hSplit(inputPxP, 3, 7);
          break;
        case DisplayMode_PIPPBP.PBP2_H7_3:
          initPBP2hSplit(inputPxP, 7, 3);
          break;
        case DisplayMode_PIPPBP.PBP2_H2_8:
          initPBP2hSplit(inputPxP, 2, 8);
          break;
        case DisplayMode_PIPPBP.PBP2_H8_2:
          initPBP2hSplit(inputPxP, 8, 2);
          break;
        case DisplayMode_PIPPBP.PBP2_H25_75:
          initPBP2hSplit(inputPxP, 25, 75);
          break;
        case DisplayMode_PIPPBP.PBP2_H75_25:
          initPBP2hSplit(inputPxP, 75, 25);
          break;
        case DisplayMode_PIPPBP.PBP2_H26_74:
          initPBP2hSplit(inputPxP, 26, 74);
          break;
        case DisplayMode_PIPPBP.PBP2_H74_26:
          initPBP2hSplit(inputPxP, 74, 26);
          break;
        case DisplayMode_PIPPBP.PBP2_H33_67:
          initPBP2hSplit(inputPxP, 33, 67);
          break;
        case DisplayMode_PIPPBP.PBP2_H67_33:
          initPBP2hSplit(inputPxP, 67, 33);
          break;
        // Same two-pane builder as the horizontal modes, but it stacks rows instead of columns.
        case DisplayMode_PIPPBP.PBP2_V1_1:
          initPBP2vSplit(inputPxP, 1, 1);
          break;
        // These six modes share one 2×2 builder that branches on `ps.mode` internally to place a
        // large pane and two small ones.
        case DisplayMode_PIPPBP.PBP3_4L1HMax:
        case DisplayMode_PIPPBP.PBP3_4R1HMax:
        case DisplayMode_PIPPBP.PBP3_4L1HMin:
        case DisplayMode_PIPPBP.PBP3_4R1HMin:
        case DisplayMode_PIPPBP.PBP3_1P_LD:
        case DisplayMode_PIPPBP.PBP3_1P_RD:
          initPBP3(ps, inputPxP);
          break;
        // Three equal columns.
        case DisplayMode_PIPPBP.H2_H1_1_Split:
          initPBP3hSplit(inputPxP, 1, 1, 1);
          break;
        // Four equal quadrants, numbered clockwise from the top left.
        case DisplayMode_PIPPBP.PBP4_0x41:
          initPBP0x41(inputPxP);
          break;
        // Four equal columns side by side.
        case DisplayMode_PIPPBP.PBP4_Split:
          initPBP4hSplit(inputPxP, 1, 1, 1, 1);
          break;
      }
    }

    /// <summary>
    /// Builds two overlapping panes in the grid's single cell; no row or column definitions are
    /// added.
    /// </summary>
    private void initPIP(PIPPBPStructure ps, int[] inputPxP)
    {
      // Added first, so it fills the whole area beneath the sub pane.
      VideoSwapContentGridItemPIPMain mainGrid = new VideoSwapContentGridItemPIPMain(ps, inputPxP);
      mainGrid.onDelegate += new VideoSwapContentGridItemPIPMain.onDelegateHandler(onChildDelegate);
      grid.Children.Add(mainGrid);

      // Added after the main pane, so WPF draws it on top; the corner alignment is the only thing
      // that positions it.
      VideoSwapContentGridItemPIPSub subGrid = new VideoSwapContentGridItemPIPSub(ps, inputPxP);
      subGrid.onDelegate += new VideoSwapContentGridItemPIPSub.onDelegateHandler(onChildDelegate);
      // Positions outside these four keep whatever alignment the sub pane already had.
      switch (ps.PIPPosition)
      {
        case PIPPosition.TopRight:
          subGrid.VerticalAlignment = VerticalAlignment.Top;
          subGrid.HorizontalAlignment = HorizontalAlignment.Right;
          break;
        case PIPPosition.BottomRight:
          subGrid.VerticalAlignment = VerticalAlignment.Bottom;
          subGrid.HorizontalAlignment = HorizontalAlignment.Right;
          break;
        case PIPPosition.BottomLeft:
          subGrid.VerticalAlignment = VerticalAlignment.Bottom;
          subGrid.HorizontalAlignment = HorizontalAlignment.Left;
          break;
        case PIPPosition.TopLeft:
          subGrid.VerticalAlignment = VerticalAlignment.Top;
          subGrid.HorizontalAlignment = HorizontalAlignment.Left;
          break;
        default:
          break;
      }
      this.grid.Children.Add(subGrid);
    }

    /// <summary>
    /// Single callback that every pane type uses. The `mo.job` value selects the action, and the
    /// result is boxed into `object`. Jobs that produce no value, or that are unknown, return
    /// `Int32.MinValue`.
    /// </summary>
    private object onChildDelegate(MessageObject mo)
    {
      object returnObject = Int32.MinValue;
      switch (mo.job)
      {
        // Records the new focus index and then clears focus on the other panes. Which panes count
        // as "other" depends on the sender's type, so panes of unrelated types are never touched.
        case TargetJob.getCurrentFocusInputIndex:
          iCurrentFocusIndex = mo.param1;
          // In uniform layouts, panes are told apart only by `index`: every pane with a different
          // index loses focus, and the sender keeps it.
          if (mo.obj is VideoSwapContentGridItem)
          {
            VideoSwapContentGridItem currentElement = mo.obj as VideoSwapContentGridItem;
            UIElementCollection uiElements = grid.Children;
            foreach (UIElement ui in uiElements)
            {
              if (ui is VideoSwapContentGridItem)
              {
                VideoSwapContentGridItem vsc = (ui as VideoSwapContentGridItem);
                if (currentElement.index != vsc.index)
                {
                  vsc.Grid_LostFocus();
                }
              }
            }
          }
          else if (mo.obj is VideoSwapContentGridItemPIPMain)
          {
            // PIP has exactly one main pane and one sub pane, so focusing the main pane clears the
            // sub pane.
            UIElementCollection uiElements = grid.Children;
            foreach (UIElement ui in uiElements)
            {
              if (ui is VideoSwapContentGridItemPIPSub)
              {
                VideoSwapContentGridItemPIPSub vsc = (ui as VideoSwapContentGridItemPIPSub);
                vsc.Grid_LostFocus();
              }
            }
          }
          else if (mo.obj is VideoSwapContentGridItemPIPSub)
          {
            // The reverse case: focusing the sub pane clears the main pane.
            UIElementCollection uiElements = grid.Children;
            foreach (UIElement ui in uiElements)
            {
              if (ui is VideoSwapContentGridItemPIPMain)
              {
                VideoSwapContentGridItemPIPMain vsc = ui as VideoSwapContentGridItemPIPMain;
                vsc.Grid_LostFocus();
              }
            }
          }
          else if (mo.obj is VideoSwapContentGridItemPBP3Half)
          {
            // Only the two split panes of a PBP3 layout can be other panes when the large half
            // pane takes focus.
            UIElementCollection uiElements = grid.Children;
            foreach (UIElement ui in uiElements)
            {
              if (ui is VideoSwapContentGridItemPBP3Split)
              {
                VideoSwapContentGridItemPBP3Split vsc = ui as VideoSwapContentGridItemPBP3Split;
                vsc.Grid_LostFocus();
              }
            }
          }
          else if (mo.obj is VideoSwapContentGridItemPBP3Split)
          {
            // When a split pane takes focus, both the other split pane (matched by a different
            // index) and the half pane lose focus.
            UIElementCollection uiElements = grid.Children;
            VideoSwapContentGridItemPBP3Split currentElement = mo.obj as VideoSwapContentGridItemPBP3Split;
            foreach (UIElement ui in uiElements)
            {
              if (ui is VideoSwapContentGridItemPBP3Split)
              {
                VideoSwapContentGridItemPBP3Split vsc = ui as VideoSwapContentGridItemPBP3Split;
                if (currentElement.index != vsc.index)
                {
                  vsc.Grid_LostFocus();
                }
              }
              else if (ui is VideoSwapContentGridItemPBP3Half)
              {
                VideoSwapContentGridItemPBP3Half vsc = ui as VideoSwapContentGridItemPBP3Half;
                vsc.Grid_LostFocus();
              }
            }
          }

          break;
        // Throttled swap of two input positions. It is rejected when the previous accepted swap
        // was no more than `DDMConfig.VideoSwapInvokeDelay` ago. For example, with a 500 ms delay,
        // a request arriving 200 ms after the last one is logged and dropped, and nothing changes.
        case TargetJob.onPxPInputChange:
          if (DateTime.Now - onPxPInputChangeLastInvoked <= DDMConfig.VideoSwapInvokeDelay)
          {
            Logger.LogLine(LogLevel.Debug, string.Format("{0} {1} DateTime.Now({2}) - onPxPInputChangeLastInvoked({3}) <= DDMConfig.VideoSwapInvokeDelay({4})", this.GetType().Name, MethodBase.GetCurrentMethod().Name, DateTime.Now, onPxPInputChangeLastInvoked, DDMConfig.VideoSwapInvokeDelay));
            return returnObject;
          }
          // The timestamp is taken before the swap, so the throttle window starts when the request
          // is accepted.
          onPxPInputChangeLastInvoked = DateTime.Now;
          int index1 = mo.param1;
          int index2 = mo.param2;
          // Classic three-step swap. If the indices are equal, the array stays the same but the
          // panes are still rebuilt.
          int temp = inputPxP[index1];
          inputPxP[index1] = inputPxP[index2];
          inputPxP[index2] = temp;
          // Panes are recreated rather than updated, so each new pane reads the swapped order from
          // `inputPxP`.
          initUIComponent();
          // Raised only after the rebuild, with the same two positions the pane sent.
          onPxPInputChange(index1, index2);
          break;
        // Answers with the stored focus index, which is 0 if no pane has reported focus yet.
        case TargetJob.getCurrentFocusInputIndex_IfAvailable:
          returnObject = iCurrentFocusIndex;
          break;
        // Hands out the shared instance itself, so later size changes are visible through the
        // reference a pane already holds.
        case TargetJob.getVideoSwapContentViewParams:
          returnObject = vp;
          break;
      }
      return returnObject;
    }

    /// <summary>
    /// Two columns weighted `Col1Ratio`:`Col2Ratio`, with pane 0 on the left and pane 1 on the
    /// right. Across the layouts in this control, each true flag in an edges array marks a side
    /// that borders another pane, in the order left, top, right, bottom.
    /// </summary>
    private void initPBP2hSplit(int[] inputPxP, int Col1Ratio, int Col2Ratio)
    {
      ColumnDefinition cd = null;
      cd = new ColumnDefinition();
      cd.Width = new GridLength(Col1Ratio, GridUnitType.Star);
      grid.ColumnDefinitions.Add(cd);
      cd = new ColumnDefinition();
      cd.Width = new GridLength(Col2Ratio, GridUnitType.Star);
      grid.ColumnDefinitions.Add(cd);

      VideoSwapContentGridItem videoSwapContentGridItem = null;
      // Left pane: only its right side touches the other pane.
      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 0, inputPxP, new bool[] { false, false, true, false });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetColumn(videoSwapContentGridItem, 0);
      grid.Children.Add(videoSwapContentGridItem);

      // Right pane: only its left side touches the other pane.
      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 1, inputPxP, new bool[] { true, false, false, false });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetColumn(videoSwapContentGridItem, 1);
      grid.Children.Add(videoSwapContentGridItem);
    }

    /// <summary>
    /// Two rows, with pane 0 on top and pane 1 below. The parameter names say "Col", but here they
    /// weight row heights.
    /// </summary>
    private void initPBP2vSplit(int[] inputPxP, int Col1Ratio, int Col2Ratio)
    {
      RowDefinition rd = null;
      rd = new RowDefinition();
      rd.Height = new GridLength(Col1Ratio, GridUnitType.Star);
      grid.RowDefinitions.Add(rd);
      rd = new RowDefinition();
      rd.Height = new GridLength(Col2Ratio, GridUnitType.Star);
      grid.RowDefinitions.Add(rd);

      VideoSwapContentGridItem videoSwapContentGridItem = null;
      // Top pane: its bottom side touches the lower pane.
      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 0, inputPxP, new bool[] { false, false, false, true });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetRow(videoSwapContentGridItem, 0);
      grid.Children.Add(videoSwapContentGridItem);

      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 1, inputPxP, new bool[] { false, true, false, false });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetRow(videoSwapContentGridItem, 1);
      grid.Children.Add(videoSwapContentGridItem);
    }

    /// <summary>
    /// Builds a 2×2 grid of equal cells in which the half pane spans either two rows or two
    /// columns, and the two split panes fill the remaining cells. It is reached only for the six
    /// modes routed here, so every path assigns indexes and cells.
    /// </summary>
    private void initPBP3(PIPPBPStructure ps, int[] inputPxP)
    {
      ColumnDefinition cd = null;
      cd = new ColumnDefinition();
      cd.Width = new GridLength(1, GridUnitType.Star);
      grid.ColumnDefinitions.Add(cd);
      cd = new ColumnDefinition();
      cd.Width = new GridLength(1, GridUnitType.Star);
      grid.ColumnDefinitions.Add(cd);

      RowDefinition rd = null;
      rd = new RowDefinition();
      rd.Height = new GridLength(1, GridUnitType.Star);
      grid.RowDefinitions.Add(rd);
      rd = new RowDefinition();
      rd.Height = new GridLength(1, GridUnitType.Star);
      grid.RowDefinitions.Add(rd);

      // All three panes start with `Int32.MinValue` as their index, and the switch below assigns
      // their real positions per mode. Edges are assigned only to the split panes.
      VideoSwapContentGridItemPBP3Half half = new VideoSwapContentGridItemPBP3Half(ps, Int32.MinValue, inputPxP);
      half.onDelegate += new VideoSwapContentGridItemPBP3Half.onDelegateHandler(onChildDelegate);
      VideoSwapContentGridItemPBP3Split split1st = new VideoSwapContentGridItemPBP3Split(ps, Int32.MinValue, inputPxP);
      VideoSwapContentGridItemPBP3Split split2nd = new VideoSwapContentGridItemPBP3Split(ps, Int32.MinValue, inputPxP);
      split1st.onDelegate += new VideoSwapContentGridItemPBP3Split.onDelegateHandler(onChildDelegate);
      split2nd.onDelegate += new VideoSwapContentGridItemPBP3Split.onDelegateHandler(onChildDelegate);
      // Within each mode, the three indexes 0, 1 and 2 are assigned once each. Which pane gets
      // which index varies by mode.
      switch (ps.mode)
      {
        // Half pane fills the left column; the splits stack in the right column with indexes 1
        // (top) and 2 (bottom).
        case DisplayMode_PIPPBP.PBP3_4L1HMax:
          half.index = 0;
          split1st.index = 1;
          split1st.edges = new bool[] { true, false, false, true };
          split2nd.index = 2;
          split2nd.edges = new bool[] { true, true, false, false };
          Grid.SetColumn(half, 0);
          Grid.SetRow(half, 0);
          Grid.SetRowSpan(half, 2);
          Grid.SetColumn(split1st, 1);
          Grid.SetRow(split1st, 0);
          Grid.SetColumn(split2nd, 1);
          Grid.SetRow(split2nd, 1);
          break;
        case DisplayMode_PIPPBP.PBP3_4R1HMax:
          half.index = 0;
          split1st.index = 2;
          split1st.edges = new bool[] { false, false, true, true };
          split2nd.index = 1;
          split2nd.edges = new bool[] { false, true, true, false };
          Grid.SetColumn(half, 1);
          Grid.SetRow(half, 0);
          Grid.SetRowSpan(half, 2);
          Grid.SetColumn(split1st, 0);
          Grid.SetRow(split1st, 0);
          Grid.SetColumn(split2nd, 0);
          Grid.SetRow(split2nd, 1);
          break;
        // Same cell placement as `PBP3_4R1HMax`, but the half pane takes index 1 and the top split
        // takes index 0.
        case DisplayMode_PIPPBP.PBP3_4R1HMin://mapped to main 4R1H. to achieve same result as 4L1H due to HW design.
          half.index = 1;
          split1st.index = 0;
          split1st.edges = new bool[] { false, false, true, true };
          split2nd.index = 2;
          split2nd.edges = new bool[] { false, true, true, false };
          Grid.SetColumn(half, 1);
          Grid.SetRow(half, 0);
          Grid.SetRowSpan(half, 2);
          Grid.SetColumn(split1st, 0);
          Grid.SetRow(split1st, 0);
          Grid.SetColumn(split2nd, 0);
          Grid.SetRow(split2nd, 1);
          break;
        // Half pane spans the top row. The bottom row holds index 2 on the left and index 1 on the
        // right.
        case DisplayMode_PIPPBP.PBP3_4L1HMin:
          half.index = 0;
          split1st.index = 1;
          split1st.edges = new bool[] { true, true, false, false };
          split2nd.index = 2;
          split2nd.edges = new bool[] { false, true, true, false };
          Grid.SetColumn(half, 0);
          Grid.SetRow(half, 0);
          Grid.SetColumnSpan(half, 2);
          Grid.SetColumn(split1st, 1);
          Grid.SetRow(split1st, 1);
          Grid.SetColumn(split2nd, 0);
          Grid.SetRow(split2nd, 1);
          break;
        // Half pane spans the bottom row, and the top row holds index 1 on the left and index 2 on
        // the right.
        case DisplayMode_PIPPBP.PBP3_1P_LD:
          half.index = 0;
          split1st.index = 1;
          split1st.edges = new bool[] { false, false, true, true };
          split2nd.index = 2;
          split2nd.edges = new bool[] { true, false, false, true };
          Grid.SetColumn(half, 0);
          Grid.SetRow(half, 1);
          Grid.SetColumnSpan(half, 2);
          Grid.SetColumn(split1st, 0);
          Grid.SetRow(split1st, 0);
          Grid.SetColumn(split2nd, 1);
          Grid.SetRow(split2nd, 0);
          break;
        // Same cells as `PBP3_1P_LD`; only the indexes move, with the bottom pane as 2 and the top
        // panes as 0 and 1.
        case DisplayMode_PIPPBP.PBP3_1P_RD:
          half.index = 2;
          split1st.index = 0;
          split1st.edges = new bool[] { false, false, true, true };
          split2nd.index = 1;
          split2nd.edges = new bool[] { true, false, false, true };
          Grid.SetColumn(half, 0);
          Grid.SetRow(half, 1);
          Grid.SetColumnSpan(half, 2);
          Grid.SetColumn(split1st, 0);
          Grid.SetRow(split1st, 0);
          Grid.SetColumn(split2nd, 1);
          Grid.SetRow(split2nd, 0);
          break;
      }
      // Added in a fixed order after placement. Cells come from the attached properties, so the
      // add order does not affect position.
      grid.Children.Add(half);
      grid.Children.Add(split1st);
      grid.Children.Add(split2nd);
    }

    /// <summary>
    /// Three columns weighted by the given ratios (all 1 here). The middle pane has both left and
    /// right edges set because it has neighbours on both sides.
    /// </summary>
    private void initPBP3hSplit(int[] inputPxP, int Col1Ratio, int Col2Ratio, int Col3Ratio)
    {
      ColumnDefinition cd = null;
      cd = new ColumnDefinition();
      cd.Width = new GridLength(Col1Ratio, GridUnitType.Star);
      grid.ColumnDefinitions.Add(cd);
      cd = new ColumnDefinition();
      cd.Width = new GridLength(Col2Ratio, GridUnitType.Star);
      grid.ColumnDefinitions.Add(cd);
      cd = new ColumnDefinition();
      cd.Width = new GridLength(Col3Ratio, GridUnitType.Star);
      grid.ColumnDefinitions.Add(cd);

      VideoSwapContentGridItem videoSwapContentGridItem = null;
      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 0, inputPxP, new bool[] { false, false, true, false });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetColumn(videoSwapContentGridItem, 0);
      grid.Children.Add(videoSwapContentGridItem);

      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 1, inputPxP, new bool[] { true, false, true, false });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetColumn(videoSwapContentGridItem, 1);
      grid.Children.Add(videoSwapContentGridItem);

      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 2, inputPxP, new bool[] { true, false, false, false });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetColumn(videoSwapContentGridItem, 2);
      grid.Children.Add(videoSwapContentGridItem);
    }

    /// <summary>
    /// Equal 2×2 quadrants. Indexes run clockwise: 0 top-left, 1 top-right, 2 bottom-right, 3
    /// bottom-left. Each pane's edges mark its two inner sides.
    /// </summary>
    private void initPBP0x41(int[] inputPxP)
    {
      ColumnDefinition cd = null;
      cd = new ColumnDefinition();
      cd.Width = new GridLength(1, GridUnitType.Star);
      grid.ColumnDefinitions.Add(cd);
      cd = new ColumnDefinition();
      cd.Width = new GridLength(1, GridUnitType.Star);
      grid.ColumnDefinitions.Add(cd);

      RowDefinition rd = null;
      rd = new RowDefinition();
      rd.Height = new GridLength(1, GridUnitType.Star);
      grid.RowDefinitions.Add(rd);
      rd = new RowDefinition();
      rd.Height = new GridLength(1, GridUnitType.Star);
      grid.RowDefinitions.Add(rd);

      VideoSwapContentGridItem videoSwapContentGridItem = null;
      // Top-left: right and bottom sides border other panes.
      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 0, inputPxP, new bool[] { false, false, true, true });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetColumn(videoSwapContentGridItem, 0);
      Grid.SetRow(videoSwapContentGridItem, 0);
      grid.Children.Add(videoSwapContentGridItem);

      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 1, inputPxP, new bool[] { true, false, false, true });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetColumn(videoSwapContentGridItem, 1);
      Grid.SetRow(videoSwapContentGridItem, 0);
      grid.Children.Add(videoSwapContentGridItem);

      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 2, inputPxP, new bool[] { true, true, false, false });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetColumn(videoSwapContentGridItem, 1);
      Grid.SetRow(videoSwapContentGridItem, 1);
      grid.Children.Add(videoSwapContentGridItem);

      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 3, inputPxP, new bool[] { false, true, true, false });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetColumn(videoSwapContentGridItem, 0);
      Grid.SetRow(videoSwapContentGridItem, 1);
      grid.Children.Add(videoSwapContentGridItem);
    }

    /// <summary>
    /// Four weighted columns from left to right; only the outer two panes lack an edge flag on
    /// their outer side.
    /// </summary>
    private void initPBP4hSplit(int[] inputPxP, int Col1Ratio, int Col2Ratio, int Col3Ratio, int Col4Ratio)
    {
      ColumnDefinition cd = null;
      cd = new ColumnDefinition();
      cd.Width = new GridLength(Col1Ratio, GridUnitType.Star);
      grid.ColumnDefinitions.Add(cd);
      cd = new ColumnDefinition();
      cd.Width = new GridLength(Col2Ratio, GridUnitType.Star);
      grid.ColumnDefinitions.Add(cd);
      cd = new ColumnDefinition();
      cd.Width = new GridLength(Col3Ratio, GridUnitType.Star);
      grid.ColumnDefinitions.Add(cd);
      cd = new ColumnDefinition();
      cd.Width = new GridLength(Col4Ratio, GridUnitType.Star);
      grid.ColumnDefinitions.Add(cd);

      VideoSwapContentGridItem videoSwapContentGridItem = null;
      // The first and last panes get a single inner edge, and the two middle panes get both left
      // and right.
      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 0, inputPxP, new bool[] { false, false, true, false });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetColumn(videoSwapContentGridItem, 0);
      grid.Children.Add(videoSwapContentGridItem);

      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 1, inputPxP, new bool[] { true, false, true, false });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetColumn(videoSwapContentGridItem, 1);
      grid.Children.Add(videoSwapContentGridItem);

      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 2, inputPxP, new bool[] { true, false, true, false });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetColumn(videoSwapContentGridItem, 2);
      grid.Children.Add(videoSwapContentGridItem);

      videoSwapContentGridItem = new VideoSwapContentGridItem(ps, 3, inputPxP, new bool[] { true, false, false, false });
      videoSwapContentGridItem.onDelegate += new VideoSwapContentGridItem.onDelegateHandler(onChildDelegate);
      Grid.SetColumn(videoSwapContentGridItem, 3);
      grid.Children.Add(videoSwapContentGridItem);
    }
  }
}
