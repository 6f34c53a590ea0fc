namespace SeamlessKVM.Utils
{
    public interface IDispatcherWrapper
    {
    }
}
