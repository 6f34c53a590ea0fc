/*
 * Serves as the shared base for security controllers. It holds a timed security lock whose expiry
 * is stored in settings, a session-lock flag and the key-expiry status shown in the UI, and it
 * forwards key work to KeyDefaults. A lock is set or cleared through OnSecurityLockChanged, which
 * persists the expiry, tells the core and arms a one-shot timer. When that timer fires, the stored
 * expiry is passed back through the same method. RefreshSecurityState arms the timer again from
 * the stored value and pushes the current key status. Transport, credentials and cluster commands
 * are left to subclasses.
 */
using App.Kvm;
using Renci.SshNet;
using SeamlessKVM;
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;
using SeamlessKVM.Security;
using System.Security.Cryptography;
using System.Timers;
using Timer = System.Timers.Timer;

namespace ClusterHost {
    abstract class SecurityControllerBase {
        private readonly IAppController _core;
        private readonly ISKvmSystemManager _systemManager;
        private readonly ISKvmSettings _skvmSettings;
        private Timer _securityLockTimer = new Timer();
        private object _securityLockLock = new object();

        public static string USERNAME_SD = "SKvm_Single";
        public static string USERNAME_MD = "SKvm_Multiple";

        /// <summary>
        /// KeyPathManager is built first because the KeyDefaults constructor receives it.
        /// </summary>
        public KeyPathManager KeyPathManager { get; }
        public KeyDefaults KeyInitializer { get; }

        /// <summary>
        /// Held only in memory; it is read and written without a lock.
        /// </summary>
        private bool _sessionLocked;

        public SecurityControllerBase(IAppController core, ISKvmSystemManager systemMgr, ISKvmSettings skvmSettings, KeyDescriptor[] keys) {
            _core = core;
            _systemManager = systemMgr;
            _skvmSettings = skvmSettings;
            KeyPathManager = new KeyPathManager(_skvmSettings);
            KeyInitializer = new KeyDefaults(_skvmSettings, KeyPathManager, keys);

            _securityLockTimer.AutoReset = false;
            _securityLockTimer.Elapsed += TimeIsUpPleaseUnlock;
        }

        public bool IsSecurityLocked() {
            DateTime currentTime = DateTime.Now;
            DateTime lockTime = _skvmSettings.SecurityLockFeatureTime;
            // An unset (default) time, or one at or before now, counts as unlocked. The check
            // reads settings each time and does not depend on the timer.
            if (lockTime == default || DateTime.Compare(currentTime, lockTime) >= 0)
                return false;

            return true;
        }

        public void OnSecurityLockChanged(object arg, DateTime lockDate) {
            DateTime currentTime = DateTime.Now;
            SKvmLogger.Debug("Security lock changed, valid time=" + lockDate.ToString("dd/MM/yyyy H:mm:ss"));
            // The lock keeps a timer callback and an outside change from interleaving their set
            // and clear steps.
            lock (_securityLockLock) {
                if (lockDate == default || DateTime.Compare(currentTime, lockDate) >= 0) {
                    ClearSecurityLock();
                }
                else {
                    SetSecurityLock(lockDate);
                }
            }
        }

        public virtual void SetSecurityLock(DateTime expiry) {
            _core.SetLastUpdated(expiry);
            StartSecurityLockTimer(expiry);
            _skvmSettings.SecurityLockFeatureTime = expiry;
        }

        public virtual void ClearSecurityLock() {
            // Writing default is what IsSecurityLocked treats as unlocked.
            _skvmSettings.SecurityLockFeatureTime = default;
            StopSecurityLockTimer();
            _core.RefreshUi();
        }

        private void StartSecurityLockTimer(DateTime lockTime) {
            // Stopping first ends the countdown of any earlier lock, so only the new expiry is
            // timed.
            _securityLockTimer.Stop();
            _securityLockTimer.Interval = CalcTimeInterval(lockTime);
            _securityLockTimer.AutoReset = false;
            if (_securityLockTimer.Interval > 0)
                _securityLockTimer.Start();
        }

        /// <summary>
        /// Returns the milliseconds until lockTime, capped at Int32.MaxValue because
        /// System.Timers.Timer rejects larger intervals. Example: a lock 30 days ahead is
        /// 2,592,000,000 ms, which is above 2,147,483,647, so the first firing comes after about
        /// 24.8 days.
        /// </summary>
        private double CalcTimeInterval(DateTime lockTime) {
            // If Subtract throws OverflowException, this MaxValue default remains and is capped
            // below.
            TimeSpan interval = TimeSpan.MaxValue;
            try {
                interval = lockTime.Subtract(DateTime.Now);
            } catch (OverflowException) {
                SKvmLogger.Debug("Interval set to TimeSpan.MaxValue");
            }

            double maxInteval = Convert.ToDouble(Int32.MaxValue);
            if (interval.TotalMilliseconds < maxInteval)
                return interval.TotalMilliseconds;

            return maxInteval;
        }

