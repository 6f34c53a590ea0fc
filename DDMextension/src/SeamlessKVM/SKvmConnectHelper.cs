/*
 * Turns SKVM connect and reconnect attempts into ConnectResult values and, for most failures, a
 * message string raised through Notified. ConnectIP and Reconnect call SKvmControl, which hands
 * back an exception instead of throwing. Any exception, returned or thrown, goes through
 * GetErrorResult and GetErrorMessage, which both match on its type. An authentication failure
 * becomes NeedAuth with no notification (in ConnectIP only when the setup is not "Client"), and an
 * empty message also means no notification. ERROR_MESSAGE maps most result values to a message
 * string.
 */
using DorreTia;
using SeamlessKVM;
using SeamlessKVM.Common;
using static SeamlessKVM.Common.SKvmException;
using SeamlessKVM.Utils;
using System;
using System.Collections.Generic;
using System.Net;
namespace DDMextension.SeamlessKVM
{
    public class SKvmConnectHelper
    {
        /// <summary>
        /// Raised on the calling thread with the string from GetErrorMessage. It is not raised on
        /// success, for auth failures turned into NeedAuth, for WrongCluster on reconnect, or when
        /// the message is empty.
        /// </summary>
        public event EventHandler<String> Notified;

        /// <summary>
        /// The first 24 names hold 0 through 23 and the aliases reuse those numbers, so
        /// Need_Pincode == NeedAuth and a value's ToString may give either name. AlreadyHost starts
        /// a new run at 24 (ConnectNoSuitableAuth + 1), and the names after it count up from there.
        /// The code below never returns HasUnknownClient, ClientNotOffline, the two InputIP values,
        /// UnknownError or anything from 24 up.
        /// </summary>
        public enum ConnectResult
        {
            Success = 0,
            Fail,
            NeedAuth,
            ConnectAuthFailed,
            AlreadyConnected,
            IncompatibleProcotol,
            DifferentMonitor,
            DifferentSetup,
            NotActiveClient,
            ClusterFull,
            ConnectTimeout,
            WrongCluster,
            ClientNotExist,
            HasUnknownClient,
            ClientNotOffline,
            SingleDisplayUnsupported,
            UniversalControlIsActive,
            ConnectAuthFailedInputIP,
            DifferentMonitorInputIP,
            UnknownError,
            DuplicateSystemId,
            ConnectLocalhost,
            WrongClient,
            ConnectNoSuitableAuth,
            // The UI's (071) names for the results above.
            Successful = Success, ERROR_CONNECT = Fail, AuthFailed = ConnectAuthFailed, ErrorWrongPinCode = ConnectAuthFailed,
            Need_Pincode = NeedAuth, ERRNeedPin = NeedAuth, PasswordRequired = NeedAuth, ConnectionPinCodeRequest = NeedAuth,
            Timeout = ConnectTimeout, ErrorConnectTimeout = ConnectTimeout, VersionMismatch = IncompatibleProcotol,
            ERRAlreadyInCluster = AlreadyConnected, ErrorDeviceAlreadyInCluster = AlreadyConnected,
            Duplicate = DuplicateSystemId, Duplicate_Device_Name = DuplicateSystemId, PCNotOnline = NotActiveClient,
            ConnectToOfflineClient = ClientNotOffline, ConnectToNonDefClusterPC = WrongCluster, Exceptionally = UnknownError,
            // Results that the UI tells apart and the engine doesn't report yet.
            AlreadyHost = ConnectNoSuitableAuth + 1, CaptureSchedulerAcquireFail, CaptureSchedulerPauseFail, ClientReject, ConnectPeerIpFailed,
            ConnectionBlocked, ConnectionClosed, ConnectionRefused, CurrentlyInCall, DDMClientVersionMismatch,
            DDMServerVersionMismatch, DeviceRedundancyAlreadyExists, ErrorCannotRemoveHost, ErrorClusterRecreated,
            ErrorDeviceRedundancyAlreadyExistsAsleep, ErrorDeviceRedundancyAlreadyExistsAwake,
            ErrorDeviceRedundancyNotInClusterList, ErrorDeviceRedundancyNotInClusterListFound,
            ErrorResumeConnectWithWrongMac, InValidIPAddress, RESPONSE_NO_PERMISSION, RESPONSE_NO_PERMISSION_SAME_VERSION,
            SupportWindows10SP1AboveError, WlanEadError, WlanEncryptFailed, WlanInvalidCountryBand, WlanNotConfigured,
            WlanP2pBusy, WlanUnSupported,
        };

