/*
 * Copies a string into a SecureString one char at a time, and back again through an unmanaged
 * buffer that the finally block zeroes and frees even if building the result throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace FortifyUtils.CryptographicFailure
{
    public class CryptoUtils
    {
        /// <summary>
        /// The returned SecureString is writable and owned by the caller; a null value throws as
        /// soon as the loop starts.
        /// </summary>
        public static SecureString GetSecurityString(string value)
        {
            SecureString securePwd = new SecureString();
            foreach (char c in value)
            {
                securePwd.AppendChar(c);
            }
            return securePwd;
        }

        public static string SecurityStringToString(SecureString value)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }
    }
}
