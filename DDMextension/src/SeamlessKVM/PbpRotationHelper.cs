/*
 * Builds, for one split mode and monitor rotation, the list of window shapes that tile a screen of
 * fixed total size, each carrying arrow entries that point at a neighbor it can swap with. The
 * constructor records the size and makes twelve half and quarter shapes. Setup empties the list,
 * rebuilds those shapes and passes the rotation to a layout method chosen by mode. Each layout
 * method adds arrows to the shapes it needs and appends them in a set order, because every arrow's
 * SwappedPosition is the list index of its target. Rows and Columns supply equal strips, and
 * GetBorders hands out a copy.
 */
using System.Collections.Generic;
using System.Windows;
using static DorreTia.Utility.InputSelectStructure;
using MonitorRotation = SeamlessKVM.Common.Proto.MonitorRotation;

namespace DDMextension.SeamlessKVM
{
    /// <summary>
    /// The call order is construct, then Setup, then GetBorders. Until Setup runs the list is
    /// empty, so GetBorders returns an empty list. The total size is fixed for the life of an
    /// instance, so a different screen size needs a new helper.
    /// </summary>
    public class PbpRotationHelper
    {
        /// <summary>
        /// The current layout in list order, and the order matters. Each ArrowInfo.SwappedPosition
        /// added by the layout methods equals the index here of the shape that arrow points at.
        /// Reordering the Add calls in any case without renumbering its arrows would send swaps to
        /// the wrong window.
        /// </summary>
        private List<PxPWindowInfo> _borders;
        /// <summary>
        /// The screen size every shape is derived from, set only in the constructor. Both are
        /// doubles, so halves, thirds and quarters keep fractions: a width of 1921 gives halves of
        /// 960.5.
        /// </summary>
        private double _totalHeight;
        private double _totalWidth;

        /// <summary>
        /// These twelve fixed window shapes are built from the total size, in the constructor and
        /// again at each Setup, so arrows from an earlier layout do not carry over. Setup adds
        /// arrows to them and picks which ones go into the list.
        /// </summary>
        private PxPWindowInfo _topB;
        private PxPWindowInfo _botB;
        private PxPWindowInfo _leftB;
        private PxPWindowInfo _rightB;
        /// <summary>
        /// _rowTopB and _rowBotB are built with the same values as _topB and _botB. _colLeftB and
        /// _colRightB differ from _leftB and _rightB only in ConnectDisconnectIconPosition.
        /// Two-window layouts use the plain halves and three-window layouts use the row and column
        /// objects, so arrows added to one set never show up on the other.
        /// </summary>
        private PxPWindowInfo _rowTopB;
        private PxPWindowInfo _rowBotB;
        private PxPWindowInfo _colLeftB;
        private PxPWindowInfo _colRightB;
        /// <summary>
        /// The four quarters, each half the width and half the height. The quadrant layout uses all
        /// four, and the split three-window layouts use two of them beside a row or column shape.
        /// </summary>
        private PxPWindowInfo _topLeftB;
        private PxPWindowInfo _topRightB;
        private PxPWindowInfo _botLeftB;
        private PxPWindowInfo _botRightB;

        /// <summary>
        /// Takes the full screen size in the units the shapes use for Width, Height and Margin. No
        /// layout is chosen here, so the list stays empty until Setup.
        /// </summary>
        public PbpRotationHelper(double totalWidth, double totalHeight)
        {
            _borders = new List<PxPWindowInfo>();
            _totalHeight = totalHeight;
            _totalWidth = totalWidth;
            // Runs only after both sizes are stored. Every factory divides _totalWidth or
            // _totalHeight, and before these assignments both are still 0.0, which would give
            // zero-size shapes.
            InitComponents();
        }

        /// <summary>
        /// Returns a new list holding the same entries, so adding, removing or reordering items in
        /// the result leaves _borders unchanged.
        /// </summary>
        public List<PxPWindowInfo> GetBorders()
        {
            return new List<PxPWindowInfo>(_borders);
        }

