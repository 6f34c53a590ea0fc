/*
 * Declares the powrprof.dll interop for suspend and resume notifications. A caller fills
 * DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS with a callback and registers it through
 * PowerRegisterSuspendResumeNotification with DEVICE_NOTIFY_CALLBACK. It keeps the returned handle
 * and later passes it to PowerUnregisterSuspendResumeNotification.
 */
using System;
using System.Runtime.InteropServices;

namespace DDMextension.SeamlessKVM
{
    public class PowrProf
    {
        #region System32
        public const uint DEVICE_NOTIFY_CALLBACK = 0x00000002;
        /// <summary>
        /// The callback's Type argument carries a power broadcast code that can be cast to
        /// PowerBroadcastType.
        /// </summary>
        public delegate uint DeviceNotifyCallbackRoutine(IntPtr Context, uint Type, IntPtr Setting);
        public enum PowerBroadcastType
        {
            PBT_APMQUERYSUSPEND = 0,
            PBT_APMQUERYSTANDBY = 1,
            PBT_APMQUERYSUSPENDFAILED = 2,
            PBT_APMQUERYSTANDBYFAILED = 3,
            PBT_APMSUSPEND = 4,
            PBT_APMSTANDBY = 5,
            PBT_APMRESUMECRITICAL = 6,
            PBT_APMRESUMESUSPEND = 7,
            PBT_APMRESUMESTANDBY = 8,
            PBT_APMBATTERYLOW = 9,
            PBT_APMPOWERSTATUSCHANGE = 10,
            PBT_APMOEMEVENT = 11,
            PBT_APMRESUMEAUTOMATIC = 18,
            PBT_POWERSETTINGCHANGE = 32787,
            ERROR_ERROR = 10101
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
        {
            /// <summary>
            /// The delegate is marshaled as a native function pointer, so it has to stay referenced
            /// from managed code for as long as the registration is active, or the garbage
            /// collector may free it.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DeviceNotifyCallbackRoutine Callback;
            public IntPtr Context;
        }
        /// <summary>
        /// Returns a Win32 error code, zero on success; the in modifier passes the struct by
        /// reference.
        /// </summary>
        [DllImport("powrprof.dll", EntryPoint = "PowerRegisterSuspendResumeNotification", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern uint PowerRegisterSuspendResumeNotification(
        uint Flags,
        in DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS Recipient,
        out IntPtr RegistrationHandle);
        [DllImport("powrprof.dll", EntryPoint = "PowerUnregisterSuspendResumeNotification", SetLastError = false, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern uint PowerUnregisterSuspendResumeNotification(IntPtr RegistrationHandle);
        #endregion
    }
}
