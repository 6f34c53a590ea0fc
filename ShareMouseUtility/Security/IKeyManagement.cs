namespace ShareMouseUtility.Security
{
    /// <summary>
    /// Keeps a helper's authentication keys current and tells when they were renewed, with their
    /// new expiry.
    /// </summary>
    public interface IKeyManagement
    {
        event EventHandler<DateTime> Renewed;
        void Start();
    }
}
