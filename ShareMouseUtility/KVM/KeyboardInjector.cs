using static ShareMouseUtility.KVM.NativeInput;

namespace ShareMouseUtility.KVM
{
    /// <summary>
    /// Presses and releases virtual keys on this machine. The injected input carries a marker so the
    /// local hooks let it through.
    /// </summary>
    public static class KeyboardInjector
    {
        private const uint KEYEVENTF_KEYUP = 0x0002;

        public static void KeyDown(byte virtualKey) => keybd_event(virtualKey, 0, 0, InjectedMarker);

        public static void KeyUp(byte virtualKey) => keybd_event(virtualKey, 0, KEYEVENTF_KEYUP, InjectedMarker);

        /// <summary>Sends a key-up only for a key that is held down, so no stray key-up reaches the system.</summary>
        public static void ReleaseKey(int virtualKey)
        {
            if ((GetAsyncKeyState(virtualKey) & 0x8000) != 0)
                KeyUp((byte)virtualKey);
        }
    }
}
