using System.Drawing;
using System.Windows.Forms;

namespace ShareMouseUtility.KVM
{
    /// <summary>
    /// Last cursor position this program set or read, and the window and thread that own the input
    /// hooks, so other code can marshal back to that thread.
    /// </summary>
    public static class CursorTracker
    {
        public static Form InputCallbackForm { get; set; }
        public static int InputCallbackThreadID { get; set; } = -1;
        public static Point Position { get; private set; }

        public static void Update(int x, int y) => Position = new Point(x, y);

        /// <summary>Reads the position from the system.</summary>
        public static void Update()
        {
            if (NativeInput.GetCursorPos(out var point))
                Position = point;
        }
    }
}
