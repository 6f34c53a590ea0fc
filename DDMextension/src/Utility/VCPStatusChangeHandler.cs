/*
 * Reacts to a VCP value change reported for one monitor. After the index is checked against the
 * current monitor list, on-screen-display changes to brightness, contrast, color preset, ambient
 * light sensor settings and color temperature are copied to the other sensor-capable monitors when
 * the changed monitor is the primary one for sync, and picture-by-picture changes are sent to
 * telemetry. Each on-screen-display change and each get-all or get-VCP result is forwarded as an
 * event only when it concerns the monitor currently selected in the controller. Exceptions are
 * logged rather than passed to the caller.
 */
using DorreTia;
using DorreTia.Communication;
using DorreTia.Monitor;
using DorreTia.Utility;
using DDMExtension.Utility;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DDMextension.Utility
{
    internal class VCPStatusChangeHandler
    {
        internal void OnVcpStatusChange(int monitorIndex, TargetJob job, VcpTypes vcptype, int data, int  max)
        {
            try
            {
                var isReject = false;
                MonitorInfo[] monitorInfos = MISCEX.GetMonitorInfos();
                if (monitorInfos == null)
                    return;
                // A null list or an out-of-range index makes the call return without doing
                // anything.
                if (monitorIndex < 0 || monitorIndex >= monitorInfos.Length)
                    return;

                MonitorInfo monitorInfo = monitorInfos[monitorIndex];
                // Any job value other than the three handled below is ignored.
                switch (job)
                {
                    case TargetJob.OSDCONTROL:
                        switch (vcptype)
                        {
                            // Brightness sync needs sensor support, the primary-for-sync role and
                            // auto brightness off; unlike the cases below, it does not test
                            // IsALSOn.
                            case VcpTypes.BRIGHTNESS:
                                if (MISCLibrary.IsALSSupport(monitorInfo))
                                {
                                    if (((!MISCLibrary.IsPrimaryMonitorForSync(monitorInfo))))
                                    {
                                    }
                                    else
                                    {
                                        if (!MISCLibrary.GetAutoBrightness(monitorInfo))
                                        {
                                            MISCLibrary.SyncBrightness2AllALSMonitors(monitorInfo, data);
                                        }
                                    }
                                }
                                break;
                            case VcpTypes.CONTRAST:
                                if (MISCLibrary.IsALSSupport(monitorInfo))
                                {
                                    // Contrast, and color preset below, are synced only from the
                                    // primary monitor and only while its sensor is on.
                                    if (((!MISCLibrary.IsPrimaryMonitorForSync(monitorInfo)) || (!MISCLibrary.IsALSOn(monitorInfo))))
                                    {
                                    }
                                    else
                                    {
                                        MISCLibrary.SyncContrast2AllALSMonitors(monitorInfo, data);
                                    }
                                }
                                break;
                            case VcpTypes.COLORPRESET:
                                if (MISCLibrary.IsALSSupport(monitorInfo))
                                {
                                    if (((!MISCLibrary.IsPrimaryMonitorForSync(monitorInfo)) || (!MISCLibrary.IsALSOn(monitorInfo))))
                                    {
                                    }
                                    else
                                    {
                                        List<int> ColorPresetLostMonitors = null;
                                        MISCLibrary.SyncColorPreset2AllALSMonitors(monitorInfo, data, ref ColorPresetLostMonitors);
                                    }
                                }
                                break;
                            case VcpTypes.PIP_PBP:
                                // data is formatted as at least two uppercase hex digits, e.g. 10
                                // becomes "0A".
                                MISCEX.TelemetrySend(DorreTia.Data.EventTag.PBP, new DorreTia.Data.TelemEventData.DisplayFeatures(monitorInfo) { PBPorPIP = data.ToString("X2") });
                                break;
                            case VcpTypes.ALS_CONTROL:
                                if (MISCLibrary.IsALSSupport(monitorInfo))
                                {
                                    // A change on a non-primary monitor calls
                                    // SetAllPrimaryMonitorForSyncOffIfNeeded, while a primary one
                                    // syncs the sensor value; in both cases CalIsBriConSyncEnabled
                                    // runs afterwards.
                                    if (!MISCLibrary.IsPrimaryMonitorForSync(monitorInfo))
                                    {
                                        MISCLibrary.SetAllPrimaryMonitorForSyncOffIfNeeded();
                                    }
                                    else{
                                        MISCLibrary.SyncALS2AllALSMonitors(monitorInfo, data);
                                    }
                                    MISCLibrary.CalIsBriConSyncEnabled();
                                }
                                break;
                            case VcpTypes.ALS_NITS:
                                // Nits sync, like color temperature below, needs all three
                                // conditions: sensor support, the primary role and the sensor on.
                                if (MISCLibrary.IsALSSupport(monitorInfo))
                                {
                                    if (MISCLibrary.IsPrimaryMonitorForSync(monitorInfo))
                                    {
                                        if (MISCLibrary.IsALSOn(monitorInfo))
                                        {
                                            MISCLibrary.SyncALSNITS2AllALSMonitors(monitorInfo, data);
                                        }
                                    }
                                }
                                break;
                            case VcpTypes.COLOR_TEMP:
                                if (MISCLibrary.IsALSSupport(monitorInfo))
                                {
                                    if (MISCLibrary.IsPrimaryMonitorForSync(monitorInfo))
                                    {
                                        if (MISCLibrary.IsALSOn(monitorInfo))
                                        {
                                            MISCLibrary.SyncALSColorTemperature2AllALSMonitors(monitorInfo, data);
                                        }
                                    }
                                }
                                break;
                            case VcpTypes.OSD_ROTATED:
                                // The index passed to onOSDRotated is looked up again from the
                                // MonitorInfo, and then the MonitorInfo overload of
                                // SetAllPrimaryMonitorForSyncOffIfNeeded is called.
                                var monitorIdx = MISCEX.GetMonitorIndex(monitorInfo);
                                new MISCEX().onOSDRotated(monitorIdx);
                                MISCLibrary.SetAllPrimaryMonitorForSyncOffIfNeeded(monitorInfo);
                                break;
                        }

                        // Runs after the inner switch for every vcptype, including ones with no
                        // case there, so the event is sent for the current monitor even when no
                        // sync step ran.
                        if (monitorIndex == ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx)
                        {
                            MISCLibrary.SendTargetJobEvent(job, vcptype, data, max);
                        }

                        break;
               // GETALL falls through to GETVCP; both only forward the value, with no sync step.
               case TargetJob.GETALL:
                    case TargetJob.GETVCP:

                        if (!isReject && (monitorIndex == ClassMonitorControllerBase.GetInstance().CurrentMonitorIdx))
                        {
                            MISCLibrary.SendTargetJobEvent(job, vcptype, data, max);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.INFO, "[OnVcpStatusChange]" + ex.ToString());
            }
        }
    }
}
