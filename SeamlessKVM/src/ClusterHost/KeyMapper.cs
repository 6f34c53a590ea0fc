using System.Windows.Forms;
using SeamlessKVM.Common.Proto;

namespace ClusterHost
{
    /// <summary>
    /// Maps Windows keys to the cluster's platform-neutral virtual keys and back. Keys without a
    /// counterpart map to InvalidKey and Keys.None.
    /// </summary>
    internal class KeyMapper
    {
        private static readonly (Keys Win, VirtualKey Kvm)[] Pairs =
        {
            (Keys.A, VirtualKey.AnsiA), (Keys.S, VirtualKey.AnsiS), (Keys.D, VirtualKey.AnsiD), (Keys.F, VirtualKey.AnsiF),
            (Keys.H, VirtualKey.AnsiH), (Keys.G, VirtualKey.AnsiG), (Keys.Z, VirtualKey.AnsiZ), (Keys.X, VirtualKey.AnsiX),
            (Keys.C, VirtualKey.AnsiC), (Keys.V, VirtualKey.AnsiV), (Keys.B, VirtualKey.AnsiB), (Keys.Q, VirtualKey.AnsiQ),
            (Keys.W, VirtualKey.AnsiW), (Keys.E, VirtualKey.AnsiE), (Keys.R, VirtualKey.AnsiR), (Keys.Y, VirtualKey.AnsiY),
            (Keys.T, VirtualKey.AnsiT), (Keys.O, VirtualKey.AnsiO), (Keys.U, VirtualKey.AnsiU), (Keys.I, VirtualKey.AnsiI),
            (Keys.P, VirtualKey.AnsiP), (Keys.L, VirtualKey.AnsiL), (Keys.J, VirtualKey.AnsiJ), (Keys.K, VirtualKey.AnsiK),
            (Keys.N, VirtualKey.AnsiN), (Keys.M, VirtualKey.AnsiM),
            (Keys.D0, VirtualKey.Ansi0), (Keys.D1, VirtualKey.Ansi1), (Keys.D2, VirtualKey.Ansi2), (Keys.D3, VirtualKey.Ansi3),
            (Keys.D4, VirtualKey.Ansi4), (Keys.D5, VirtualKey.Ansi5), (Keys.D6, VirtualKey.Ansi6), (Keys.D7, VirtualKey.Ansi7),
            (Keys.D8, VirtualKey.Ansi8), (Keys.D9, VirtualKey.Ansi9),
            (Keys.Oemplus, VirtualKey.AnsiEqual), (Keys.OemMinus, VirtualKey.AnsiMinus), (Keys.Oem6, VirtualKey.AnsiRightBracket),
            (Keys.Oem4, VirtualKey.AnsiLeftBracket), (Keys.Oem7, VirtualKey.AnsiQuote), (Keys.Oem1, VirtualKey.AnsiSemicolon),
            (Keys.Oem5, VirtualKey.AnsiBackslash), (Keys.Oemcomma, VirtualKey.AnsiComma), (Keys.Oem2, VirtualKey.AnsiSlash),
            (Keys.OemPeriod, VirtualKey.AnsiPeriod), (Keys.Oem3, VirtualKey.AnsiGrave),
            (Keys.Decimal, VirtualKey.AnsiKeypadDecimal), (Keys.Multiply, VirtualKey.AnsiKeypadMultiply), (Keys.Add, VirtualKey.AnsiKeypadPlus),
            (Keys.Clear, VirtualKey.AnsiKeypadClear), (Keys.Divide, VirtualKey.AnsiKeypadDivide), (Keys.Subtract, VirtualKey.AnsiKeypadMinus),
            (Keys.NumPad0, VirtualKey.AnsiKeypad0), (Keys.NumPad1, VirtualKey.AnsiKeypad1), (Keys.NumPad2, VirtualKey.AnsiKeypad2),
            (Keys.NumPad3, VirtualKey.AnsiKeypad3), (Keys.NumPad4, VirtualKey.AnsiKeypad4), (Keys.NumPad5, VirtualKey.AnsiKeypad5),
            (Keys.NumPad6, VirtualKey.AnsiKeypad6), (Keys.NumPad7, VirtualKey.AnsiKeypad7), (Keys.NumPad8, VirtualKey.AnsiKeypad8),
            (Keys.NumPad9, VirtualKey.AnsiKeypad9),
            (Keys.Return, VirtualKey.Return), (Keys.Tab, VirtualKey.Tab), (Keys.Space, VirtualKey.Space), (Keys.Escape, VirtualKey.Escape),
            (Keys.CapsLock, VirtualKey.CapsLock), (Keys.Back, VirtualKey.Backspace), (Keys.Delete, VirtualKey.ForwardDelete),
            (Keys.LShiftKey, VirtualKey.LeftShift), (Keys.ShiftKey, VirtualKey.LeftShift), (Keys.RShiftKey, VirtualKey.RightShift),
            (Keys.LControlKey, VirtualKey.LeftControl), (Keys.ControlKey, VirtualKey.LeftControl), (Keys.RControlKey, VirtualKey.RightControl),
            (Keys.LMenu, VirtualKey.LeftOption), (Keys.Menu, VirtualKey.LeftOption), (Keys.RMenu, VirtualKey.RightOption),
            (Keys.LWin, VirtualKey.LeftWin), (Keys.RWin, VirtualKey.RightWin), (Keys.Apps, VirtualKey.Apps),
            (Keys.Home, VirtualKey.Home), (Keys.PageUp, VirtualKey.PageUp), (Keys.End, VirtualKey.End), (Keys.PageDown, VirtualKey.PageDown),
            (Keys.Left, VirtualKey.LeftArrow), (Keys.Right, VirtualKey.RightArrow), (Keys.Down, VirtualKey.DownArrow), (Keys.Up, VirtualKey.UpArrow),
            (Keys.NumLock, VirtualKey.NumLock), (Keys.Insert, VirtualKey.Insert), (Keys.PrintScreen, VirtualKey.PrintScreen),
            (Keys.F1, VirtualKey.F1), (Keys.F2, VirtualKey.F2), (Keys.F3, VirtualKey.F3), (Keys.F4, VirtualKey.F4), (Keys.F5, VirtualKey.F5),
            (Keys.F6, VirtualKey.F6), (Keys.F7, VirtualKey.F7), (Keys.F8, VirtualKey.F8), (Keys.F9, VirtualKey.F9), (Keys.F10, VirtualKey.F10),
            (Keys.F11, VirtualKey.F11), (Keys.F12, VirtualKey.F12), (Keys.F13, VirtualKey.F13), (Keys.F14, VirtualKey.F14), (Keys.F15, VirtualKey.F15),
            (Keys.F16, VirtualKey.F16), (Keys.F17, VirtualKey.F17), (Keys.F18, VirtualKey.F18), (Keys.F19, VirtualKey.F19), (Keys.F20, VirtualKey.F20),
            (Keys.F21, VirtualKey.F21), (Keys.F22, VirtualKey.F22), (Keys.F23, VirtualKey.F23), (Keys.F24, VirtualKey.F24),
            (Keys.KanaMode, VirtualKey.KanaMode), (Keys.HanjaMode, VirtualKey.HanjaMode), (Keys.Sleep, VirtualKey.Sleep),
            (Keys.BrowserBack, VirtualKey.BrowserBack), (Keys.BrowserForward, VirtualKey.BrowserForward), (Keys.BrowserRefresh, VirtualKey.BrowserRefresh),
            (Keys.BrowserStop, VirtualKey.BrowserStop), (Keys.BrowserSearch, VirtualKey.BrowserSearch), (Keys.BrowserFavorites, VirtualKey.BrowserFavorites),
            (Keys.BrowserHome, VirtualKey.BrowserHome), (Keys.VolumeMute, VirtualKey.VolumeMute), (Keys.VolumeDown, VirtualKey.VolumeDown),
            (Keys.VolumeUp, VirtualKey.VolumeUp), (Keys.MediaNextTrack, VirtualKey.MediaNextTrack), (Keys.MediaPreviousTrack, VirtualKey.MediaPreviousTrack),
            (Keys.MediaStop, VirtualKey.MediaStop), (Keys.MediaPlayPause, VirtualKey.MediaPlayPause), (Keys.LaunchMail, VirtualKey.LaunchMail),
            (Keys.SelectMedia, VirtualKey.SelectMedia), (Keys.LaunchApplication1, VirtualKey.LaunchApplication1),
            (Keys.LaunchApplication2, VirtualKey.LaunchApplication2), (Keys.IMEConvert, VirtualKey.Imeconvert),
            (Keys.IMENonconvert, VirtualKey.Imenonconvert), (Keys.IMEModeChange, VirtualKey.Imemodechange),
        };

        private static readonly Dictionary<Keys, VirtualKey> ToKvm = Pairs.GroupBy(p => p.Win).ToDictionary(g => g.Key, g => g.First().Kvm);
        private static readonly Dictionary<VirtualKey, Keys> ToWin = Pairs.GroupBy(p => p.Kvm).ToDictionary(g => g.Key, g => g.First().Win);

        /// <summary>The virtual key of a Windows key; modifier bits are ignored.</summary>
        public VirtualKey GetVirtualKey(Keys key) =>
            ToKvm.TryGetValue(key & Keys.KeyCode, out var kvm) ? kvm : VirtualKey.InvalidKey;

        /// <summary>The Windows key of a virtual key; Keys.None when it has none.</summary>
        public Keys ToWinKey(VirtualKey key) =>
            ToWin.TryGetValue(key, out var win) ? win : Keys.None;

        public Keys GetKeys(VirtualKey key) => ToWinKey(key);
    }
}
