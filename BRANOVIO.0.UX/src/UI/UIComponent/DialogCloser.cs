using System.Windows;
using ModernWpf.Controls;

namespace BRANOVIO._0_UX.UI.UIComponent
{
    /// <summary>Closes every content dialog that is still open in one of the application's windows.</summary>
    public static class DialogCloser
    {
        public static void Execute()
        {
            foreach (Window w in Application.Current.Windows.Cast<Window>().ToList())
            {
                if (w.Content is ContentDialog dialog)
                    dialog.Hide();
            }
        }
    }
}
