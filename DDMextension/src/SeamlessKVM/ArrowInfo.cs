/*
 * Describes one navigation arrow: the direction it points, from None, four straight directions in
 * three numbered variants each, and four diagonals, plus an integer position in SwappedPosition.
 */
namespace DDMextension.SeamlessKVM
{
    public class ArrowInfo
    {
        public enum Direction
        {
            None,
            Up1,
            Up2,
            Up3,
            Down1,
            Down2,
            Down3,
            Left1,
            Left2,
            Left3,
            Right1,
            Right2,
            Right3,
            LeftUp,
            LeftDown,
            RightUp,
            RightDown,
            // The UI's (071) names.
            Up_1 = Up1, Up_2 = Up2, Up_3 = Up3, Down_1 = Down1, Down_2 = Down2, Down_3 = Down3,
            /// <summary>
            /// Each alias has its counterpart's value, so either name compares equal.
            /// </summary>
            Left_1 = Left1, Left_2 = Left2, Left_3 = Left3, Right_1 = Right1, Right_2 = Right2, Right_3 = Right3,
            UL = LeftUp, DL = LeftDown, UR = RightUp, DR = RightDown,
        }
        public Direction Direct;
        public int SwappedPosition;
    }
}
