/*
 * Lays out up to four grid-aligned rectangles for a mode number and a monitor rotation. The
 * constructor takes a cell size g and builds twelve fixed rectangles on a 2-by-2 grid of g-sized
 * cells. Setup then clears the shared list and, according to the mode, fills it with some of those
 * rectangles or with strips of three or four cells built on the spot, ordered by the rotation.
 * GetRectangleFs hands out a copy of the list as left by the most recent Setup.
 */
using SeamlessKVM.Common.Proto;
using System.Collections.Generic;
using System.Drawing;

namespace SeamlessKVM.Utils
{
    public class PbpRotationHelper
    {
        /// <summary>
        /// Result of the latest Setup; entries keep the order they were added in, so the order of
        /// Add calls in each layout method is the order callers get.
        /// </summary>
        private List<RectangleF> _rectangles;

        /// <summary>
        /// Edge length g of one square cell; set once in the constructor and read by every
        /// rectangle factory below, so all rectangles share this unit.
        /// </summary>
        private float GRID_SIZE;

        /// <summary>
        /// Half pieces: with g = 100, _topR and _leftR are both (0,0,100,100), _botR is
        /// (0,100,100,100) and _rightR is (100,0,100,100), so left/right sit side by side and
        /// top/bottom stack.
        /// </summary>
        private RectangleF _topR;
        private RectangleF _botR;
        private RectangleF _leftR;
        private RectangleF _rightR;

        /// <summary>
        /// Double pieces spanning two cells: a row is 2g wide and g tall, a column g wide and 2g
        /// tall; with g = 100, _rowBotR is (0,100,200,100) and _colRightR is (100,0,100,200).
        /// </summary>
        private RectangleF _rowTopR;
        private RectangleF _rowBotR;
        private RectangleF _colLeftR;
        private RectangleF _colRightR;

        /// <summary>
        /// Single cells of the 2-by-2 grid; they coincide with the half pieces (_topLeftR equals
        /// _topR and _leftR, _botLeftR equals _botR, _topRightR equals _rightR), and each
        /// three-pane layout pairs one double piece with the two cells it leaves uncovered.
        /// </summary>
        private RectangleF _topLeftR;
        private RectangleF _topRightR;
        private RectangleF _botLeftR;
        private RectangleF _botRightR;

        /// <summary>
        /// 初始化
        /// </summary>
        public PbpRotationHelper(float gridSize)
        {
            // The list starts empty, so GetRectangleFs returns nothing until Setup is called.
            _rectangles = new List<RectangleF>();
            GRID_SIZE = gridSize;
            // CreateRectangles reads GRID_SIZE, so it must follow the assignment above; run
            // earlier, every fixed rectangle would have zero size.
            CreateRectangles();
        }

        /// <summary>
        /// Returns a new list, so a caller adding or removing entries does not change this helper;
        /// RectangleF is a struct, so the elements are copies as well.
        /// </summary>
        public List<RectangleF> GetRectangleFs() { return new List<RectangleF>(_rectangles); }

        /// <summary>
        /// Each call replaces the previous result rather than adding to it.
        /// </summary>
        public void Setup(int pbpMode, MonitorRotation rotation)
        {
            // The layout methods only append, so without this clear a second call would leave the
            // old rectangles ahead of the new ones.
            _rectangles.Clear();

            // Twelve consecutive values share Config_2_Hor, 52 and 54 both use Configs_3_Hor, and
            // 0 or any value not listed goes to Off, leaving the list empty.
            switch (pbpMode)
            {
                case 35:
                case 36:
                case 37:
                case 38:
                case 39:
                case 40:
                case 41:
                case 42:
                case 43:
                case 44:
                case 45:
                case 46:
                    Config_2_Hor(rotation);
                    break;
                case 47:// for new Virtual Monitor 
                case 81:// for new Virtual Monitor v2.1.1
                    Config_2_Hor_NewVirtualDisplay(rotation);
                    break;
                case 49:
                    Configs_3_Hor_Row_rtl(rotation);
                    break;
                case 50:
                    Configs_3_Hor_Row_ltr(rotation);
                    break;
                case 306:
                    Config_3_Hor_Col_rtl(rotation);
                    break;
                case 51:
                    Configs_2_Hor_v1(rotation);
                    break;
                case 52:
                    Configs_3_Hor(rotation);
                    break;
                case 53:
                    Config_3_Hor_Col_ltr(rotation);
                    break;
                case 309:
                    Configs_3_Hor_Row_ltr_2(rotation);
                    break;
                case 54:
                    Configs_3_Hor(rotation);
                    break;
                case 65:
                    Configs_4_Hor(rotation);
                    break;
                case 66:
                    Config_4_Hor_V2(rotation);
                    break;
                case 0:
                default:
                    Off();
                    break;
            }
        }

