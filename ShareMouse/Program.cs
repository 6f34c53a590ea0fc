using System.Windows.Forms;
using Ipc;
using ShareMouseUtility;
using ShareMouseUtility.KVM;
using ShareMouseUtility.Pipe;

namespace ShareMouse
{
    /// <summary>
    /// The service's input helper, which the service starts from Ipc's desktop folder on the user's
    /// desktop and which names itself by that folder: it serves the display manager's desktop link,
    /// injects the commands it gets and forwards this desktop's input while redirect is on. It keeps
    /// no keys (the logon helper renews them).
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            LogHelper.SetDdmLogFolder();
            LogHelper.InitLogger(KeySimulatorProcess.DesktopHelper);
            new MouseHandler(null).Start(PipeNames.DESKTOP, SessionHelper.DesktopFolder);
            // The input hooks need this thread's message loop.
            Application.Run();
        }
    }
}
