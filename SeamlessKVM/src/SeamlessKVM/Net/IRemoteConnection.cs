namespace SeamlessKVM.Net
{
    /// <summary>
    /// A link to one remote client, as the connection manager keeps it.
    /// </summary>
    public interface IRemoteConnection
    {
        string ClientId { get; set; }
        bool IsDisconnect { get; set; }
    }
}