        /// <summary>
        /// Two halves of a 2g area; Rotate0 and any unnamed rotation give left then right, and each
        /// further quarter turn turns the pair counterclockwise on the grid (y pointing down): 90
        /// is bottom then top, 180 right then left, 270 top then bottom.
        /// </summary>
        private void Config_2_Hor(MonitorRotation rotation)
        {
            switch (rotation)
            {
                case MonitorRotation.Rotate270:
                    _rectangles.Add(_topR);
                    _rectangles.Add(_botR);
                    break;
                case MonitorRotation.Rotate180:
                    _rectangles.Add(_rightR);
                    _rectangles.Add(_leftR);
                    break;
                case MonitorRotation.Rotate90:
                    _rectangles.Add(_botR);
                    _rectangles.Add(_topR);
                    break;
                case MonitorRotation.Rotate0:
                default:
                    _rectangles.Add(_leftR);
                    _rectangles.Add(_rightR);
                    break;
            }
        }

        /// <summary>
        /// The same four pairs as Config_2_Hor shifted one step: each rotation here gives what
        /// Config_2_Hor gives a quarter turn earlier, e.g. Rotate0 here is top then bottom,
        /// Config_2_Hor's Rotate270, and Rotate90 here is left then right, its Rotate0.
        /// </summary>
        private void Config_2_Hor_NewVirtualDisplay(MonitorRotation rotation)
        {
            switch (rotation)
            {
                case MonitorRotation.Rotate270:
                    _rectangles.Add(_rightR);
                    _rectangles.Add(_leftR); break;
                case MonitorRotation.Rotate180:
                    _rectangles.Add(_botR);
                    _rectangles.Add(_topR);
                    break;
                case MonitorRotation.Rotate90:
                    _rectangles.Add(_leftR);
                    _rectangles.Add(_rightR);
                    break;
                case MonitorRotation.Rotate0:
                default:
                    _rectangles.Add(_topR);
                    _rectangles.Add(_botR);
                    break;
            }

        }

        private void Configs_3_Hor(MonitorRotation rotation)
        {
            // Strips are built fresh on each call: topRect runs along x (with g = 100, x at 0,
            // 100, 200, y 0) and botRect runs down y (y at 0, 100, 200, x 0).
            var topRect = CreateRectangles_x(3);
            var botRect = CreateRectangles_y(3);
            // Rotate0 walks the row left to right and 180 right to left; 90 walks the column
            // bottom to top and 270 top to bottom.
            switch (rotation)
            {
                case MonitorRotation.Rotate270:
                    _rectangles.Add(botRect[0]);
                    _rectangles.Add(botRect[1]);
                    _rectangles.Add(botRect[2]);
                    break;
                case MonitorRotation.Rotate180:
                    _rectangles.Add(topRect[2]);
                    _rectangles.Add(topRect[1]);
                    _rectangles.Add(topRect[0]);
                    break;
                case MonitorRotation.Rotate90:
                    _rectangles.Add(botRect[2]);
                    _rectangles.Add(botRect[1]);
                    _rectangles.Add(botRect[0]);
                    break;
                case MonitorRotation.Rotate0:
                default:
                    _rectangles.Add(topRect[0]);
                    _rectangles.Add(topRect[1]);
                    _rectangles.Add(topRect[2]);
                    break;
            }
        }

        /// <summary>
        /// One double piece first, then the two cells beside it. Rotate0 is the left column,
        /// top-right, bottom-right, and each quarter turn turns the set counterclockwise on the
        /// grid: 90 gives bottom row, top-left, top-right, 180 right column, bottom-left, top-left,
        /// and 270 top row, bottom-right, bottom-left.
        /// </summary>
        private void Configs_3_Hor_Row_rtl(MonitorRotation rotation)
        {
            switch (rotation)
            {
                case MonitorRotation.Rotate0:
                default:
                    {
                        _rectangles.Add(_colLeftR);
                        _rectangles.Add(_topRightR);
                        _rectangles.Add(_botRightR);
                    }
                    break;
                case MonitorRotation.Rotate90:
                    {
                        _rectangles.Add(_rowBotR);
                        _rectangles.Add(_topLeftR);
                        _rectangles.Add(_topRightR);
                    }
                    break;
                case MonitorRotation.Rotate180:
                    {
                        _rectangles.Add(_colRightR);
                        _rectangles.Add(_botLeftR);
                        _rectangles.Add(_topLeftR);
                    }
                    break;
                case MonitorRotation.Rotate270:
                    {
                        _rectangles.Add(_rowTopR);
                        _rectangles.Add(_botRightR);
                        _rectangles.Add(_botLeftR);
                    }
                    break;
            }
        }

