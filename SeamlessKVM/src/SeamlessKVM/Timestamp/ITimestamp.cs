namespace SeamlessKVM.Timestamp
{
    /// <summary>
    /// A millisecond tick source.
    /// </summary>
    public interface ITimestamp
    {
        int Get();
    }
}
