/*
 * Defines the exception family for protocol, connection and cluster-naming failures: a
 * serializable base SKvmException with an optional message and nested subclasses, one per failure
 * kind. Callers can catch the base type or one specific case. Only NotActiveClientException
 * carries data, the address involved. ErrorMapper produces a subset of these from received error
 * codes.
 */
using SeamlessKVM.Common.Proto;
using System;
using System.Net;
using System.Net.Sockets;

namespace SeamlessKVM.Common
{
    /// <summary>
    /// Thrown by network communication that our protocol fails. (Can be caused by attack)
    /// </summary>
    [Serializable]
    public class SKvmException : Exception
    {
        /// <summary>
        /// Without a message the runtime's default text is used; for example, a bare
        /// ClusterFullException reads "Exception of type
        /// 'SeamlessKVM.Common.SKvmException+ClusterFullException' was thrown."
        /// </summary>
        public SKvmException() : base() { }
        public SKvmException(string message) : base(message) { }
        

        /// <summary>
        /// Thrown when it receives an unrecognizeable message.
        /// </summary> 
        public class BadProtocolException : SKvmException
        {
            /// <summary>
            /// ErrorMapper also returns this for the BadProtocol error code.
            /// </summary>
            public BadProtocolException() : base() { }
        }

        /// <summary>
        /// Thrown when it detects flooding attack via UDP.
        /// </summary>
        public class UDPFloodException : SKvmException
        {
            public UDPFloodException() : base() { }
        }

        /// <summary>
        /// The address is set once in the constructor and exposed read-only, while the message
        /// stays the default.
        /// </summary>
        public class NotActiveClientException : SKvmException
        {
            public IPAddress address { get; }
            public NotActiveClientException(IPAddress address) : base()
            {
                this.address = address;
            }
        }

        /// <summary>
        /// ErrorMapper returns this for the ClusterFull error code.
        /// </summary>
        public class ClusterFullException : SKvmException
        {
            public ClusterFullException() : base() { }
        }

        public class DifferentSetupException : SKvmException
        {
            public DifferentSetupException() : base() { }
        }

        public class DifferentMonitorException : SKvmException
        {
            public DifferentMonitorException() : base() { }
        }
        public class WrongClusterException : SKvmException
        {
            public WrongClusterException() : base() { }
        }

        /// <summary>
        /// This is a separate type from DuplicateSystemIdException; ErrorMapper produces only the
        /// latter, from DuplicateSystemId.
        /// </summary>
        public class DuplicateClientException : SKvmException
        {
            public DuplicateClientException() : base() { }
        }

        public class ClientNotExistException : SKvmException
        {
            public ClientNotExistException() : base() { }
        }

        public class IncompatibleProcotolException : SKvmException
        {
            public IncompatibleProcotolException() : base() { }
        }

        public class InvalidClusterException : SKvmException
        {
            public InvalidClusterException() : base() { }
        }

        public class WrongClientException : SKvmException
        {
            public WrongClientException() : base() { }
        }

        public class AlreadyConnectedException : SKvmException
        {
            public AlreadyConnectedException() : base() { }
        }

        public class ConnectAuthFailedException : SKvmException
        {
            public ConnectAuthFailedException() : base() { }
        }

        /// <summary>
        /// Empty, duplicate and too-long cluster names each get their own type, so callers can tell
        /// which name rule failed.
        /// </summary>
        public class EmptyClusterNameException : SKvmException
        {
            public EmptyClusterNameException() : base() { }
        }

        public class DuplicateClusterNameException : SKvmException
        {
            public DuplicateClusterNameException() : base() { }
        }

        public class TooLongClusterNameException : SKvmException
        {
            public TooLongClusterNameException() : base() { }
        }


        /// <summary>
        /// Like the other message-less types, it can be told apart only by catching or testing its
        /// type.
        /// </summary>
        public class RedirectTooManyTimesException : SKvmException
        {
            public RedirectTooManyTimesException() : base() { }
        }

        public class AccessibilityDisabledException : SKvmException
        {
            public AccessibilityDisabledException() : base() { }
        }

        public class BindPortFailedException : SKvmException
        {
            public BindPortFailedException() : base() { }
        }

        public class ClientOfflineException : SKvmException
        {
            public ClientOfflineException() : base() { }
        }

        public class ConnectTimeoutException : SKvmException
        {
            public ConnectTimeoutException() : base() { }
        }

        public class SingleDisplayUnsupportedException : SKvmException
        {
            public SingleDisplayUnsupportedException() : base() { }
        }

        public class UniversalControlIsActiveException : SKvmException
        {
            public UniversalControlIsActiveException() : base() { }
        }

        public class DuplicateSystemIdException : SKvmException
        {
            public DuplicateSystemIdException() : base() { }
        }

        /// <summary>
        /// Like most nested types here it adds no members beyond a parameterless constructor, so
        /// its type is its only information.
        /// </summary>
        public class ConnectLocalhostException : SKvmException
        {
            public ConnectLocalhostException() : base() { }
        }

        /// <summary>
        /// ErrorMapper has no case that produces this one.
        /// </summary>
        public class ConnectNoSuitableAuthException : SKvmException
        {
            public ConnectNoSuitableAuthException() : base() { }
        }
    }
}
