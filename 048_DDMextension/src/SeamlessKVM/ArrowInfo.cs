namespace DDMextension.SeamlessKVM
{
    /// <summary>
    /// One arrow on a window: which direction it points and the position it swaps with.
    /// </summary>
    public class ArrowInfo
    {
        /// <summary>
        /// None is the default value (0), so a new ArrowInfo points nowhere until Direct is set.
        /// </summary>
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
        }
        public Direction Direct;
        public int SwappedPosition;
    }
}
