using SeamlessKVM.Common.Proto;
using SeamlessKVM.Net.Connect;

namespace SeamlessKVM.Net {
    public partial class RemovingConnection : IRemoteConnection {
    }
}