        /// <summary>
        /// The four arrangements of Configs_3_Hor_Row_rtl offset by half a turn: Rotate0 here
        /// equals its Rotate180, 90 equals 270, 180 equals 0 and 270 equals 90.
        /// </summary>
        private void Configs_3_Hor_Row_ltr(MonitorRotation rotation)
        {
            switch (rotation)
            {
                case MonitorRotation.Rotate0:
                default:
                    {
                        _rectangles.Add(_colRightR);
                        _rectangles.Add(_botLeftR);
                        _rectangles.Add(_topLeftR);
                    }
                    break;
                case MonitorRotation.Rotate90:
                    {
                        _rectangles.Add(_rowTopR);
                        _rectangles.Add(_botRightR);
                        _rectangles.Add(_botLeftR); 
                    }
                    break;
                case MonitorRotation.Rotate180:
                    {
                        _rectangles.Add(_colLeftR);
                        _rectangles.Add(_topRightR);
                        _rectangles.Add(_botRightR);
                    }
                    break;
                case MonitorRotation.Rotate270:
                    {
                        _rectangles.Add(_rowBotR);
                        _rectangles.Add(_topLeftR);
                        _rectangles.Add(_topRightR);
                    }
                    break;
            }
        }

        /// <summary>
        /// The four arrangements of Configs_3_Hor_Row_rtl offset one quarter turn forward: Rotate0
        /// here is bottom row, top-left, top-right, its Rotate90, and Rotate270 here wraps round to
        /// its Rotate0.
        /// </summary>
        private void Config_3_Hor_Col_ltr(MonitorRotation rotation)
        {
            switch (rotation)
            {
                case MonitorRotation.Rotate270:
                    {
                        _rectangles.Add(_colLeftR);
                        _rectangles.Add(_topRightR);
                        _rectangles.Add(_botRightR);
                    }
                    break;
                case MonitorRotation.Rotate180:
                    {
                        _rectangles.Add(_rowTopR);
                        _rectangles.Add(_botRightR);
                        _rectangles.Add(_botLeftR);
                    }
                    break;
                case MonitorRotation.Rotate90:
                    {
                        _rectangles.Add(_colRightR);
                        _rectangles.Add(_botLeftR);
                        _rectangles.Add(_topLeftR);
                    }
                    break;
                case MonitorRotation.Rotate0:
                default:
                    {
                        _rectangles.Add(_rowBotR);
                        _rectangles.Add(_topLeftR);
                        _rectangles.Add(_topRightR);
                    }
                    break;
            }
        }

