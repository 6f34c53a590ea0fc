using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Torritix.Client.Framework.Common;
using VcpCore.Common;

namespace SOLTARIX.SA.Common
{
    public static class CommonFunctions
    {
        /// <summary>
        /// A short hash that stands for a serial number or other private text in logs.
        /// </summary>
        public static string SensitiveDataStringHash(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)), 0, 8);
        }

        /// <summary>
        /// Replaces the user name of a profile path, e.g. C:\Users\name\x to C:\Users\***\x.
        /// </summary>
        public static string MaskUserName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            return Regex.Replace(path, @"([\\/](Users|home)[\\/])[^\\/]+", "$1***", RegexOptions.IgnoreCase);
        }
    }

    public static class ProcessSecurityHelperWrapper
    {
        public static bool IsCurrentProcessRunningElevated()
        {
            return Environment.IsPrivilegedProcess;
        }
    }
}

namespace SOLTARIX.SA.Common.Method
{
    public class Method
    {
        private readonly Logs _logs;

        public Method(Logs logs)
        {
            _logs = logs;
        }

        /// <summary>
        /// The platform name that firmware metadata lists, e.g. "x64" or "ARM64".
        /// </summary>
        public string GetSystemArchitecture()
        {
            string arch = RuntimeInformation.OSArchitecture switch
            {
                Architecture.X64 => "x64",
                Architecture.X86 => "x86",
                Architecture.Arm64 => "ARM64",
                _ => RuntimeInformation.OSArchitecture.ToString()
            };
            _logs?.DebugMsg("[Method] system architecture: " + arch);
            return arch;
        }
    }
}

namespace SOLTARIX.SA.Common.Security
{
    public class CertificateCheck
    {
        private readonly Logs _logs;

        public CertificateCheck(Logs logs)
        {
            _logs = logs;
        }

        /// <summary>
        /// True when the server of url answers over TLS with a certificate chain that validates.
        /// </summary>
        public bool CheckURLCACertificate(string url)
        {
            bool valid = false;
            try
            {
                using var handler = new System.Net.Http.HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
                    {
                        valid = errors == System.Net.Security.SslPolicyErrors.None;
                        return valid;
                    }
                };
                using var client = new System.Net.Http.HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
                using var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Head, url);
                client.Send(request);
            }
            catch (Exception e)
            {
                _logs?.DebugMsg("[CertificateCheck] " + e.Message);
            }
            return valid;
        }
    }
}