        private void StopSecurityLockTimer() {
            _securityLockTimer.Stop();
        }

        private void TimeIsUpPleaseUnlock(object? sender, ElapsedEventArgs e) {
            SKvmLogger.Debug("Security lock elapsed, unlock it");
            // The stored time goes through the normal path: a passed one clears the lock, and one
            // still ahead (the timer fired at the capped interval) re-arms the timer.
            OnSecurityLockChanged(this, _skvmSettings.SecurityLockFeatureTime);
        }

        public virtual bool IsSessionLocked() {
            return _sessionLocked;
        }

        public virtual void LockSession() {
            _sessionLocked = true;
        }

        public virtual void UnlockSession() {
            _sessionLocked = false;
        }

        /// <summary>
        /// The timer lives only in memory, so an active lock read from settings needs the timer
        /// armed again here. The key status is then pushed to the core and handed to KeyDefaults as
        /// well.
        /// </summary>
        public virtual void RefreshSecurityState() {
            if (IsSecurityLocked()) {
                StartSecurityLockTimer(_skvmSettings.SecurityLockFeatureTime);
            }

            SKvmSecurityForUi securityForUi = GetSecurityStatus();
            PushSecurityState(securityForUi);

            KeyInitializer.UpdateExpiration(securityForUi);
        }

        public SKvmSecurityForUi GetSecurityStatus() {
            DateTime expiryDate = _skvmSettings.AuthenticationKeyExpiryDate;
            SKvmSecurityForUi forUi = FillSecurityForUi(expiryDate);

            return forUi;
        }

        /// <summary>
        /// Example: an expiry 5 days ahead is before now plus 7 days, so the result is
        /// KeyExpiredWarning. An expiry 10 days ahead gives KeyNotExpired, and now at or after the
        /// expiry gives KeyExpired. A default expiry always gives KeyNotExpired.
        /// </summary>
        private SKvmSecurityForUi FillSecurityForUi(DateTime expiration) {
            DateTime currentTime = DateTime.Now;
            if (expiration != default) {
                if (DateTime.Compare(currentTime, expiration) >= 0) {
                    return new SKvmSecurityForUi(SKvmSecurityForUi.SecurityAction.KeyExpired, expiration);
                }
                else if (DateTime.Compare(currentTime.AddDays(7), expiration) >= 0) {
                    return new SKvmSecurityForUi(SKvmSecurityForUi.SecurityAction.KeyExpiredWarning, expiration);
                }
            }

            return new SKvmSecurityForUi(SKvmSecurityForUi.SecurityAction.KeyNotExpired, expiration);
        }

        public virtual void PrepareKeys() {
            KeyInitializer.GeneratePrivateKey();
        }

        public virtual void ReloadKeys() {
            KeyInitializer.GenerateAuthorizedKeys();
        }

        public virtual string GetPublicKey() {
            return KeyInitializer.GetPrivateKeyContents();
        }

        public virtual string GetPrivateKey() {
            return KeyInitializer.GetAuthorizedKeysContents();
        }

        public virtual RSAParameters GetRsaParameters() {
            return KeyInitializer.GetPublicRsaKey();
        }

        public virtual IPrivateKeySource FileUtility() {
            return KeyInitializer.GetPrivateKeySource();
        }

        /// <summary>
        /// Only the timer is stopped. SecurityLockFeatureTime stays in settings, so
        /// IsSecurityLocked can still report a lock and RefreshSecurityState arms the timer again.
        /// </summary>
        public virtual void ResetKeys() {
            StopSecurityLockTimer();
            KeyInitializer.UpdateAuthorizedKeys();
        }

        public virtual void PushSecurityState(SKvmSecurityForUi securityForUi) {
            _core.ApplySecurity(securityForUi);
        }

        /// <summary>
        /// Subclasses supply setup handling, credential checks, key authorization, creating and
        /// sending cluster commands, data packets, and user and remote lock state.
        /// </summary>
        public abstract void ApplySetup(SetupType cmd);
        public abstract void ApplyKeyCredentials(string ip, string port);
        public abstract Tuple<string, string> GetCredentials();
        public abstract bool ValidateCredentials(string ip, string port);

        public abstract bool IsKeyAuthorized(string ip, string port, string name);
        public abstract bool IsKeyAuthorizedForClient(string oldName, string ip, string port);

        public abstract BaseClusterCommand CreateClusterCommand(ulong cmdId, string remoteLHRName);
        public abstract void SendClusterCommand(string name, string ip, BaseClusterCommand cluterCmd);

        public abstract bool SendDataPacket(string ip, int port, string type, byte[] key);

        public abstract void SetUserLock(string ip, bool enabled);
        public abstract void SetRemoteState(string ip, bool enabled);

        public abstract BaseClusterCommand CreateSshKeyScanCommand(ulong cmdId, CommandSshKeyScan cmd);
    }
}
