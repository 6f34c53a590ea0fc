/*
 * Holds the client and settings manager passed to the constructor and exposes them through
 * IOverlayManager, along with a VolatileSettingsChanged event. Disposal follows the standard
 * pattern: Dispose(true) plus SuppressFinalize, or Dispose(false) from the finalizer, and it only
 * sets a flag.
 */
using PelneVio.Common;
using System;

namespace JalraRix.DPeM.Broker
{
    internal class OverlayManager : IOverlayManager, IDisposable
    {
        #region Fields

        private bool _disposed;
        private readonly Client _client;
        private readonly SettingsManager _settingsManager;

        #endregion

        #region Public methods

        public OverlayManager(Client client, SettingsManager settingsManager)
        {
            Logger.LogDebug("Enter");

            _client = client;
            _settingsManager = settingsManager;

            Logger.LogDebug("Exit");
        }

        ~OverlayManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A repeated Dispose call returns at once.
            if (_disposed)
            {
                return;
            }

            _disposed = true;
        }

        #endregion

        #region IOverlayManager interface

        public IClient Client => _client;

        public SettingsManager SettingsManager => _settingsManager;

        public event Action<bool, string, string> VolatileSettingsChanged;

        #endregion
    }
}
