/*
 * Supplies the current time as whole Unix seconds through a lazily created single instance; Set
 * accepts a value but ignores it.
 */
using System;

namespace SeamlessKVM.Timestamp
{
    public class WindowsTimestamp : ITimestamp
    {
        private static object _lock = new object();
        private static WindowsTimestamp _instance = null;

        public static ITimestamp GetInstance()
        {
            // The lock makes threads racing to the first call share one instance.
            lock (_lock)
            {
                if (_instance == null)
                    _instance = new WindowsTimestamp();

                return _instance;
            }
        }

        private WindowsTimestamp() { }

        public int Get()
        {
            // The 64-bit seconds count from the UTC clock is cast to int.
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public void Set( int value) { }
    }
}
