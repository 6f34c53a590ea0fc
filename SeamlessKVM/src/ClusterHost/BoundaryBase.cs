using System.Windows.Forms;
using App.Kvm;
using AuthHandlers;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Mouse;
using ShareMouseUtility.KVM;

namespace ClusterHost
{
    /// <summary>
    /// Local mouse input against the cluster layout. While this client is active, a cursor that
    /// reaches an edge leading to another client makes that client active at the matching point.
    /// While another client is active, moves, buttons and wheel turns are sent to it and kept from
    /// this machine.
    /// </summary>
    internal class BoundaryBase : IMouseHookHandler
    {
        private const int MOUSEEVENTF_LEFTDOWN = 0x0002, MOUSEEVENTF_LEFTUP = 0x0004, MOUSEEVENTF_RIGHTDOWN = 0x0008,
            MOUSEEVENTF_RIGHTUP = 0x0010, MOUSEEVENTF_MIDDLEDOWN = 0x0020, MOUSEEVENTF_MIDDLEUP = 0x0040;

        private readonly IAppController _core;
        private readonly FakeDragIndicator _dragHandler;
        private readonly ISKvmSystemManager _systemManager;
        private BoundaryManager _boundary = new BoundaryManager();
        private int _buttonState;

        public BoundaryBase(IAppController core, FakeDragIndicator dragHandler, ISKvmSystemManager systemManager = null)
        {
            _core = core;
            _dragHandler = dragHandler;
            _systemManager = systemManager;
        }

        /// <summary>Sets up the edges of the cluster's layout for this client.</summary>
        public void Init(Cluster cluster, int pbpLayout)
        {
            var boundary = new BoundaryManager();
            boundary.SetUp(_core, cluster, pbpLayout, _systemManager);
            _boundary = boundary;
        }

        public void UpdateArrangement(Cluster cluster, int pbpLayout) => Init(cluster, pbpLayout);
        public void UpdateSource(Cluster cluster, int pbpLayout) => Init(cluster, pbpLayout);
        public void UpdateLayout(Cluster cluster, int pbpLayout) => Init(cluster, pbpLayout);

        /// <summary>Drops the edges; nothing crosses until the next Init.</summary>
        public void Clear()
        {
            _boundary = new BoundaryManager();
            _buttonState = 0;
        }

        private bool IsRemoteActive => _core.GetCluster()?.IsActive() == false;

        // Low-level hook

        public bool MouseMove(int x, int y)
        {
            if (IsRemoteActive) return true;
            return TryCross(x, y);
        }

        public bool MouseButton(MouseButtons button, bool down)
        {
            var type = button switch
            {
                MouseButtons.Left => down ? CommandMouse.Types.SubType.LeftDown : CommandMouse.Types.SubType.LeftUp,
                MouseButtons.Right => down ? CommandMouse.Types.SubType.RightDown : CommandMouse.Types.SubType.RightUp,
                MouseButtons.Middle => down ? CommandMouse.Types.SubType.MiddleDown : CommandMouse.Types.SubType.MiddleUp,
                _ => CommandMouse.Types.SubType.Invalid,
            };
            return Send(type, 0, 0, 0);
        }

        public bool MouseWheel(int delta, bool horizontal) => !horizontal && Send(CommandMouse.Types.SubType.Wheel, 0, 0, delta);

        // Raw input: relative motion while another client is active

        public void OnRawMouseMove(object sender, LocalRawMouseListenerHandle.RawMouseMoveEventArgs e) => HandleRawMouseMove(sender, e);

        public void HandleRawMouseMove(object sender, LocalRawMouseListenerHandle.RawMouseMoveEventArgs e)
        {
            if (e != null) Send(CommandMouse.Types.SubType.Move, e.DeltaX, e.DeltaY, 0);
        }

        // Input the service's helper reports from the secure desktops

        public bool OnMouseMoveN(int dx, int dy) => Send(CommandMouse.Types.SubType.Move, dx, dy, 0);

        public bool OnMouseMoveAbsolute(int x, int y) => MouseMove(x, y);

        public bool OnMouseLeftButtonDown(bool injected) => !injected && MouseButton(MouseButtons.Left, true);
        public bool OnMouseLeftButtonUp(bool injected) => !injected && MouseButton(MouseButtons.Left, false);
        public bool OnMouseRightButtonDown(bool injected) => !injected && MouseButton(MouseButtons.Right, true);
        public bool OnMouseRightButtonUp(bool injected) => !injected && MouseButton(MouseButtons.Right, false);
        public bool OnMouseMiddleButtonDown(bool injected) => !injected && MouseButton(MouseButtons.Middle, true);
        public bool OnMouseMiddleButtonUp(bool injected) => !injected && MouseButton(MouseButtons.Middle, false);

        /// <summary>
        /// A mask of mouse event flags; each button whose down or up flag is set is sent once.
        /// </summary>
        public bool OnButtonState(int buttonState, bool injected)
        {
            if (injected) return false;
            bool consumed = false;
            if ((buttonState & MOUSEEVENTF_LEFTDOWN) != 0) consumed |= MouseButton(MouseButtons.Left, true);
            if ((buttonState & MOUSEEVENTF_LEFTUP) != 0) consumed |= MouseButton(MouseButtons.Left, false);
            if ((buttonState & MOUSEEVENTF_RIGHTDOWN) != 0) consumed |= MouseButton(MouseButtons.Right, true);
            if ((buttonState & MOUSEEVENTF_RIGHTUP) != 0) consumed |= MouseButton(MouseButtons.Right, false);
            if ((buttonState & MOUSEEVENTF_MIDDLEDOWN) != 0) consumed |= MouseButton(MouseButtons.Middle, true);
            if ((buttonState & MOUSEEVENTF_MIDDLEUP) != 0) consumed |= MouseButton(MouseButtons.Middle, false);
            _buttonState = buttonState;
            return consumed;
        }

        private bool Send(CommandMouse.Types.SubType type, int dx, int dy, int wheel)
        {
            if (type == CommandMouse.Types.SubType.Invalid || !IsRemoteActive) return false;
            _core.SendMouseCommand(type, dx, dy, wheel);
            return true;
        }

        /// <summary>
        /// Makes the client behind the edge active when the cursor reaches it; the cursor stays
        /// where it is, the new active client places its own.
        /// </summary>
        private bool TryCross(int x, int y)
        {
            var boundary = _boundary;
            if (!boundary.IsInBoundary(x, y)) return false;
            var result = boundary.GetCrossing(x, y);
            if (result == null || !result.Crossed) return false;
            SKvmLogger.Debug("Mouse crossing " + result);
            _core.SetPointerPosition(result.NewClientId, result.StartPercentX, result.StartPercentY);
            return true;
        }
    }
}
