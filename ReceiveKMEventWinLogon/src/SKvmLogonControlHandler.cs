/*
 * Wraps the SKvmLogonControl singleton so App and SKvmKeyManagement can start it, stop it and
 * renew keys without handling failures: every call logs its exceptions and swallows them. The
 * constructor initializes the control with a new DDMSKvmSettings and the given system manager,
 * then keeps the instance in a static field. Each new handler therefore calls Initialize again and
 * replaces that reference.
 */
using DDMextension;
using DDMextension.SeamlessKVM;
using DorreTia;
using DorreTia.Utility;
using SeamlessKVM;
using ShareMouseUtility.Security;
using System;
using System.Security.Cryptography;

namespace ReceiveKMEventWinLogon
{
    internal class SKvmLogonControlHandler
    {
        private static SKvmLogonControl _skvmControl;

        public SKvmLogonControlHandler(SKvmSystemManager systemManager)
        {
            SKvmLogonControl.Initialize(new DDMSKvmSettings(), systemManager);
            _skvmControl = SKvmLogonControl.GetInstance();
        }

        public void Stop()
        {
            try
            {
                // A control that is not running is left alone, so Stop can be called repeatedly;
                // on a running control, DisconnectSelf runs before Stop.
                if (_skvmControl != null && _skvmControl.IsRunning())
                {
                    _skvmControl.DisconnectSelf();
                    _skvmControl.Stop();
                    Logger.LogLine(LogLevel.Trace, "Skvm(logon) stop listen");
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Trace, "Skvm(logon) stop error ,cause by: " + e.ToString());
            }
        }

        public void Start()
        {
            try
            {
                // Starts only when the control is not already running and itself reports network
                // KVM on, so repeated calls from monitor events start it at most once.
                if (!_skvmControl.IsRunning() && _skvmControl.isNetworkKVMOn())
                {
                    _skvmControl.Start();
                    Logger.LogLine(LogLevel.Trace, "Skvm(logon) start listen");
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Trace, "Skvm(logon) start error ,cause by: " + e.ToString());
            }
        }

        public void RenewSecurityKeys()
        {
            try
            {
                _skvmControl.RenewSecurityKeys();
                Logger.LogLine(LogLevel.Trace, "Skvm(logon) renew security keys");
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.Trace, "Skvm(logon) renew security keys error ," + e.Message);
            }
        }
    }
}
