using System.Windows.Forms;
using ShareMouseUtility;
using ShareMouseUtility.KVM;
using ShareMouseUtility.Pipe;

namespace ShareMouse
{
    /// <summary>
    /// The service's input helper, which the service starts beside itself on the user's desktop: it
    /// serves the display manager's desktop link, injects the commands it gets and forwards this
    /// desktop's input while redirect is on. It keeps no keys (the logon helper renews them).
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            LogHelper.SetDdmLogFolder();
            LogHelper.InitLogger(KeySimulatorProcess.DesktopHelper);
            new MouseHandler(null).Start(PipeNames.DESKTOP);
            // The input hooks need this thread's message loop.
            Application.Run();
        }
    }
}
