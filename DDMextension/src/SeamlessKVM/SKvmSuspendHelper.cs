/*
 * Stops and restarts SKvmControl's network activity as a pair of static operations, plus plain
 * suspend and resume forwards. DisconnectAll and ReconnectAll both return early unless the control
 * reports running. They also take a shared static lock for the listen and service-connection
 * steps, and their remaining calls run outside it. Reconnecting picks the interface through
 * SKvmUiUtils.GetPreferredNetwork; if a port bind fails, it logs which TCP listeners or
 * connections hold the control's two ports. Every public method logs exceptions rather than
 * throwing them.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using DorreTia;
using SeamlessKVM;
using SeamlessKVM.Common;
namespace DDMextension.SeamlessKVM
{
    internal class SKvmSuspendHelper
    {
        /// <summary>
        /// Shared by DisconnectAll and ReconnectAll so that stopping and starting the listener and
        /// the service connection cannot interleave across threads.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Under the lock it stops the service connection, only after a session switch, and then
        /// the listener. Outside the lock it cancels any pending resume and single-display
        /// auto-connect before the control disconnects itself.
        /// </summary>
        public static void DisconnectAll(bool senssionSwitched = false)
        {
            try
            {
                var control = SKvmControl.GetInstance();
                lock (_lock)
                {
                    if (!control.IsRunning())
                        return;

                    if (senssionSwitched)
                    {
                        control.StopServiceConnection();
                    }

                    control.StopListen();
                }

                control.CancelResume();
                control.CancelAutoConnectSingleDisplay();

                control.DisconnectSelf();
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM] Disconnect all failed exception=" + ex.Message);
            }
        }

        /// <summary>
        /// Reverses DisconnectAll's order: it starts the listener first, then the service
        /// connection after a session switch, then resumes recent clusters on the preferred
        /// network. Being async void, it cannot be awaited; it returns to its caller at the first
        /// incomplete await, and later failures are caught here.
        /// </summary>
        public static async void ReconnectAll(bool senssionSwitched = false)
        {
            SKvmControl control = null;
            try
            {
                control = SKvmControl.GetInstance();
                lock (_lock)
                {
                    if (!control.IsRunning())
                        return;

                    control.StartListen();
                    if (senssionSwitched)
                    {
                        control.StartServiceConnection();
                    }
                }

                var setup = control.GetSetup();

                var networkName = SKvmUiUtils.GetPreferredNetwork();
                // On this early return the listener started above stays up; only the cluster
                // resume is skipped.
                if (string.IsNullOrEmpty(networkName))
                {
                    Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM] Can't find any network, cancel resume");
                    return;
                }

                var result = await control.ResumeAllRecentClustersWithInterface(networkName, default);
                if (result != null)
                {
                    Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, $"[SKVM] Resume {result.ConnectedCount} clients in {result.ClusterName}");
                }
            }
            catch (SKvmException.BindPortFailedException ex) {
                Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM] Reconnect all failed exception=" + ex.Message);
                if (control != null)
                {
                    CheckPortsUsed(control.getNetworkWritePort());
                    CheckPortsUsed(control.getNetworkPort());
                }
            } catch (Exception ex)
            {
                Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM] Reconnect all failed exception=" + ex.Message);
            }
        }

        /// <summary>
        /// Only logs: it reports a TCP listener on the port and every active TCP connection whose
        /// local port matches, with its remote end and state. Its own failures are caught, so
        /// nothing propagates to the caller.
        /// </summary>
        private static void CheckPortsUsed(int portToCheck)
        {
            try
            {
                var properties = IPGlobalProperties.GetIPGlobalProperties();

                var listeners = properties.GetActiveTcpListeners();
                var connections = properties.GetActiveTcpConnections();

                var listener = listeners.FirstOrDefault(x => x.Port == portToCheck);

                if (listener != null)
                {
                    Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, $"[SKVM] Port {portToCheck} is being used by a listener");
                }

                foreach (var conn in connections)
                {
                    if (conn.LocalEndPoint.Port == portToCheck)
                    {
                        Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, $"[SKVM] Port {portToCheck} is used by a connection from {conn.RemoteEndPoint}, state is {conn.State}");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM] Check ports used failed exception=" + ex.Message);
            }
        }

        /// <summary>
        /// SuspendSKVM and ResumeSKVM just forward to SKvmControl and log any exception.
        /// </summary>
        public static void SuspendSKVM()
        {
            try
            {
                var control = SKvmControl.GetInstance();
                control.Suspend();
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM] Suspend SKVM failed exception=" + ex.Message);
            }
        }

        public static void ResumeSKVM()
        {
            try
            {
                var control = SKvmControl.GetInstance();
                control.Resume();
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.LOG_LEVEL_ERRO, "[SKVM] Resume SKVM failed exception=" + ex.Message);
            }
        }
    }
}
