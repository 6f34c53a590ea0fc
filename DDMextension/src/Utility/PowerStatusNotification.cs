using System;
using System.Runtime.InteropServices;
using System.Timers;
using DorreTia;

namespace DDMextension.Utility
{
    /// <summary>
    /// Registers for system suspend and resume notifications through powrprof and logs each event
    /// it receives.
    /// </summary>
    public class PowerStatusNotification
    {
        private static PowerStatusNotification? INSTANCE;

        /// <summary>
        /// Lazy singleton without a lock, so construction, and with it registration, can happen
        /// twice if two threads call at once.
        /// </summary>
        public static PowerStatusNotification GetInstance()
        {
            if (INSTANCE == null) INSTANCE = new PowerStatusNotification();
            return INSTANCE;
        }

        const int DEVICE_NOTIFY_CALLBACK = 2;

        /// <summary>
        /// With DEVICE_NOTIFY_CALLBACK the recipient is a struct holding a callback pointer and a
        /// context value, and a registration handle is written back.
        /// </summary>
        [DllImport("Powrprof.dll", SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static extern uint PowerRegisterSuspendResumeNotification(
            uint flags,
            ref DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS recipient,
            ref IntPtr registrationHandle);

        // The user-defined callback routine.
        // The other two params are undocumented and have no known use.
        public delegate int DeviceNotifyCallbackRoutine(IntPtr context, int type, IntPtr setting);

        // Structure to be registered by caller.
        // Function pointer followed by user specified context value.
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
        {
            /// <summary>
            /// The delegate is marshalled to a native function pointer; the managed delegate has to
            /// stay reachable for as long as the registration lasts.
            /// </summary>
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DeviceNotifyCallbackRoutine Callback;
            public IntPtr Context;
        }

        //////////////////////////////////////////////////////////////////////////////
    
        [DllImport("powrprof.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern uint PowerUnregisterSuspendResumeNotification(IntPtr RegistrationHandle);

        //////////////////////////////////////////////////////////////////////////////
        #region Private field

        private bool _isSystemSuspend = false;
        private System.Timers.Timer powerEventTimer;
        private ushort receivedPowerEventCount = 0;
        private static IntPtr _powerEventHandler;
        /// <summary>
        /// Kept in a static field so the delegate in it is not collected while native code can
        /// still call it.
        /// </summary>
        private static DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS _recipient;
        #endregion

        //////////////////////////////////////////////////////////////////////////////
        #region Private Methods

        private PowerStatusNotification()
        {
            // Registration is done first; the timer is only created and wired here and is never
            // started in this class.
            Logger.LogLine(LogLevel.ERROR, "new PowerStatusNotification()");
            RegisterNotification();

            // 註冊監聽系統喚醒、休眠狀態時間機制
            powerEventTimer = new System.Timers.Timer(2000);    //實例化Timer類，設置間隔時間為2000毫秒(=2秒); 
            powerEventTimer.Elapsed += new ElapsedEventHandler(PowerEventTimer_Elapsed);    //到達時間的時候執行事件; 
        }

        private void PowerEventTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Logger.LogLine(LogLevel.ERROR, "BCSch PowerEventTimer_Elapsed()");
            // Stops the timer so the handler runs once per start.
            powerEventTimer.Stop();
        }
        #endregion

        #region Public Methods
        public bool GetSystemSuspendStatus()
        {
            return this._isSystemSuspend;
        }

        public void Unregister()
        {
            // Uses the handle from registration; if registration failed, this is still
            // IntPtr.Zero.
            uint powerEvent = PowerUnregisterSuspendResumeNotification(_powerEventHandler);

            if (powerEvent != 0)
            {
                // A nonzero return is the error code itself, and GetLastWin32Error is only
                // meaningful when SetLastError is set, which this import does not set.
                Logger.LogLine(LogLevel.ERROR, $"[PowerStatusNotification] Error unregistering for power notifications: {Marshal.GetLastWin32Error()}");
            }
            else
            {
                Logger.LogLine(LogLevel.ERROR, $"[PowerStatusNotification] Successfully Unregistered for power notifications!");
            }
        }

        private void RegisterNotification()
        {
            _powerEventHandler = IntPtr.Zero;
            _recipient = new DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
            {
                Callback = DeviceNotifyCallback,
                Context = IntPtr.Zero
            };

            // The return value is a Win32 error code, so zero means success.
            uint powerEvent = PowerRegisterSuspendResumeNotification(DEVICE_NOTIFY_CALLBACK, ref _recipient, ref _powerEventHandler);

            if (powerEvent != 0)
            {
                Logger.LogLine(LogLevel.ERROR, $"[PowerStatusNotification] Error registering for power notifications: {Marshal.GetLastWin32Error()}");
            }
            else
            {
                Logger.LogLine(LogLevel.ERROR, $"[PowerStatusNotification] Successfully Registered for power notifications!");
            }
        }
        

        public enum PowerBroadcastType
        {
            /// <summary>
            ///     Permission is requested to suspend the computer.
            ///     An application that grants permission should carry out preparations for the suspension
            ///     before returning.
            /// </summary>
            PBT_APMQUERYSUSPEND = 0x0000,

            /// <summary>
            ///     Permission is requested to put the computer in standby.
            /// </summary>
            PBT_APMQUERYSTANDBY = 0x0001,

            /// <summary>
            ///     Permission to suspend the computer is denied.
            /// </summary>
            PBT_APMQUERYSUSPENDFAILED = 0x0002,

            /// <summary>
            ///     Permission to put the computer in standby is denied.
            /// </summary>
            PBT_APMQUERYSTANDBYFAILED = 0x0003,

            /// <summary>
            ///     The computer is about to enter a suspended state.
            /// </summary>
            PBT_APMSUSPEND = 0x0004,

            /// <summary>
            ///     The computer is about to enter standby.
            /// </summary>
            PBT_APMSTANDBY = 0x0005,

            /// <summary>
            ///     Operation is resuming after a critical suspension.
            /// </summary>
            PBT_APMRESUMECRITICAL = 0x0006,

            /// <summary>
            ///     The computer has resumed operation after being in a suspended state.
            /// </summary>
            PBT_APMRESUMESUSPEND = 0x0007,

            /// <summary>
            ///     Operation is resuming after standby.
            /// </summary>
            PBT_APMRESUMESTANDBY = 0x0008,

            /// <summary>
            ///     The battery power is low.
            /// </summary>
            PBT_APMBATTERYLOW = 0x0009,

            /// <summary>
            ///     The power status has changed.
            /// </summary>
            PBT_APMPOWERSTATUSCHANGE = 0x000A,

            /// <summary>
            ///     An OEM-defined event has occurred.
            /// </summary>
            PBT_APMOEMEVENT = 0x000B,

            /// <summary>
            ///     Operation is resuming automatically from a low-power state.
            /// </summary>
            PBT_APMRESUMEAUTOMATIC = 0x0012,

            /// <summary>
            ///     The power setting change event is received.
            /// </summary>
            PBT_POWERSETTINGCHANGE = 0x8013,

            /// <summary>
            /// Not a power broadcast type; callbacks with an unlisted type cast to an unnamed enum
            /// value and are logged as the number.
            /// </summary>
            ERROR_ERROR = 0x2775
        }

        /// <summary>
        /// Only logs the event and returns 0; the suspend flag is never updated here.
        /// </summary>
        private int DeviceNotifyCallback(IntPtr context, int type, IntPtr setting)
        {
            var eventType = (PowerBroadcastType)type;

            Logger.LogLine(LogLevel.ERROR, $"[PowerStatusNotification] Device notify callback called: context: {context},type: {type}_{eventType}, settings: {setting}");

            return 0;
        }

        #endregion

    }
}
