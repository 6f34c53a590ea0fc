using App.Kvm;
using SeamlessKVM.Net.Connect;

namespace AuthHandlers
{
    /// <summary>
    /// Opens the two streams of a link to a remote client.
    /// </summary>
    internal interface ConnectionBuilder
    {
        (Stream streamClientRead, Stream streamServerRead) CreateStreamPair(RemoteConnectorOptions options, IAppController core);
    }
}
