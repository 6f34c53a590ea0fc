namespace SeamlessKVM.Utils
{
    public interface INetworkUtils
    {
    }
}
