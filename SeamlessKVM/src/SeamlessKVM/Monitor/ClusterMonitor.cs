namespace SeamlessKVM.Monitor
{
    /// <summary>
    /// Values of a client's monitor window: -1 when it is not set, 0 when the client is on the
    /// display itself.
    /// </summary>
    public static class ClusterMonitor
    {
        public static class MonitorWindowType
        {
            public const int None = -1;
            public const int Display = 0;
        }
    }
}
