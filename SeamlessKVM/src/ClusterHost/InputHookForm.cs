/*
 * Runs the local keyboard hook, the local mouse hook and raw mouse input on a form that its
 * designer settings make fully transparent, minimized and absent from the taskbar. Load installs
 * the hooks and records the form and its thread in CursorTracker as the input callback target.
 * FormClosed removes the hooks in reverse order and resets those two values to null and -1.
 */
using ShareMouseUtility.KVM;

namespace ClusterHost {
    partial class InputHookForm : Form {
        private readonly LocalKeyboardHooker _keyboardHooker;
        private readonly LocalMouseHooker _mouseHooker;
        private readonly RawMouseHooker _rawMouseHooker;

        public InputHookForm(LocalKeyboardHooker keyboardHooker, LocalMouseHooker mouseHooker, RawMouseHooker rawMouseHooker) {
            InitializeComponent();
            _keyboardHooker = keyboardHooker;
            _mouseHooker = mouseHooker;
            _rawMouseHooker = rawMouseHooker;
        }

        private void SystemMouseKeyboardHooker_Load(object sender, EventArgs e) {
            _keyboardHooker.Hook();
            _mouseHooker.Hook();
            // The window handle exists by Load. SetHook receives it, and the messages this form
            // then gets are handed to the raw hooker in WndProc.
            _rawMouseHooker.SetHook(this.Handle);

            CursorTracker.InputCallbackForm = this;
            CursorTracker.InputCallbackThreadID = Thread.CurrentThread.ManagedThreadId;
        }

        protected override void WndProc(ref Message m) {
            base.WndProc(ref m);

            // Each message is first processed by the base form, then passed to the raw hooker.
            _rawMouseHooker.HandleHook(ref m);
        }

        private void SystemMouseKeyboardHooker_FormClosed(object sender, FormClosedEventArgs e) {
            _rawMouseHooker.UnHook();
            _mouseHooker.Unhook();
            _keyboardHooker.Unhook();

            CursorTracker.InputCallbackForm = null;
            CursorTracker.InputCallbackThreadID = -1;
        }
    }
}
