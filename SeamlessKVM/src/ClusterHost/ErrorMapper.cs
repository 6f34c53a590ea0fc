/*
 * Translates the error code in a received CommandError into an exception object. Each ErrorType
 * that has a case yields the matching nested SKvmException type, and any other value yields a
 * plain SKvmException naming the code. The exception is returned rather than thrown, so the caller
 * decides when to throw it.
 */
using SeamlessKVM.Common;
using SeamlessKVM.Common.Proto;

namespace ClusterHost
{
    /// <summary>
    /// Maps an error received in a command to an exception.
    /// </summary>
    internal class ErrorMapper
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, so ToException is used
        /// only as a static call.
        /// </summary>
        private ErrorMapper()
        {
        }

        public static Exception ToException(CommandError error)
        {
            switch (error.Error)
            {
                case ErrorType.BadProtocol:
                    return new SKvmException.BadProtocolException();
                case ErrorType.ClusterFull:
                    return new SKvmException.ClusterFullException();
                case ErrorType.DifferentSetup:
                    return new SKvmException.DifferentSetupException();
                case ErrorType.DifferentMonitor:
                    return new SKvmException.DifferentMonitorException();
                case ErrorType.WrongCluster:
                    return new SKvmException.WrongClusterException();
                case ErrorType.ClientNotExist:
                    return new SKvmException.ClientNotExistException();
                case ErrorType.AlreadyConnected:
                    return new SKvmException.AlreadyConnectedException();
                case ErrorType.IncompatibleProcotol:
                    return new SKvmException.IncompatibleProcotolException();
                case ErrorType.ClientOffline:
                    return new SKvmException.ClientOfflineException();
                case ErrorType.SingleDisplayUnsupported:
                    return new SKvmException.SingleDisplayUnsupportedException();
                case ErrorType.UniversalControlIsActive:
                    return new SKvmException.UniversalControlIsActiveException();
                case ErrorType.DuplicateSystemId:
                    return new SKvmException.DuplicateSystemIdException();
                // Codes without a case get the base type, whose message holds the enum's text: a
                // named value prints its name, and a number outside the enum prints as digits,
                // e.g. "Error type=99".
                default:
                    return new SKvmException($"Error type={error.Error}");
            }
        }
    }
}
