/*
 * Carries dock call results: a return code, and an exception carrying an error code.
 */
using System;

namespace Torritix.TechHub.Commodity.Peripheral.Model
{
    public class DockResult
    {
        public int ReturnCode { get; set; }
    }

    public class DockException : Exception
    {
        public int ErrorCode { get; set; }
    }
}
