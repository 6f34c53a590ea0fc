using System.Windows.Forms;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;

namespace SeamlessKVM.Service
{
    /// <summary>
    /// The link to the network KVM service's helper, which injects input on the secure desktops and
    /// captures local input while another client is active.
    /// </summary>
    public interface IShareMouseServiceConnection
    {
        void Start();
        void Stop();
        SKvmServiceStatusForUi GetStatus();
        void RenewKeys(DateTime expiry);
        void Send(CommandKeyboard cmd, Keys key);
        void Send(CommandMouse cmd);
        void SetCursor(int x, int y);
        void EnableRedirect();
        void DisableRedirect();
    }
}