        #region Public methods
        /// <summary>
        /// Replaces the current layout with the one for pbpMode at the given rotation. The
        /// parameter type is written with global:: because, inside namespace
        /// DDMextension.SeamlessKVM, the bare name SeamlessKVM would bind to that nested namespace.
        /// It is the same type as the MonitorRotation alias the private methods take. Every branch
        /// below appends at least one shape, so the list is never empty after Setup.
        /// </summary>
        public void Setup(PxPModeNames pbpMode, global::SeamlessKVM.Common.Proto.MonitorRotation rotation)
        {
            // Clears first because every layout method only appends. Without this, a second Setup
            // would leave the previous layout's shapes ahead of the new ones and shift every index
            // that SwappedPosition depends on.
            _borders.Clear();
            // Rebuilds all twelve shapes so their ArrowInfos start out empty. The layout methods
            // add arrows without removing any, so reusing the old objects would pile up arrows
            // from each earlier Setup, with SwappedPosition values that belong to other layouts.
            InitComponents();
            switch (pbpMode)
            {
                // Every horizontal two-window mode listed here gets the same layout, whatever
                // ratio or suffix its name shows. Init2WindowsHSplit reads only the rotation, and
                // the Left and Right factories always build equal halves.
                case PxPModeNames.P2H_50_50_LMR_L:
                case PxPModeNames.P2H_25_75_LMR_L:
                case PxPModeNames.P2H_75_25_LMR_L:
                case PxPModeNames.P2H_1_0_LMR_L:
                case PxPModeNames.P2H_0_1_LMR_L:
                case PxPModeNames.P2H_50_50_LMR_R:
                case PxPModeNames.P2H_75_25_LMR_R:
                case PxPModeNames.P2H_25_75_LMR_R:
                case PxPModeNames.P2H_50_50_LM_R:
                case PxPModeNames.P2H_75_25_LM_R:
                case PxPModeNames.P2H_25_75_LM_R:
                case PxPModeNames.P2H_12_88_LMR_R:
                    Init2WindowsHSplit(rotation);
                    break;

                // Both vertical two-window modes share one layout of equal top and bottom halves
                // at rotation 0. The ratio in the name does not change the sizes built here.
                case PxPModeNames.P2V_50_50:
                case PxPModeNames.P2V_75_25:
                    Init2WindowsVSplit(rotation);
                    break;

                // PC1L PC2R DP1R
                case PxPModeNames.P3_L1C_R2R_50_50_25:
                    Init3WindowsL1R2(rotation);
                    break;

                // PC2L PC1R DP1L
                case PxPModeNames.P3_L2C_R1L_25_50_50:
                    Init3WindowsL2R1(rotation);
                    break;

                // DP1L PC2R SPS
                case PxPModeNames.NEW_P3_L2C_R1L_40_20_40:
                    InitNew3WindowsL2R1(rotation);
                    break;

                // PC1: U1, PC2&DP1: D2
                case PxPModeNames.P3_3_3_3A:
                    Init3WindowsU1D2(rotation);
                    break;

                // L2R3_R
                case PxPModeNames.P3_3_3_3H:
                    Init3Windows1Row3Col(rotation);
                    break;

                // PC1&PC2: U2, DP1: D1
                case PxPModeNames.P3_3_3_6A:
                    Init3WindowsU2D1(rotation);
                    break;

                // DP1L&PC1R: U2, PC2: D1
                case PxPModeNames.NEW_P3_3_3_6A:
                    InitNew3WindowsU2D1(rotation);
                    break;

                // Goes to the same three-strip layout as P3_3_3_3H, so both modes produce
                // identical lists for a given rotation.
                case PxPModeNames.P3_3_3_6B:
                    Init3Windows1Row3Col(rotation);
                    break;

                // Q1R2L3R4_L
                case PxPModeNames.P4_L2C_R1R_20_40_20_20:
                    Init4WindowsQuadrant(rotation);
                    break;

                // R1_R R2_R R3R4_R
                case PxPModeNames.P4_L4R1_R2R3R4R_40_20_20_20:
                    Init4Windows1Row4Col(rotation);
                    break;

                // OFF, and any PxPModeNames value without a case above, yields a single
                // full-screen shape with no arrows.
                case PxPModeNames.OFF:
                default:
                    InitPbpOff();
                    break;
            }
        }
        #endregion

        #region Init PBP Layouts

        /// <summary>
        /// Two halves side by side at rotation 0. In every case the first shape added is index 0
        /// and the second is index 1, and each gets one arrow toward the other carrying the other's
        /// index. The rotation picks the pair and the order: left then right at 0, bottom then top
        /// at 90, right then left at 180, top then bottom at 270.
        /// </summary>
        private void Init2WindowsHSplit(MonitorRotation rotation)
        {
            switch (rotation)
            {
                // The bottom half is index 0 and the top half is index 1, so the bottom's Up2
                // arrow carries 1 and the top's Down2 arrow carries 0.
                case MonitorRotation.Rotate90:
                    _botB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    _topB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    _borders.Add(_botB);
                    _borders.Add(_topB);
                    break;

                // The right half is listed first here, so index 0 is the right side and the left
                // half's Right2 arrow carries 0.
                case MonitorRotation.Rotate180:
                    _rightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    _leftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    _borders.Add(_rightB);
                    _borders.Add(_leftB);
                    break;

                case MonitorRotation.Rotate270:
                    _topB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    _botB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    _borders.Add(_topB);
                    _borders.Add(_botB);
                    break;

                default: // 0
                    // The natural order at rotation 0: at 1920 by 1080 the left half, 960 wide, is
                    // index 0 and points Right2 at 1, and the right half points Left2 back at 0.
                    _leftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    _rightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    _borders.Add(_leftB);
                    _borders.Add(_rightB);
                    break;
            }
        }

        /// <summary>
        /// Equal top and bottom halves at rotation 0. Each case matches, in shapes, list order and
        /// arrow targets, the Init2WindowsHSplit case one quarter turn earlier. Rotation 0 here
        /// equals HSplit at 270, 90 equals HSplit at 0, 180 equals HSplit at 90, and 270 equals
        /// HSplit at 180.
        /// </summary>
        private void Init2WindowsVSplit(MonitorRotation rotation)
        {
            switch (rotation)
            {
                case MonitorRotation.Rotate90:
                    _leftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    _rightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    _borders.Add(_leftB);
                    _borders.Add(_rightB);
                    break;

                case MonitorRotation.Rotate180:
                    _botB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    _topB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    _borders.Add(_botB);
                    _borders.Add(_topB);
                    break;

                case MonitorRotation.Rotate270:
                    _rightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    _leftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    _borders.Add(_rightB);
                    _borders.Add(_leftB);
                    break;

                default: // 0
                    _topB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    _botB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    _borders.Add(_topB);
                    _borders.Add(_botB);
                    break;
            }
        }

