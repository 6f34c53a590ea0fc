/*
 * Takes a toast title and message; ShowToast has an empty body.
 */
namespace DorreTia.Utility
{
    public class Toasts
    {
        public static void ShowToast(string title, string message)
        {
        }
    }
}
