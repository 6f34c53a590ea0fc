/*
 * Describes one monitor by index and identifying strings, with a settable capability and flags,
 * plus the IVCP object used to read and write its control values.
 */
using DdmCommon.VCP;
using SoltarixJsonCommon;
using System;

namespace DdmCommon
{
    public interface IMonitorInfo
    {
        event EventHandler<Exception> ErrorOccurred;

        int Index { get; set; }
        String ModelName { get; }
        String SerialNumber { get; }
        String ServiceTag { get; }
        String DeviceName { get; }
        Capability? Capability { get; set; }
        bool LimitedSW { get; set; }
        bool iMST { get; }
        bool HybridPBP { get; }
        IVCP VCP { get; set; }
    }
}