        /// <summary>
        /// Keyed by value, so an alias finds its primary's entry. The collection initializer's Add
        /// throws on a duplicate key, so adding an alias of an existing key here would break static
        /// initialization. SingleDisplayUnsupported, UniversalControlIsActive, the two InputIP
        /// values and everything from 24 up have no entry, and the indexer throws
        /// KeyNotFoundException for them. NotActiveClient, ConnectTimeout, HasUnknownClient and
        /// ClientNotOffline share one string.
        /// </summary>
        public static Dictionary<ConnectResult, string> ERROR_MESSAGE = new Dictionary<ConnectResult, string>()
        {
            { ConnectResult.Success, "Success" },
            { ConnectResult.Fail, "ConnectResultFail" },
            { ConnectResult.NeedAuth, "ConnectResultNeedAuth" },
            {ConnectResult.ConnectAuthFailed, "NetworkKvmEnterPinError"},
            { ConnectResult.AlreadyConnected, "ConnectResultAlreadyConnected" },
            { ConnectResult.IncompatibleProcotol, "ConnectResultIncompatibleProcotol" },
            { ConnectResult.DifferentMonitor, "ConnectResultDifferentMonitor" },
            { ConnectResult.DifferentSetup, "ConnectResultDifferentSetup" },
            { ConnectResult.NotActiveClient, "ConnectResultNotActiveClientorTimeout" },
            { ConnectResult.ConnectTimeout, "ConnectResultNotActiveClientorTimeout" },
            { ConnectResult.ClusterFull, "ERRMaximumClientReach" },
            { ConnectResult.WrongCluster, "ERRMdpWrongClusters" },
            { ConnectResult.ClientNotExist, "NetworkKVMClusterRemovedByTimestamps" },
            { ConnectResult.HasUnknownClient, "ConnectResultNotActiveClientorTimeout" },
            { ConnectResult.ClientNotOffline, "ConnectResultNotActiveClientorTimeout" },
            { ConnectResult.UnknownError, "ConnectResultUnknownError" },
            { ConnectResult.DuplicateSystemId, "DuplicatedClient" },
            { ConnectResult.ConnectLocalhost, "ConnectResultLocalhostError" },
            { ConnectResult.WrongClient, "WrongClientError" },
            { ConnectResult.ConnectNoSuitableAuth, "ConnectResultNoSuitableAuth" },
        };


        /// <summary>
        /// Returns Success only when NewConnect hands back null. A returned exception is rethrown
        /// so it shares the catch with anything NewConnect throws itself. Example: a
        /// ConnectAuthFailedException with a setup whose string form is not "Client" returns
        /// NeedAuth and notifies nobody; with "Client" it stays ConnectAuthFailed and Notified
        /// receives "ERRAuthenticationFailure".
        /// </summary>
        public ConnectResult ConnectIP(IPAddress address, SKvmSetup setup)
        {
            try
            {
                Exception ex = SKvmControl.GetInstance().NewConnect(address, setup);
                if (ex != null)
                {
                    throw ex;
                }

                return ConnectResult.Success;
            }
            catch (Exception ex)
            {
                Logger.LogLine($"[NetworkKVM] Failed to connect exception={ex.Message}");
                ConnectResult result = GetErrorResult(ex);
                string errorMsg = GetErrorMessage(ex);
                if (result == ConnectResult.ConnectAuthFailed && setup.ToString() != "Client")
                {
                    result = ConnectResult.NeedAuth;
                }
                else
                {
                    if (!string.IsNullOrEmpty(errorMsg))
                        Notified?.Invoke(this, errorMsg);
                }
                return result;
            }
        }


