using System.Runtime.InteropServices;

namespace ClusterHost
{
    /// <summary>
    /// A screen point as user32 returns it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativePoint
    {
        public int x;
        public int y;
    }
}
