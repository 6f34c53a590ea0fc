namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM
{
    /// <summary>The names of the network KVM's windows that its views open by name.</summary>
    public enum DataId
    {
        NetworkKvmEnterPinPage1,
    }
}
