/*
 * Hidden, zero-opacity form whose handle is registered as a clipboard format listener when it
 * first loads on Show, and unregistered when it closes. Each WM_CLIPBOARDUPDATE it receives is
 * raised through ClipboardChanged.
 */
using ShareMouseUtility.KVM;
using System;
using System.Windows.Forms;
using App.Kvm;

namespace SeamlessKVM.Clipboard
{
    public partial class WindowsClipboardListenerHandle : Form
    {
        /// <summary>
        /// A public delegate field rather than an event, so outside code can also overwrite it. It
        /// is always raised with true.
        /// </summary>
        public EventHandler<bool> ClipboardChanged;

        public WindowsClipboardListenerHandle()
        {
            InitializeComponent();
        }

        private void ClipboardHandle_Load(object sender, EventArgs e)
        {
            SKvmLogger.Debug("ClipboardHandle start");
            bool success = ClipboardUser32.AddClipboardFormatListener(this.Handle);
            if (!success)
            {
                var errno = ClipboardUser32.GetLastError();
                SKvmLogger.Debug($"AddClipboardFormatListener failed. errno={errno}.");
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Base processing runs first, and then the notification is raised on the form's UI
            // thread.
            base.WndProc(ref m);
            if (m.Msg == ClipboardUser32.WM_CLIPBOARDUPDATE)
            {
                SKvmLogger.Debug("Clipboard Updated: WM_CLIPBOARDUPDATE");
                ClipboardChanged?.Invoke(this, true);
            }
        }

        /// <summary>
        /// A failure to unregister is logged with the last error code and otherwise ignored.
        /// </summary>
        private void WindowsClipboardListenerHandle_FormClosed(object sender, FormClosedEventArgs e)
        {
            SKvmLogger.Debug("ClipboardHandle stop");
            bool success = ClipboardUser32.RemoveClipboardFormatListener(this.Handle);
            if (!success)
            {
                var errno = ClipboardUser32.GetLastError();
                SKvmLogger.Debug($"RemoveClipboardFormatListener failed. errno={errno}.");
            }
        }
    }
}