        /// <summary>
        /// Same flow as ConnectIP through SKvmControl.Reconnect, with clientId and both flags
        /// passed straight through. Here every auth failure becomes NeedAuth whatever the setup,
        /// and WrongCluster is returned without a notification. An AlreadyConnectedException
        /// returns AlreadyConnected and, having no message, also notifies nobody.
        /// </summary>
        public ConnectResult Reconnect(string clientId, bool IsUserActive = false, bool inviteflag = false)
        {
            try
            {
                Exception ex = SKvmControl.GetInstance().Reconnect(clientId, IsUserActive, inviteflag);
                if (ex != null)
                {
                    throw ex;
                }

                return ConnectResult.Success;
            }
            catch (Exception ex)
            {
                Logger.LogLine($"[NetworkKVM] Failed to reconnect client={clientId} exception={ex.Message}");
                ConnectResult result = GetErrorResult(ex);
                string errorMsg = GetErrorMessage(ex);

                if (result == ConnectResult.ConnectAuthFailed)
                {
                    result = ConnectResult.NeedAuth;
                }
                else if (result != ConnectResult.WrongCluster)
                {
                    if (!string.IsNullOrEmpty(errorMsg))
                        Notified?.Invoke(this, errorMsg);
                }
                return result;
            }
        }
        /// <summary>
        /// Maps by runtime type with switch type patterns; the first case the exception is an
        /// instance of wins, and anything unmatched, including a plain Exception, gives Fail.
        /// </summary>
        public static ConnectResult GetErrorResult(Exception ex)
        {
            switch (ex)
            {
                case ConnectTimeoutException:
                    return ConnectResult.ConnectTimeout;

                case ConnectAuthFailedException:
                    return ConnectResult.ConnectAuthFailed;

                case AlreadyConnectedException:
                    return ConnectResult.AlreadyConnected;

                case DifferentSetupException:
                    return ConnectResult.DifferentSetup;

                case DifferentMonitorException:
                    return ConnectResult.DifferentMonitor;

                case SingleDisplayUnsupportedException:
                    return ConnectResult.SingleDisplayUnsupported;

                case IncompatibleProcotolException:
                    return ConnectResult.IncompatibleProcotol;

                case ClusterFullException:
                    return ConnectResult.ClusterFull;

                case UniversalControlIsActiveException:
                    return ConnectResult.UniversalControlIsActive;

                case NotActiveClientException:
                    return ConnectResult.NotActiveClient;

                case WrongClusterException:
                    return ConnectResult.WrongCluster;

                case ClientNotExistException:
                    return ConnectResult.ClientNotExist;

                case DuplicateSystemIdException:
                    return ConnectResult.DuplicateSystemId;

                case ConnectLocalhostException:
                    return ConnectResult.ConnectLocalhost;

                case WrongClientException:
                    return ConnectResult.WrongClient;

                case ConnectNoSuitableAuthException:
                    return ConnectResult.ConnectNoSuitableAuth;

                default:
                    return ConnectResult.Fail;
            }
        }

        /// <summary>
        /// Message string for Notified, matched by the same type patterns. AlreadyConnected,
        /// NotActiveClient, DuplicateSystemId and WrongClient exceptions and all unmatched types
        /// give an empty string, which the callers take as no notification. Some strings differ
        /// from ERROR_MESSAGE for the same result: a timeout gives "ERRSdpConnectionTimesOut" here
        /// but "ConnectResultNotActiveClientorTimeout" there.
        /// </summary>
        public static string GetErrorMessage(Exception ex)
        {
            switch (ex)
            {
                case ConnectTimeoutException:
                    return "ERRSdpConnectionTimesOut";

                case ConnectAuthFailedException:
                    return "ERRAuthenticationFailure";

                case DifferentSetupException:
                    return "ERRDifferentSetup";

                case DifferentMonitorException:
                    return "ERRSdpNotTheSameMonitor";

                case SingleDisplayUnsupportedException:
                    return "ERRSingleDisplayUnsupport";

                case IncompatibleProcotolException:
                    return "ERRIncompatibleProtocol";

                case ClusterFullException:
                    return "ERRMaximumClientReach";

                case UniversalControlIsActiveException:
                    return "ERRUniversalControlIsActive";

                case WrongClusterException:
                    return "ERRMdpWrongClusters";

                case ClientNotExistException:
                    return "NetworkKVMClusterRemovedByTimestamps";

                case ConnectLocalhostException:
                    return "ConnectResultLocalhostError";

                case ConnectNoSuitableAuthException:
                    return "ConnectResultNoSuitableAuth";

                default:
                    return string.Empty;
            }
        }
    }
}
