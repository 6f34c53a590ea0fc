namespace DDMExtension.Utility
{
    /// <summary>Which page opened the network KVM settings page: none, or the USB KVM wizard.</summary>
    public enum PageCallByOther
    {
        IDLE,
        USB_KVM_WIZARD,
    }
}
