/*
 * Implements the base VCP reads and writes for one monitor index by sending GET_VCP or SET_VCP
 * through IDdmAccess and waiting for the typed response. Every failure path, whether a null
 * response, a checksum mismatch while validation is on, an unsuccessful response or any exception,
 * is logged and turned into a false result rather than thrown.
 */
using DdmCommon.Utilities;
using SoltarixJsonCommon;
using System;
using System.Linq;

namespace DdmCommon.JsonCommunicationStream
{
    public class VCP : DdmCommon.VCP.VCP
    {
        // injection from constructor
        IDdmAccess _ddmAccess;
        /// <summary>
        /// Only the response-wait values are read from here, not the combined send-plus-response
        /// sums.
        /// </summary>
        Timeouts _timeouts;
        // normal
        int _monitorIndex = -1;
        SyncOverAsync _syncOverAsync = new SyncOverAsync();
        // debug use
        bool _validateChecksum = false;

        /// <summary>
        /// The monitor index is copied into every command this instance sends, so it must match the
        /// index the other end uses for the same monitor.
        /// </summary>
        public VCP(IDdmAccess ddmAccess, int monitorIndex, DdmCommon.VCP.Capability capability, Timeouts timeouts) : base(capability)
        {
            _ddmAccess = ddmAccess;
            _monitorIndex = monitorIndex;
            _timeouts = timeouts;
        }

        override protected (bool, int) GetValueImpl(byte code)
        {
            DorreTia.Logger.LogLine(DorreTia.LogLevel.L_WARNING, $"[SKVM][JCS][GetValueImpl][{_monitorIndex}] 0x{code:X}");

            try
            {
                // Waits GET_VCP_RESPONSE, 1000 ms by default, rather than GET_VCP, which with
                // SEND_COMMAND would be 2000 ms.
                var response = _ddmAccess.SendCommandAndWaitForResponse<GET_VCP, GET_VCP_RESPONSE>(new GET_VCP { MonitorIndex = _monitorIndex, VcpCode = code }, _timeouts.GET_VCP_RESPONSE);
                // A null response means no valid answer arrived in time, so the read fails with a
                // value of 0.
                if (response == null || response is not GET_VCP_RESPONSE)
                {
                    DorreTia.Logger.LogLine(DorreTia.LogLevel.L_WARNING, $"[SKVM][JCS][GetValueImpl][{_monitorIndex}] null response or not GET_VCP_RESPONSE ");
                    return (false, 0);
                }
                // Validation is off by default; when it is on, a bad checksum fails the read
                // before Success is looked at.
                if (_validateChecksum)
                {
                    var isCheckSumValid = response.IsChecksumValid();
                    if (!isCheckSumValid)
                    {
                        DorreTia.Logger.LogLine(DorreTia.LogLevel.L_WARNING, $"[SKVM][JCS][GetValueImpl][{_monitorIndex}] GET_VCP_RESPONSE IsChecksumValid={isCheckSumValid} Success={response.Success}");
                        return (false, 0);
                    }
                }
                if (!response.Success)
                {
                    DorreTia.Logger.LogLine(DorreTia.LogLevel.L_WARNING, $"[SKVM][JCS][GetValueImpl][{_monitorIndex}] GET_VCP_RESPONSE Success={response.Success}");
                    return (false, 0);
                }
                // Success is known to be true here, so this yields (true, value).
                return (response.Success, response.Value);
            }
            catch (Exception ex)
            {
                DorreTia.Logger.LogLine(DorreTia.LogLevel.L_WARNING, $"[SKVM][JCS][GetValueImpl] error " + ex.Message);
            }
            // Reached only after an exception, which is logged rather than rethrown.
            return (false, 0);
        }

        override protected bool SetValueImpl(byte code, int value)
        {
            DorreTia.Logger.LogLine(DorreTia.LogLevel.L_WARNING, $"[SKVM][JCS][SetValueImpl][{_monitorIndex}] 0x{code:X} 0x{value:X}");

            try
            {
                // Waits SET_VCP_RESPONSE, 3000 ms by default, instead of the 4000 ms SET_VCP sum.
                var response = _ddmAccess.SendCommandAndWaitForResponse<SET_VCP, SET_VCP_RESPONSE>(new SET_VCP { MonitorIndex = _monitorIndex, VcpCode = code, Value = value }, _timeouts.SET_VCP_RESPONSE);
                if (response == null || response is not SET_VCP_RESPONSE)
                {
                    DorreTia.Logger.LogLine(DorreTia.LogLevel.L_WARNING, $"[SKVM][JCS][SetValueImpl][{_monitorIndex}] null response or not SET_VCP_RESPONSE ");
                    return false;
                }
                if (_validateChecksum)
                {
                    var isCheckSumValid = response.IsChecksumValid();
                    if (!isCheckSumValid)
                    {
                        DorreTia.Logger.LogLine(DorreTia.LogLevel.L_WARNING, $"[SKVM][JCS][SetValueImpl][{_monitorIndex}] SET_VCP_RESPONSE IsChecksumValid={isCheckSumValid} Success={response.Success}");
                        return false;
                    }
                }
                // An unsuccessful response is logged at info level only and returned as false.
                DorreTia.Logger.LogLine(DorreTia.LogLevel.L_INFO, $"[SKVM][JCS][SetValueImpl][{_monitorIndex}] SET_VCP_RESPONSE Success={response.Success}");
                return response.Success;
            }
            catch (Exception ex)
            {
                DorreTia.Logger.LogLine(DorreTia.LogLevel.L_WARNING, $"[SKVM][JCS][SetValueImpl] error " + ex.Message);
            }
            // Reached only after an exception, which is logged rather than rethrown.
            return false;
        }

    }
}
