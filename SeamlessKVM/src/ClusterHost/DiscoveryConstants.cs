using System;

namespace ClusterHost
{
    /// <summary>
    /// The three magic words fill the first 12 bytes of every discovery frame. Peers must use
    /// identical values to recognize each other.
    /// </summary>
    class DiscoveryConstants
    {
        public const UInt32 MAGIC_PREFIX1 = 0x64670ACB;
        public const UInt32 MAGIC_PREFIX2 = 0xBFBD59C2;
        public const UInt32 MAGIC_PREFIX3 = 0xD362C4A1;

        /// <summary>
        /// limit a subnet client to handle maximum UDP Detection message per UDP_FLOOD_LIMIT_TIME
        /// </summary>
        public const UInt32 UDP_FLOOD_LIMIT = 2500;
        /// <summary>
        /// limit a subnet client to handle maximum UDP Detection message per UDP_FLOOD_LIMIT_TIME, in seconds
        /// </summary>
        public const Int32 UDP_FLOOD_LIMIT_TIME = 60;

        public static readonly TimeSpan REPORT_TIMEOUT = TimeSpan.FromSeconds(10);
    }
}