        /// <summary>
        /// The double piece sits in the middle of the list. Rotate0 is top-left, right column,
        /// bottom-left, and each quarter turn turns the set clockwise on the grid: 90 gives
        /// top-right, bottom row, top-left, 180 bottom-right, left column, top-right, and 270
        /// bottom-left, top row, bottom-right.
        /// </summary>
        private void Config_3_Hor_Col_rtl(MonitorRotation rotation)
        {
            switch (rotation)
            {
                case MonitorRotation.Rotate0:
                default:
                    {
                        _rectangles.Add(_topLeftR);
                        _rectangles.Add(_colRightR);
                        _rectangles.Add(_botLeftR);
                    }
                    break;
                case MonitorRotation.Rotate90:
                    {
                        _rectangles.Add(_topRightR);
                        _rectangles.Add(_rowBotR);
                        _rectangles.Add(_topLeftR);
                    }
                    break;
                case MonitorRotation.Rotate180:
                    {
                        _rectangles.Add(_botRightR);
                        _rectangles.Add(_colLeftR);
                        _rectangles.Add(_topRightR);
                    }
                    break;
                case MonitorRotation.Rotate270:
                    {
                        _rectangles.Add(_botLeftR);
                        _rectangles.Add(_rowTopR);
                        _rectangles.Add(_botRightR);
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds three rectangles: the arrangements of Configs_3_Hor_Row_rtl offset one quarter turn
        /// back, so Rotate0 here is top row, bottom-right, bottom-left, its Rotate270, and Rotate90
        /// here is its Rotate0.
        /// </summary>
        private void Configs_2_Hor_v1(MonitorRotation rotation)
        {
            switch (rotation)
            {
                case MonitorRotation.Rotate0:
                default:
                    {
                        _rectangles.Add(_rowTopR);
                        _rectangles.Add(_botRightR);
                        _rectangles.Add(_botLeftR);
                    }
                    break;
                case MonitorRotation.Rotate90:
                    {
                        _rectangles.Add(_colLeftR);
                        _rectangles.Add(_topRightR);
                        _rectangles.Add(_botRightR);
                    }
                    break;
                case MonitorRotation.Rotate180:
                    {
                        _rectangles.Add(_rowBotR);
                        _rectangles.Add(_topLeftR);
                        _rectangles.Add(_topRightR);
                    }
                    break;
                case MonitorRotation.Rotate270:
                    {
                        _rectangles.Add(_colRightR);
                        _rectangles.Add(_botLeftR);
                        _rectangles.Add(_topLeftR);
                    }
                    break;
            }
        }

        /// <summary>
        /// The two single cells come first and the double piece last. Rotate0 is top-left,
        /// top-right, bottom row, and each quarter turn turns the set clockwise, e.g. Rotate90
        /// gives top-right, bottom-right, left column.
        /// </summary>
        private void Configs_3_Hor_Row_ltr_2(MonitorRotation rotation)
        {
            switch (rotation)
            {
                case MonitorRotation.Rotate0:
                default:
                    {
                        _rectangles.Add(_topLeftR);
                        _rectangles.Add(_topRightR);
                        _rectangles.Add(_rowBotR);
                    }
                    break;
                case MonitorRotation.Rotate90:
                    {
                        _rectangles.Add(_topRightR);
                        _rectangles.Add(_botRightR);
                        _rectangles.Add(_colLeftR);
                    }
                    break;
                case MonitorRotation.Rotate180:
                    {
                        _rectangles.Add(_botRightR);
                        _rectangles.Add(_botLeftR);
                        _rectangles.Add(_rowTopR);
                    }
                    break;
                case MonitorRotation.Rotate270:
                    {
                        _rectangles.Add(_botLeftR);
                        _rectangles.Add(_topLeftR);
                        _rectangles.Add(_colRightR);
                    }
                    break;
            }
        }

        /// <summary>
        /// All four cells of the 2-by-2 grid, always in clockwise order; only the starting corner
        /// changes: top-left at Rotate0, bottom-left at 90, bottom-right at 180, top-right at 270.
        /// </summary>
        private void Configs_4_Hor(MonitorRotation rotation)
        {
            switch (rotation)
            {
                case MonitorRotation.Rotate0:
                default:
                    {
                        _rectangles.Add(_topLeftR);
                        _rectangles.Add(_topRightR);
                        _rectangles.Add(_botRightR);
                        _rectangles.Add(_botLeftR);
                    }
                    break;
                case MonitorRotation.Rotate90:
                    {
                        _rectangles.Add(_botLeftR);
                        _rectangles.Add(_topLeftR);
                        _rectangles.Add(_topRightR);
                        _rectangles.Add(_botRightR);
                    }
                    break;
                case MonitorRotation.Rotate180:
                    {
                        _rectangles.Add(_botRightR);
                        _rectangles.Add(_botLeftR);
                        _rectangles.Add(_topLeftR);
                        _rectangles.Add(_topRightR);
                    }
                    break;
                case MonitorRotation.Rotate270:
                    {
                        _rectangles.Add(_topRightR);
                        _rectangles.Add(_botRightR);
                        _rectangles.Add(_botLeftR);
                        _rectangles.Add(_topLeftR);
                    }
                    break;
            }
        }

        private void Config_4_Hor_V2(MonitorRotation orientation)
        {
            // Four-cell strips built on each call, with the names the other way round from
            // Configs_3_Hor: here topRect is the column (y at 0, g, 2g, 3g) and botRect the row (x
            // at 0, g, 2g, 3g).
            var topRect = CreateRectangles_y(4);
            var botRect = CreateRectangles_x(4);

            // Rotate0 walks the row left to right and 180 right to left; 90 walks the column
            // bottom to top and 270 top to bottom.
            switch (orientation)
            {
                case MonitorRotation.Rotate0:
                default:
                    _rectangles.Add(botRect[0]);
                    _rectangles.Add(botRect[1]);
                    _rectangles.Add(botRect[2]);
                    _rectangles.Add(botRect[3]);
                    break;
                case MonitorRotation.Rotate90:
                    _rectangles.Add(topRect[3]);
                    _rectangles.Add(topRect[2]);
                    _rectangles.Add(topRect[1]);
                    _rectangles.Add(topRect[0]);
                    break;

                case MonitorRotation.Rotate180:
                    _rectangles.Add(botRect[3]);
                    _rectangles.Add(botRect[2]);
                    _rectangles.Add(botRect[1]);
                    _rectangles.Add(botRect[0]);
                    break;
                case MonitorRotation.Rotate270:
                    _rectangles.Add(topRect[0]);
                    _rectangles.Add(topRect[1]);
                    _rectangles.Add(topRect[2]);
                    _rectangles.Add(topRect[3]);
                    break;
            }
        }

        /// <summary>
        /// Adds nothing; since Setup has already cleared the list, modes routed here yield an empty
        /// result.
        /// </summary>
        private void Off()
        {
        }

        /// <summary>
        /// Fills the twelve fixed fields once; Setup only reads them, while the strip layouts build
        /// their own rectangles instead.
        /// </summary>
        private void CreateRectangles()
        {

            _topR = CreateRectangle_Top();
            _botR = CreateRectangle_Bot();
            _leftR = CreateRectangle_Left();
            _rightR = CreateRectangle_Right();

            _rowTopR = CreateRectangle_Row_Top();
            _rowBotR = CreateRectangle_Row_Bot();

            _colLeftR = CreateRectangle_Col_Left();
            _colRightR = CreateRectangle_Col_Right();

            _topLeftR = CreateRectangle_Top_Left();
            _topRightR = CreateRectangle_Top_Right();
            _botLeftR = CreateRectangle_Bot_Left();
            _botRightR = CreateRectangle_Bot_Right();
        }

        /// <summary>
        /// RectangleF takes x, y, width and height; every factory below steps by g, so the whole
        /// layout scales with the cell size.
        /// </summary>
        RectangleF CreateRectangle_Left()
        {
            return new RectangleF(0, 0, GRID_SIZE, GRID_SIZE);
        }

        RectangleF CreateRectangle_Right()
        {
            return new RectangleF(GRID_SIZE, 0, GRID_SIZE, GRID_SIZE);
        }

        RectangleF CreateRectangle_Top()
        {
            return new RectangleF(0, 0, GRID_SIZE, GRID_SIZE);
        }

        RectangleF CreateRectangle_Bot()
        {
            return new RectangleF(0, GRID_SIZE, GRID_SIZE, GRID_SIZE);
        }

        RectangleF CreateRectangle_Col_Left()
        {
            return new RectangleF(0, 0, GRID_SIZE, GRID_SIZE * 2);
        }

        RectangleF CreateRectangle_Col_Right()
        {
            return new RectangleF(GRID_SIZE, 0, GRID_SIZE, GRID_SIZE * 2);
        }

        RectangleF CreateRectangle_Row_Top()
        {
            return new RectangleF(0, 0, GRID_SIZE * 2, GRID_SIZE);
        }

        RectangleF CreateRectangle_Row_Bot()
        {
            return new RectangleF(0, GRID_SIZE, GRID_SIZE * 2, GRID_SIZE);
        }

        RectangleF CreateRectangle_Top_Left()
        {
            return new RectangleF(0, 0, GRID_SIZE, GRID_SIZE);
        }

        RectangleF CreateRectangle_Top_Right()
        {
            return new RectangleF(GRID_SIZE, 0, GRID_SIZE, GRID_SIZE);
        }

        RectangleF CreateRectangle_Bot_Left()
        {
            return new RectangleF(0, GRID_SIZE, GRID_SIZE, GRID_SIZE);
        }

        RectangleF CreateRectangle_Bot_Right()
        {
            return new RectangleF(GRID_SIZE, GRID_SIZE, GRID_SIZE, GRID_SIZE);
        }

        /// <summary>
        /// Column of cnt cells at x = 0: cell i starts at y = g·i, so with g = 100 and cnt = 3 the
        /// tops are 0, 100, 200 and the column is 300 tall; cnt of 0 or less gives an empty list.
        /// </summary>
        private List<RectangleF> CreateRectangles_y(int cnt)
        {
            List<RectangleF> verRect = new List<RectangleF>();
            for (int i = 0; i < cnt; i++)
            {
                verRect.Add(new RectangleF(0, GRID_SIZE * i, GRID_SIZE, GRID_SIZE));
            }
            return verRect;
        }

        /// <summary>
        /// Row of cnt cells at y = 0: cell i starts at x = g·i, so with g = 50 and cnt = 4 the left
        /// edges are 0, 50, 100 and 150.
        /// </summary>
        private List<RectangleF> CreateRectangles_x(int cnt)
        {
            List<RectangleF> horRect = new List<RectangleF>();
            for (int i = 0; i < cnt; i++)
            {
                horRect.Add(new RectangleF(GRID_SIZE * i, 0, GRID_SIZE, GRID_SIZE));
            }
            return horRect;
        }
    }
}
