/*
 * Watches the system's network address and availability changes and passes them on as two events.
 * Register takes a first snapshot of the available networks and subscribes to NetworkChange;
 * Unregister undoes both, and the _isRegistered flag turns repeat calls into no-ops. On an address
 * change the cached list is compared with the current one, and only a real change re-reads it and
 * raises NetworkChanged. All of this runs under one lock, and events are raised while the lock is
 * held.
 */
using DorreTia;
using SeamlessKVM.Utils;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace DDMextension.SeamlessKVM
{
    class SKvmNetworkHelper : ISKvmNetworkHelper
    {
        private bool _isRegistered;
        private object _lock = new object();
        private List<NetworkItem> _networks;
        /// <summary>
        /// Kept in fields so that Unregister removes the exact delegate instances that Register
        /// added.
        /// </summary>
        private NetworkAddressChangedEventHandler _networkAddressChangedEventHandler;
        private NetworkAvailabilityChangedEventHandler _networkAvailabilityChangedEventHandler;

        public event EventHandler<NetworkItem> NetworkChanged;

        public event EventHandler<NetworkAvailabilityEventArgs> NetworkAvailabilityChanged;

        public SKvmNetworkHelper()
        {
            _isRegistered = false;
            _networks = new List<NetworkItem>();
            _networkAddressChangedEventHandler = new NetworkAddressChangedEventHandler(OnNetworkChanged);
            _networkAvailabilityChangedEventHandler = new NetworkAvailabilityChangedEventHandler(OnAvailabilityChanged);
        }

        public void Register()
        {
            try
            {
                lock (_lock)
                {
                    if (_isRegistered)
                        return;

                    // The snapshot is taken before subscribing and raises NetworkChanged at once,
                    // so handlers attached before Register get the current network straight away.
                    UpdateNetwork();
                    NetworkChange.NetworkAddressChanged += _networkAddressChangedEventHandler;
                    NetworkChange.NetworkAvailabilityChanged += _networkAvailabilityChangedEventHandler;
                    _isRegistered = true;
                }
            }
            catch (Exception e)
            {
                Logger.LogLine($"[SKVM] Register network address changed failed exception=${e.Message}");
            }
        }

        public void Unregister()
        {
            try
            {
                lock (_lock)
                {
                    if (!_isRegistered)
                        return;

                    NetworkChange.NetworkAvailabilityChanged -= _networkAvailabilityChangedEventHandler;
                    NetworkChange.NetworkAddressChanged -= _networkAddressChangedEventHandler;
                    _networks?.Clear();
                    _isRegistered = false;
                }
            }
            catch (Exception e)
            {
                Logger.LogLine($"[SKVM] Unregister network address changed failed exception=${e.Message}");
            }
        }

        private void OnNetworkChanged(object sender, EventArgs e)
        {
            try
            {
                lock (_lock)
                {
                    if (NetworkUtils.GetInstance().CheckNetworkChange(_networks))
                    {
                        Logger.LogLine(LogLevel.Error, $"[SKVM] SKvmSysEventHandlers NetworkAddressChanged");
                        UpdateNetwork();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine($"[SKVM] Check network address changed failed exception=${ex.Message}");
            }
        }

        /// <summary>
        /// Runs with _lock held. Example: with networks A and B and preferred id B, B is raised; if
        /// the preferred id matches neither, A is raised; an empty list raises null, meaning no
        /// network.
        /// </summary>
        private void UpdateNetwork()
        {
            _networks = NetworkUtils.GetInstance().GetAvailableNetworks();

            if (_networks.Count == 0)
            {
                NetworkChanged?.Invoke(this, null);
            }
            else
            {
                String networkId = SKvmUiUtils.GetPreferredNetwork();
                NetworkItem networkItem = _networks.Find(x => x.Id.Equals(networkId));
                if (networkItem != null)
                {
                    NetworkChanged?.Invoke(this, networkItem);
                }
                else
                {
                    NetworkChanged?.Invoke(this, _networks[0]);
                }
            }
        }

        /// <summary>
        /// Forwards the event unchanged and touches no cached state, so the network list is
        /// refreshed only by address changes.
        /// </summary>
        private void OnAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            try
            {
                lock (_lock)
                {
                    Logger.LogLine(LogLevel.Error, $"[SKVM] SKvmSysEventHandlers NetworkAvailabilityChanged " + e.IsAvailable.ToString());
                    NetworkAvailabilityChanged?.Invoke(this, e);
                }
            }
            catch (Exception ex)
            {
                Logger.LogLine($"[SKVM] Check network availability changed failed exception=${ex.Message}");
            }
        }
    }
}
