using System;

namespace SeamlessKVM.Common
{
    public class SKvmSecurityForUi
    {
        public enum SecurityAction
        {
            // Show PinCode 
            ShowPinCode = 1, 
            // Hide pincode
            HidePinCode = 2,
            // Wait for entering pincode
            WaitForPinCode = 3,
            // Pincode authentication already failed. It will forbid all auth
            // for a certain time period (1 - 100 second) after there has been
            // a certain number of attemps (PinCodeAttempt)
            ForbidPinCode = 4,
            // Server was under attack of UDP flood
            UDPFlood = 5,
            // State transited to keppAlive
            KeyNotExpired = 11,
            // State transited to keyWarning
            KeyExpiredWarning = 12,
            // State transited to blocked
            KeyExpired = 13,
            // State transited to illegal 
            KeyIllegal = 14,
            // The UI's (BRANOVIO.0.UX) names.
            ShowPIN = ShowPinCode, HidePIN = HidePinCode, ForbidPIN = ForbidPinCode, WarningKeyExpired = KeyExpiredWarning,
        }

        /// <summary>
        /// The values are fixed numbers and leave a gap between 5 and 11; any code that reads them
        /// as numbers depends on these exact values.
        /// </summary>
        public SecurityAction Action;
        public SKvmSecurityForUi(SecurityAction action) : this(action, string.Empty)
        {
        }

        /// <summary>
        /// PinCode to be shown
        /// </summary>
        public string PinCode = string.Empty;

        /// <summary>
        /// AllowTime for authentication
        /// </summary>
        public DateTime AllowTime = DateTime.MinValue;

        public SKvmSecurityForUi(SecurityAction action, string pincode)
        {
            Action = action;
            PinCode = pincode;
        }

        /// <summary>
        /// Used with ForbidPinCode to say when authentication is allowed again. PinCode stays
        /// empty.
        /// </summary>
        public SKvmSecurityForUi(SecurityAction action, DateTime nextTime)
        {
            Action = action;
            AllowTime = nextTime;
        }
    }
}
