namespace BRANOVIO._0_UX
{
    /// <summary>A handler that drives one feature's windows and notifications (the network KVM's: SKvmUIControlHandler).</summary>
    interface IUIControlHandler
    {
    }
}
