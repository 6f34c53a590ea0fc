using System.Windows.Forms;

namespace ShareMouseUtility.KVM
{
    /// <summary>
    /// Receives the keys the low-level keyboard hook sees. Returning true swallows the key.
    /// </summary>
    public interface IKeyboardHookHandler
    {
        bool KeyDown(Keys key);
        bool KeyUp(Keys key);
        bool SysKeyDown(Keys key);
        bool SysKeyUp(Keys key);
    }

    /// <summary>
    /// Receives what the low-level mouse hook sees, in screen pixels. Returning true swallows the event.
    /// </summary>
    public interface IMouseHookHandler
    {
        bool MouseMove(int x, int y);
        bool MouseButton(MouseButtons button, bool down);
        bool MouseWheel(int delta, bool horizontal);
    }
}
