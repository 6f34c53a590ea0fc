namespace SeamlessKVM.Net {
    /// <summary>
    /// The link members of a connection that is being removed.
    /// </summary>
    public partial class RemovingConnection {
        public string ClientId { get; set; } = string.Empty;

        public bool IsDisconnect { get; set; } = true;
    }
}
