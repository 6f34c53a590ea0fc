using Torritix.Client.Framework.Plugin.DeviceManager.Interfaces;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common
{
    public class SuccessRegistrationResponse : IRegistrationResponse
    {
        public SuccessRegistrationResponse(string server, string message)
        {
            Server = server;
            Message = message;
        }

        public string Server { get; }

        public bool Success => true;

        public DeviceManagerError Error => DeviceManagerError.None;

        public string Message { get; }
    }

    public class FailureRegistrationResponse : IRegistrationResponse
    {
        public FailureRegistrationResponse(string server, DeviceManagerError error, string message, bool retryable = false)
        {
            Server = server;
            Error = error;
            Message = message;
            Retryable = retryable;
        }

        public string Server { get; }

        public bool Success => false;

        public DeviceManagerError Error { get; }

        public string Message { get; }

        /// <summary>
        /// Whether the same call may succeed later (the plugin is still getting ready).
        /// </summary>
        public bool Retryable { get; }
    }

    public class ExceptionRegistrationResponse : FailureRegistrationResponse
    {
        public ExceptionRegistrationResponse(string server, Exception exception)
            : base(server, DeviceManagerError.TorritixDeviceProcessing, exception?.Message)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