        /// <summary>
        /// Three windows: one full-length half listed first at index 0, and two quarters filling
        /// the other half at indexes 1 and 2. The long shape gets two arrows toward the quarters,
        /// where the 1 suffix targets the quarter above or to the left and the 3 suffix the one
        /// below or to the right. Each quarter gets a 2-suffix arrow to the long shape and another
        /// to its sibling. The long shape sits left at rotation 0, bottom at 90, right at 180 and
        /// top at 270.
        /// </summary>
        private void Init3WindowsL1R2(MonitorRotation rotation)
        {
            switch (rotation)
            {
                // The bottom row is index 0, the top-left quarter 1 and the top-right quarter 2.
                // The row's Up1 therefore reaches the left quarter and Up3 the right one.
                case MonitorRotation.Rotate90:
                    _rowBotB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up1, SwappedPosition = 1 });
                    _rowBotB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up3, SwappedPosition = 2 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 2 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    _borders.Add(_rowBotB);
                    _borders.Add(_topLeftB);
                    _borders.Add(_topRightB);
                    break;

                // The right column is index 0, then bottom-left at 1 and top-left at 2. The
                // column's Left1 carries 2 because the upper quarter is listed last.
                case MonitorRotation.Rotate180:
                    _colRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left1, SwappedPosition = 2 });
                    _colRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left3, SwappedPosition = 1 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 2 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    _borders.Add(_colRightB);
                    _borders.Add(_botLeftB);
                    _borders.Add(_topLeftB);
                    break;

                // The top row is index 0, bottom-right 1 and bottom-left 2. Down1 carries 2 for
                // the left quarter and Down3 carries 1 for the right one.
                case MonitorRotation.Rotate270:
                    _rowTopB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down1, SwappedPosition = 2 });
                    _rowTopB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down3, SwappedPosition = 1 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 2 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    _borders.Add(_rowTopB);
                    _borders.Add(_botRightB);
                    _borders.Add(_botLeftB);
                    break;

                default: // 0
                    // The list becomes left column 0, top-right 1, bottom-right 2. The column's
                    // Right1 goes to 1 and Right3 to 2. The top-right quarter's Left2 goes to 0
                    // and Down2 to 2, and the bottom-right quarter's Left2 goes to 0 and Up2 to 1.
                    _colLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right1, SwappedPosition = 1 });
                    _colLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right3, SwappedPosition = 2 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 2 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    _borders.Add(_colLeftB);
                    _borders.Add(_topRightB);
                    _borders.Add(_botRightB);
                    break;
            }
        }

        /// <summary>
        /// Three windows with the full-length shape listed second, at index 1, between two quarters
        /// at 0 and 2. The long shape is on the right at rotation 0, top at 90, left at 180 and
        /// bottom at 270. The index-0 quarter moves from top left to bottom left, bottom right and
        /// top right. The long shape's 1 and 3 arrows keep the upper-or-left and lower-or-right
        /// rule, and each quarter points at its sibling and at the long shape.
        /// </summary>
        private void InitNew3WindowsL2R1(MonitorRotation rotation)
        {
            switch (rotation)
            {
                // Bottom-left quarter 0, top row 1, bottom-right quarter 2. The row's Down1 goes
                // to the left quarter at 0 and Down3 to the right quarter at 2.
                case MonitorRotation.Rotate90:
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 2 });
                    _rowTopB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down1, SwappedPosition = 0 });
                    _rowTopB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down3, SwappedPosition = 2 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    _borders.Add(_botLeftB);
                    _borders.Add(_rowTopB);
                    _borders.Add(_botRightB);
                    break;

                // Bottom-right 0, left column 1, top-right 2. The column's Right1 carries 2 for
                // the upper quarter and Right3 carries 0 for the lower one.
                case MonitorRotation.Rotate180:
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 2 });
                    _colLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right1, SwappedPosition = 2 });
                    _colLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right3, SwappedPosition = 0 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    _borders.Add(_botRightB);
                    _borders.Add(_colLeftB);
                    _borders.Add(_topRightB);
                    break;

                // Top-right 0, bottom row 1, top-left 2. The row's Up1 carries 2 for the left
                // quarter and Up3 carries 0 for the right one.
                case MonitorRotation.Rotate270:
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 2 });
                    _rowBotB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up1, SwappedPosition = 2 });
                    _rowBotB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up3, SwappedPosition = 0 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    _borders.Add(_topRightB);
                    _borders.Add(_rowBotB);
                    _borders.Add(_topLeftB);
                    break;

                default: // 0
                    // The list is top-left 0, right column 1, bottom-left 2. The top-left
                    // quarter's Down2 reaches bottom-left at 2 and its Right2 the column at 1. The
                    // column's Left1 reaches top-left at 0 and Left3 bottom-left at 2.
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 2 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    _colRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left1, SwappedPosition = 0 });
                    _colRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left3, SwappedPosition = 2 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    _borders.Add(_topLeftB);
                    _borders.Add(_colRightB);
                    _borders.Add(_botLeftB);
                    break;
            }
        }

        /// <summary>
        /// The long shape is listed first, as in Init3WindowsL1R2, but sits on the right at
        /// rotation 0. Each case here has the same shapes, list order and arrow targets as the
        /// Init3WindowsL1R2 case two quarter turns on, though arrows within one shape are sometimes
        /// added in another order. Rotation 0 here equals L1R2 at 180, 90 equals L1R2 at 270, 180
        /// equals L1R2 at 0, and 270 equals L1R2 at 90.
        /// </summary>
        private void Init3WindowsL2R1(MonitorRotation rotation)
        {
            switch (rotation)
            {
                case MonitorRotation.Rotate90:
                    _rowTopB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down1, SwappedPosition = 2 });
                    _rowTopB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down3, SwappedPosition = 1 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 2 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    _borders.Add(_rowTopB);
                    _borders.Add(_botRightB);
                    _borders.Add(_botLeftB);
                    break;

                case MonitorRotation.Rotate180:
                    _colLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right1, SwappedPosition = 1 });
                    _colLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right3, SwappedPosition = 2 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 2 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    _borders.Add(_colLeftB);
                    _borders.Add(_topRightB);
                    _borders.Add(_botRightB);
                    break;

                case MonitorRotation.Rotate270:
                    _rowBotB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up1, SwappedPosition = 1 });
                    _rowBotB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up3, SwappedPosition = 2 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 2 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    _borders.Add(_rowBotB);
                    _borders.Add(_topLeftB);
                    _borders.Add(_topRightB);
                    break;

                default: // 0
                    _colRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left1, SwappedPosition = 2 });
                    _colRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left3, SwappedPosition = 1 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 2 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    _borders.Add(_colRightB);
                    _borders.Add(_botLeftB);
                    _borders.Add(_topLeftB);
                    break;
            }
        }

        /// <summary>
        /// A full-width row at the top at rotation 0, listed first, above two bottom quarters. Each
        /// case matches, in shapes, list order and arrow targets, the Init3WindowsL1R2 case one
        /// quarter turn earlier. Rotation 0 here equals L1R2 at 270, 90 equals L1R2 at 0, 180
        /// equals L1R2 at 90, and 270 equals L1R2 at 180.
        /// </summary>
        private void Init3WindowsU1D2(MonitorRotation rotation)
        {
            switch (rotation)
            {
                case MonitorRotation.Rotate90:
                    _colLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right1, SwappedPosition = 1 });
                    _colLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right3, SwappedPosition = 2 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 2 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    _borders.Add(_colLeftB);
                    _borders.Add(_topRightB);
                    _borders.Add(_botRightB);
                    break;

                case MonitorRotation.Rotate180:
                    _rowBotB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up1, SwappedPosition = 1 });
                    _rowBotB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up3, SwappedPosition = 2 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 2 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    _borders.Add(_rowBotB);
                    _borders.Add(_topLeftB);
                    _borders.Add(_topRightB);
                    break;

                case MonitorRotation.Rotate270:
                    _colRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left1, SwappedPosition = 2 });
                    _colRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left3, SwappedPosition = 1 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 2 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    _borders.Add(_colRightB);
                    _borders.Add(_botLeftB);
                    _borders.Add(_topLeftB);
                    break;

                default: // 0
                    // The top row is index 0, bottom-right 1 and bottom-left 2. The row's Down1
                    // carries 2 for the left quarter, and Down3 carries 1 for the right one.
                    _rowTopB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down1, SwappedPosition = 2 });
                    _rowTopB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down3, SwappedPosition = 1 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 2 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    _borders.Add(_rowTopB);
                    _borders.Add(_botRightB);
                    _borders.Add(_botLeftB);
                    break;
            }
        }

        /// <summary>
        /// Three equal strips taken from Rows(3) and Columns(3). Both lists are built on every
        /// call, and the rotation decides which one gets arrows and goes into _borders. Columns are
        /// listed left to right at 0 and right to left at 180; rows are listed bottom to top at 90
        /// and top to bottom at 270. Only adjacent strips are linked, so the middle strip has two
        /// arrows and each end strip has one.
        /// </summary>
        private void Init3Windows1Row3Col(MonitorRotation rotation)
        {
            // These are fresh objects on each call, not the twelve fields, so InitComponents has
            // no effect on them.
            var rows = Rows(3);
            var cols = Columns(3);
            switch (rotation)
            {
                case MonitorRotation.Rotate90:
                    // rows[2] goes in first, so the list is bottom row 0, middle 1, top row 2. The
                    // top row's Down2 carries 1 and the middle row's Up2 carries 2.
                    rows[0].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    rows[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 2 });
                    rows[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    rows[2].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    _borders.Add(rows[2]);
                    _borders.Add(rows[1]);
                    _borders.Add(rows[0]);
                    break;

                case MonitorRotation.Rotate180:
                    // cols[2] goes in first, so the list runs right to left. cols[0], the leftmost
                    // strip, is index 2, and its Right2 reaches cols[1] at index 1.
                    cols[0].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    cols[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 2 });
                    cols[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    cols[2].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    _borders.Add(cols[2]);
                    _borders.Add(cols[1]);
                    _borders.Add(cols[0]);
                    break;

                case MonitorRotation.Rotate270:
                    // Rows go in their own order with the top strip at 0, so each arrow carries
                    // its neighbor's row number.
                    rows[0].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    rows[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    rows[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 2 });
                    rows[2].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    _borders.Add(rows[0]);
                    _borders.Add(rows[1]);
                    _borders.Add(rows[2]);
                    break;

                default: // 0
                    // At a width of 1920 the columns are 640 wide at margins 0, 640 and 1280,
                    // listed in that order. cols[1] therefore points Left2 at 0 and Right2 at 2.
                    cols[0].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    cols[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    cols[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 2 });
                    cols[2].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    _borders.Add(cols[0]);
                    _borders.Add(cols[1]);
                    _borders.Add(cols[2]);
                    break;
            }
        }

        /// <summary>
        /// A full-width row at the bottom at rotation 0, listed first, below two top quarters at 1
        /// and 2. Each case matches, in shapes, list order and arrow targets, the Init3WindowsL1R2
        /// case one quarter turn later. Rotation 0 here equals L1R2 at 90, 90 equals L1R2 at 180,
        /// 180 equals L1R2 at 270, and 270 equals L1R2 at 0.
        /// </summary>
        private void Init3WindowsU2D1(MonitorRotation rotation)
        {
            switch (rotation)
            {
                case MonitorRotation.Rotate90:
                    _colRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left1, SwappedPosition = 2 });
                    _colRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left3, SwappedPosition = 1 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 2 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    _borders.Add(_colRightB);
                    _borders.Add(_botLeftB);
                    _borders.Add(_topLeftB);
                    break;

                case MonitorRotation.Rotate180:
                    _rowTopB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down1, SwappedPosition = 2 });
                    _rowTopB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down3, SwappedPosition = 1 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 2 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    _borders.Add(_rowTopB);
                    _borders.Add(_botRightB);
                    _borders.Add(_botLeftB);
                    break;

                case MonitorRotation.Rotate270:
                    _colLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right1, SwappedPosition = 1 });
                    _colLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right3, SwappedPosition = 2 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 2 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    _borders.Add(_colLeftB);
                    _borders.Add(_topRightB);
                    _borders.Add(_botRightB);
                    break;

                default: // 0
                    _rowBotB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up1, SwappedPosition = 1 });
                    _rowBotB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up3, SwappedPosition = 2 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 2 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    _borders.Add(_rowBotB);
                    _borders.Add(_topLeftB);
                    _borders.Add(_topRightB);
                    break;
            }
        }

        //  | ___ |
        //  |_ | __|
        private void InitNew3WindowsU2D1(MonitorRotation rotation)
        {
            switch (rotation)
            {
                // Bottom-left 0, top-left 1, right column 2. The column's Left1 carries 1 for the
                // upper quarter and Left3 carries 0 for the lower one.
                case MonitorRotation.Rotate90:
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 2 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 2 });
                    _colRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left1, SwappedPosition = 1 });
                    _colRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left3, SwappedPosition = 0 });
                    _borders.Add(_botLeftB);
                    _borders.Add(_topLeftB);
                    _borders.Add(_colRightB);
                    break;

                // Bottom-right 0, bottom-left 1, top row 2. The row's Down1 carries 1 for the left
                // quarter and Down3 carries 0 for the right one.
                case MonitorRotation.Rotate180:
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 2 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 2 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    _rowTopB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down1, SwappedPosition = 1 });
                    _rowTopB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down3, SwappedPosition = 0 });
                    _borders.Add(_botRightB);
                    _borders.Add(_botLeftB);
                    _borders.Add(_rowTopB);
                    break;

                // Top-right 0, bottom-right 1, left column 2. The column's Right1 carries 0 for
                // the upper quarter and Right3 carries 1 for the lower one.
                case MonitorRotation.Rotate270:
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 2 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 2 });
                    _colLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right1, SwappedPosition = 0 });
                    _colLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right3, SwappedPosition = 1 });
                    _borders.Add(_topRightB);
                    _borders.Add(_botRightB);
                    _borders.Add(_colLeftB);
                    break;

                default: // 0
                    // The list is top-left 0, top-right 1, bottom row 2. Both quarters' Down2
                    // arrows carry 2. The row's Up1 reaches top-left at 0 and Up3 reaches
                    // top-right at 1.
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 2 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 2 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    _rowBotB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up1, SwappedPosition = 0 });
                    _rowBotB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up3, SwappedPosition = 1 });
                    _borders.Add(_topLeftB);
                    _borders.Add(_topRightB);
                    _borders.Add(_rowBotB);
                    break;
            }
        }

        /// <summary>
        /// Four quarters. Each gets three arrows: a 2-suffix arrow to the quarter beside it, one to
        /// the quarter above or below, and a diagonal arrow to the opposite corner. In all four
        /// cases the list runs clockwise round the screen. The starting corner is top left at
        /// rotation 0, bottom left at 90, bottom right at 180 and top right at 270.
        /// </summary>
        private void Init4WindowsQuadrant(MonitorRotation rotation)
        {
            switch (rotation)
            {
                // The list is bottom-left 0, top-left 1, top-right 2, bottom-right 3. The top-left
                // quarter's Right2 carries 2, its Down2 carries 0 and its RightDown carries 3.
                case MonitorRotation.Rotate90:
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 2 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.RightDown, SwappedPosition = 3 });

                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 3 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.LeftDown, SwappedPosition = 0 });

                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 3 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.RightUp, SwappedPosition = 2 });

                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 2 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.LeftUp, SwappedPosition = 1 });

                    _borders.Add(_botLeftB);
                    _borders.Add(_topLeftB);
                    _borders.Add(_topRightB);
                    _borders.Add(_botRightB);
                    break;

                // The list is bottom-right 0, bottom-left 1, top-left 2, top-right 3. The top-left
                // quarter's RightDown reaches the bottom-right corner at 0.
                case MonitorRotation.Rotate180:
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 3 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.RightDown, SwappedPosition = 0 });

                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 2 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.LeftDown, SwappedPosition = 1 });

                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 2 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.RightUp, SwappedPosition = 3 });

                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 3 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.LeftUp, SwappedPosition = 2 });

                    _borders.Add(_botRightB);
                    _borders.Add(_botLeftB);
                    _borders.Add(_topLeftB);
                    _borders.Add(_topRightB);
                    break;

                // The list is top-right 0, bottom-right 1, bottom-left 2, top-left 3. The
                // bottom-left quarter's RightUp reaches the top-right corner at 0.
                case MonitorRotation.Rotate270:
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 2 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.RightDown, SwappedPosition = 1 });

                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 3 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.LeftDown, SwappedPosition = 2 });

                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 3 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.RightUp, SwappedPosition = 0 });

                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 2 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.LeftUp, SwappedPosition = 3 });

                    _borders.Add(_topRightB);
                    _borders.Add(_botRightB);
                    _borders.Add(_botLeftB);
                    _borders.Add(_topLeftB);
                    break;
                default: // 0
                    // The list is top-left 0, top-right 1, bottom-right 2, bottom-left 3. The
                    // top-left quarter's Right2 carries 1, its Down2 carries 3 and its RightDown
                    // carries 2. At 1920 by 1080 each quarter is 960 by 540.
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 3 });
                    _topLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.RightDown, SwappedPosition = 2 });

                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 2 });
                    _topRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.LeftDown, SwappedPosition = 3 });

                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 2 });
                    _botLeftB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.RightUp, SwappedPosition = 1 });

                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 3 });
                    _botRightB.ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.LeftUp, SwappedPosition = 0 });

                    _borders.Add(_topLeftB);
                    _borders.Add(_topRightB);
                    _borders.Add(_botRightB);
                    _borders.Add(_botLeftB);
                    break;
            }
        }

        /// <summary>
        /// Four equal strips following the same scheme as Init3Windows1Row3Col. Columns are listed
        /// left to right at 0 and right to left at 180; rows are listed bottom to top at 90 and top
        /// to bottom at 270. Each inner strip links to both neighbors and each end strip to one.
        /// </summary>
        private void Init4Windows1Row4Col(MonitorRotation rotation)
        {
            var rows = Rows(4);
            var cols = Columns(4);
            switch (rotation)
            {
                case MonitorRotation.Rotate90:
                    // Rows go in from rows[3] down to rows[0], so the top strip rows[0] is index 3
                    // and its Down2 reaches rows[1] at index 2. rows[2] reaches rows[1] upward at
                    // 2 and rows[3] downward at 0.
                    rows[0].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 2 });
                    rows[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 3 });
                    rows[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    rows[2].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 2 });
                    rows[2].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 0 });
                    rows[3].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    _borders.Add(rows[3]);
                    _borders.Add(rows[2]);
                    _borders.Add(rows[1]);
                    _borders.Add(rows[0]);
                    break;

                case MonitorRotation.Rotate180:
                    // Columns go in right to left: cols[3] is index 0 and cols[0] is index 3, so
                    // cols[1]'s Left2 carries 3.
                    cols[0].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 2 });
                    cols[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 3 });
                    cols[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    cols[2].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 2 });
                    cols[2].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 0 });
                    cols[3].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    _borders.Add(cols[3]);
                    _borders.Add(cols[2]);
                    _borders.Add(cols[1]);
                    _borders.Add(cols[0]);
                    break;

                case MonitorRotation.Rotate270:
                    // Rows go in natural order with the top strip at 0, so each arrow carries its
                    // neighbor's row number.
                    rows[0].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 1 });
                    rows[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 0 });
                    rows[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 2 });
                    rows[2].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 1 });
                    rows[2].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Down2, SwappedPosition = 3 });
                    rows[3].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Up2, SwappedPosition = 2 });
                    _borders.Add(rows[0]);
                    _borders.Add(rows[1]);
                    _borders.Add(rows[2]);
                    _borders.Add(rows[3]);
                    break;

                default: //0
                    // The height stays full and the width splits as 1920 / 4 = 480 at margins 0,
                    // 480, 960 and 1440. Indexes equal column numbers, so each inner column points
                    // Left2 at i - 1 and Right2 at i + 1.
                    cols[0].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 1 });
                    cols[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 0 });
                    cols[1].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 2 });
                    cols[2].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 1 });
                    cols[2].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Right2, SwappedPosition = 3 });
                    cols[3].ArrowInfos.Add(new ArrowInfo() { Direct = ArrowInfo.Direction.Left2, SwappedPosition = 2 });
                    _borders.Add(cols[0]);
                    _borders.Add(cols[1]);
                    _borders.Add(cols[2]);
                    _borders.Add(cols[3]);
                    break;
            }
        }

        /// <summary>
        /// PBP OFF
        /// </summary>
        private void InitPbpOff()
        {
            // One full-screen shape that is not among the twelve fields, so each call creates a
            // new one. No LimitedPlace is set here, and nothing is added to its ArrowInfos.
            PxPWindowInfo option0 = new PxPWindowInfo()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = _totalWidth,
                Height = _totalHeight,
                GearPosition = GearPosition.RightBottom,
                ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.RightTop
            };
            _borders.Add(option0);
        }
        #endregion

        #region init components
        /// <summary>
        /// Replaces all twelve shape fields with new objects sized from the stored totals, and
        /// leaves _borders alone. Setup calls it after Clear, so each layout starts from shapes
        /// that carry no arrows.
        /// </summary>
        private void InitComponents()
        {
            _topB = Top();
            _botB = Bottom();
            _leftB = Left();
            _rightB = Right();
            _rowTopB = RowTop();
            _rowBotB = RowBottom();
            _colLeftB = ColumnLeft();
            _colRightB = ColumnRight();
            _topLeftB = TopLeft();
            _topRightB = TopRight();
            _botLeftB = BottomLeft();
            _botRightB = BottomRight();
        }

        /// <summary>
        /// The left half: at 1920 by 1080 it is 960 by 1080, anchored top left with no margin.
        /// LimitedPlace marks only Right, the one edge it shares with the other half.
        /// </summary>
        private PxPWindowInfo Left()
        {
            return new PxPWindowInfo()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = _totalWidth / 2,
                Height = _totalHeight,
                GearPosition = GearPosition.LeftBottom,
                ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.RightTop,
                LimitedPlace = new DDMSKvmDisplayManager.Place
                {
                    Right = true,
                }
            };
        }

        /// <summary>
        /// The right half, the same size as Left but aligned right. Its only LimitedPlace flag is
        /// Left, the edge toward the other half, and its gear sits bottom right rather than bottom
        /// left.
        /// </summary>
        private PxPWindowInfo Right()
        {
            return new PxPWindowInfo()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right,
                Width = _totalWidth / 2,
                Height = _totalHeight,
                GearPosition = GearPosition.RightBottom,
                ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.RightTop,
                LimitedPlace = new DDMSKvmDisplayManager.Place
                {
                    Left = true,
                }
            };
        }

        /// <summary>
        /// The top half: full width and half height, so 1080 gives 540. It is flagged only on its
        /// Bottom edge, with both gear and icon at the bottom right.
        /// </summary>
        private PxPWindowInfo Top()
        {
            return new PxPWindowInfo()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = _totalWidth,
                Height = _totalHeight / 2,
                GearPosition = GearPosition.RightBottom,
                ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.RightBottom,
                LimitedPlace = new DDMSKvmDisplayManager.Place
                {
                    Bottom = true,
                }
            };
        }

        /// <summary>
        /// The mirror of Top, aligned to the bottom edge and flagged only on Top. Every other value
        /// matches Top.
        /// </summary>
        private PxPWindowInfo Bottom()
        {
            return new PxPWindowInfo()
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = _totalWidth,
                Height = _totalHeight / 2,
                GearPosition = GearPosition.RightBottom,
                ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.RightBottom,
                LimitedPlace = new DDMSKvmDisplayManager.Place
                {
                    Top = true,
                }
            };
        }

        /// <summary>
        /// The same size, gear and flags as Left. Only the icon position differs: LeftBottom
        /// instead of RightTop.
        /// </summary>
        private PxPWindowInfo ColumnLeft()
        {
            return new PxPWindowInfo()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = _totalWidth / 2,
                Height = _totalHeight,
                GearPosition = GearPosition.LeftBottom,
                ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.LeftBottom,
                LimitedPlace = new DDMSKvmDisplayManager.Place
                {
                    Right = true,
                }
            };
        }

        /// <summary>
        /// The same as Right except that the icon sits at RightBottom instead of RightTop.
        /// </summary>
        private PxPWindowInfo ColumnRight()
        {
            return new PxPWindowInfo()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right,
                Width = _totalWidth / 2,
                Height = _totalHeight,
                GearPosition = GearPosition.RightBottom,
                ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.RightBottom,
                LimitedPlace = new DDMSKvmDisplayManager.Place
                {
                    Left = true,
                }
            };
        }

        /// <summary>
        /// Built with exactly the values of Top, but as a separate object from _topB, so arrows
        /// added to one never appear on the other.
        /// </summary>
        private PxPWindowInfo RowTop()
        {
            return new PxPWindowInfo()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = _totalWidth,
                Height = _totalHeight / 2,
                GearPosition = GearPosition.RightBottom,
                ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.RightBottom,
                LimitedPlace = new DDMSKvmDisplayManager.Place
                {
                    Bottom = true,
                }
            };
        }

        /// <summary>
        /// The same values as Bottom, in a separate object from _botB.
        /// </summary>
        private PxPWindowInfo RowBottom()
        {
            return new PxPWindowInfo()
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = _totalWidth,
                Height = _totalHeight / 2,
                GearPosition = GearPosition.RightBottom,
                ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.RightBottom,
                LimitedPlace = new DDMSKvmDisplayManager.Place
                {
                    Top = true,
                }
            };
        }

        /// <summary>
        /// The top-left quarter: 1920 by 1080 gives 960 by 540. It flags Bottom and Right, the two
        /// edges that face the rest of the screen, and puts gear and icon at the bottom left.
        /// </summary>
        private PxPWindowInfo TopLeft()
        {
            return new PxPWindowInfo()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = _totalWidth / 2,
                Height = _totalHeight / 2,
                GearPosition = GearPosition.LeftBottom,
                ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.LeftBottom,
                LimitedPlace = new DDMSKvmDisplayManager.Place
                {
                    Bottom = true,
                    Right = true,
                }
            };
        }

        /// <summary>
        /// The top-right quarter, flagged Bottom and Left. Gear and icon both sit at the bottom
        /// right, where the left-side quarters put them at the bottom left.
        /// </summary>
        private PxPWindowInfo TopRight()
        {
            return new PxPWindowInfo()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right,
                Width = _totalWidth / 2,
                Height = _totalHeight / 2,
                GearPosition = GearPosition.RightBottom,
                ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.RightBottom,
                LimitedPlace = new DDMSKvmDisplayManager.Place
                {
                    Bottom = true,
                    Left = true,
                }
            };
        }

        /// <summary>
        /// The bottom-left quarter, flagged Top and Right, with gear and icon at LeftBottom like
        /// TopLeft.
        /// </summary>
        private PxPWindowInfo BottomLeft()
        {
            return new PxPWindowInfo()
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = _totalWidth / 2,
                Height = _totalHeight / 2,
                GearPosition = GearPosition.LeftBottom,
                ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.LeftBottom,
                LimitedPlace = new DDMSKvmDisplayManager.Place
                {
                    Top = true,
                    Right = true,
                }
            };
        }

        /// <summary>
        /// The bottom-right quarter, flagged Top and Left, with gear and icon at RightBottom like
        /// TopRight.
        /// </summary>
        private PxPWindowInfo BottomRight()
        {
            return new PxPWindowInfo()
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Right,
                Width = _totalWidth / 2,
                Height = _totalHeight / 2,
                GearPosition = GearPosition.RightBottom,
                ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.RightBottom,
                LimitedPlace = new DDMSKvmDisplayManager.Place
                {
                    Top = true,
                    Left = true,
                }
            };
        }

        /// <summary>
        /// Splits the width into num equal full-height strips, anchored top left and placed by left
        /// margin. The first strip puts its gear at LeftBottom and the others at Center. The first
        /// is flagged Right only, inner strips Right and Left, and the last Left only. With num 1
        /// the single strip is flagged Right only, and num 0 returns an empty list without
        /// dividing.
        /// </summary>
        private List<PxPWindowInfo> Columns(int num)
        {
            var rtn = new List<PxPWindowInfo>();
            // i runs from 0 to num - 1, so the last strip ends exactly at _totalWidth. For num 3
            // and width 1920, the last margin is 1280 and 1280 + 640 = 1920.
            for (int i = 0; i < num; ++i)
            {
                // The margin is computed as (i * _totalWidth) / num in double arithmetic, so
                // nothing is rounded even when the width does not divide evenly by num.
                rtn.Add(new PxPWindowInfo()
                {
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Width = _totalWidth / num,
                    Height = _totalHeight,
                    GearPosition = i == 0 ? GearPosition.LeftBottom : GearPosition.Center,
                    ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.RightTop,
                    Margin = new System.Windows.Thickness() { Left = i * _totalWidth / num },
                    LimitedPlace = new DDMSKvmDisplayManager.Place
                    {
                        Right = i == 0 || i != num - 1,
                        Left = i != 0,
                    }
                });
            }
            return rtn;
        }

        /// <summary>
        /// The same scheme turned vertical: num strips of full width and height _totalHeight / num,
        /// placed by top margin. For num 4 and height 1080 the strips are 270 high at margins 0,
        /// 270, 540 and 810. Every strip puts its gear at the bottom right. The first is flagged
        /// Bottom only, inner strips Top and Bottom, and the last Top only; num 1 gives one strip
        /// flagged Bottom.
        /// </summary>
        private List<PxPWindowInfo> Rows(int num)
        {
            var rtn = new List<PxPWindowInfo>();
            for (int i = 0; i < num; ++i)
            {
                rtn.Add(new PxPWindowInfo()
                {
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Width = _totalWidth,
                    Height = _totalHeight / num,
                    GearPosition = GearPosition.RightBottom,
                    ConnectDisconnectIconPosition = ConnectDisconnectIconPosition.RightTop,
                    Margin = new System.Windows.Thickness() { Top = i * _totalHeight / num },
                    LimitedPlace = new DDMSKvmDisplayManager.Place
                    {
                        Bottom = i == 0 || i != num - 1,
                        Top = i != 0,
                    }
                });
            }
            return rtn;
        }

        #endregion
    }
}
