using System.Windows.Media;

namespace DorreTia.Utility
{
    /// <summary>
    /// A window that positioning code can read and move without knowing its UI framework.
    /// </summary>
    public interface IWindowWrapper
    {
        double Left { get; set; }
        double Top { get; set; }
        double Width { get; set; }
        double Height { get; set; }

        void SetWindowPosition(int x, int y);

        (int x, int y) GetWindowPosition();

        Visual GetVisual();
    }
}
