using App.Kvm;
using ClusterHost;
using SeamlessKVM.Mouse;

namespace AuthHandlers
{
    /// <summary>
    /// Adapts hook events to the listener's event args, so both raw input sources feed the same
    /// base handling.
    /// </summary>
    internal class RawMouseBoundary : BoundaryBase
    {

        public RawMouseBoundary(IAppController uiManager, FakeDragIndicator socketManager, SeamlessKVM.ISKvmSystemManager systemManager = null) : base(uiManager, socketManager, systemManager)
        {
        }

        public void HandleRawMouseMove(object? sender, ShareMouseUtility.KVM.RawMouseHooker.RawMouseMoveEventArgs e)
        {
            var args = new LocalRawMouseListenerHandle.RawMouseMoveEventArgs(e.DeltaX, e.DeltaY);
            // Sender is passed on without a null check.
            HandleRawMouseMove(sender!, args);
        }
    }
}
