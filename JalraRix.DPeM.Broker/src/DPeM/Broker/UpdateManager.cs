/*
 * Keeps the list of available updates in step with a COM object that publishes update metadata as
 * UTF-8 JSON bytes. On construction it subscribes to the object's updateMetadataChanged event,
 * parses the current updateMetadata at once, and then asks the object to check for updates. Each
 * later event reparses the bytes into UpdateItem records. The list is guarded by locking on itself
 * and readers get copies. Every parse ends by setting IsAnyUpdateAvailable and raising
 * IsAnyUpdateAvailableChanged, and disposing releases the COM object.
 */
using PelneVio.Common;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;

namespace JalraRix.DPeM.Broker
{
    internal class UpdateManager : IUpdateManager, IDisposable
    {
        private bool _disposed ;

        private delegate void AsyncUpdateMetadataChanged(byte[] updateMetadata);

        /// <summary>
        /// Held as dynamic, so members such as checkForUpdate and updateMetadata are bound at run
        /// time; a missing member throws at the call rather than at compile time.
        /// </summary>
        private dynamic?        _comObject;
        private readonly Client _client;
        private readonly List<IUpdateItem> _allUpdateItems       = new List<IUpdateItem>();

        // Property to check if any update is available
        public bool IsAnyUpdateAvailable { get; private set; }

        public event Action<bool>? IsAnyUpdateAvailableChanged ;

        public IReadOnlyList<IUpdateItem> AllUpdateItems
        {
            get
            {
                lock ( _allUpdateItems )
                {
                    // Returns a copy taken under the lock, so callers can enumerate it while a
                    // metadata event clears and refills the live list.
                    return new List<IUpdateItem>( _allUpdateItems );
                }
            }
        }

        public IClient                   Client => _client;

        // Constructor
        public UpdateManager ( Client client, object comObject )
        {
            _client    = client;
            _comObject = comObject;

            try 
            {
                // Subscribe to the updateMetadataChanged event
                _comObject.updateMetadataChanged += new Action<byte[]>(OnUpdateMetadataChanged);

                // Parses the metadata already present, so the list is filled before any event
                // arrives. A COMException here is logged and rethrown, which makes construction
                // fail.
                OnUpdateMetadataChanged( _comObject.updateMetadata );
            }
            catch (COMException ex)
            {
                PelneVio.Common.Logger.LogError($"COM call failed: {ex.Message}");
                throw;
            }

            // Called only after the handler is attached, so an updateMetadataChanged event raised
            // by this check reaches OnUpdateMetadataChanged.
            CheckForUpdate();
        }
        private async Task CallFunctionAfterDelay()
        {
            // Waits ten seconds without blocking a thread, then reparses the COM object's metadata
            // just as the event handler does.
            await Task.Delay(10000); // Async delay for 10 seconds
            if ( _comObject != null )
            {
                OnUpdateMetadataChanged( _comObject.updateMetadata );
            }
        }

        public void CheckForUpdate ()
        {
            Logger.LogInformation( "Enter" );

            try
            {
                _comObject.checkForUpdate();
            }
            catch (COMException ex)
            {
                Logger.LogWarning( $"COM call failed: {ex.Message}" );
                // Rethrowing after the warning skips the "Exit" log and passes the failure to the
                // caller.
                throw;
            }

            Logger.LogInformation( "Exit" );
        }

        public void LaunchUI()
        {
            Logger.LogInformation( "Launch UI invoked." );
            ( (SettingsManager) _client.SettingsManager ).LaunchUpdatesUi();
        }

        // Dispose pattern to release COM object
        public void Dispose()
        {
            Dispose ( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// The _disposed flag makes repeated calls return at once. The COM object is released only
        /// on the Dispose() path, not from the finalizer.
        /// </summary>
        protected virtual void Dispose ( bool disposing )
        {
            if ( _disposed )
                return;

            if ( disposing )
            {
                // Release COM object
                if ( Marshal.IsComObject ( _comObject ) ) Marshal.ReleaseComObject ( _comObject );
            }

            _disposed = true;
        }

        // Finalizer to ensure resources are released
        ~UpdateManager()
        {
            Dispose ( false );
        }

        private void OnUpdateMetadataChanged ( byte[] updateMetadata )
        {
            Logger.LogDebug("Enter");

            lock(_allUpdateItems)
            {
                // Clearing first means that empty, malformed or incomplete metadata ends with an
                // empty list and IsAnyUpdateAvailable set to false.
                _allUpdateItems.Clear();
            }

            if ( updateMetadata.Length > 0 )
            {
                Logger.LogInformation( "Updating metadata." );

                try
                {
                    using JsonDocument updateMetaDataDoc = JsonDocument.Parse(updateMetadata);
                    JsonElement root = updateMetaDataDoc.RootElement;

                    // Both keys must be present, but the value of "version" is never read.
                    if ( root.TryGetProperty ( "version", out JsonElement version ) &&
                        root.TryGetProperty ( "updates", out JsonElement updates ) )
                    {
                        Logger.LogInformation("Parsing updates.");

                        lock (_allUpdateItems)
                        {
                            // EnumerateArray throws InvalidOperationException when "updates" is
                            // not an array, and UpdateItem throws on wrongly typed fields. Only
                            // JsonException is caught below, so these exceptions reach the caller.
                            foreach ( var updateItem in updates.EnumerateArray() )
                            {
                                UpdateItem item = new UpdateItem ( updateItem );
                                // Entries without a device name are dropped; for example, three
                                // entries with one lacking deviceName leave a Count of 2.
                                if(!string.IsNullOrEmpty(item.DeviceName ) )
                                {
                                    _allUpdateItems.Add ( item );
                                    Logger.LogInformation ( "Added update item: " + item.DeviceName );
                                }
                            }
                        }
                    }
                    else
                    {
                        Logger.LogWarning("'version' or 'updates' property is missing.");
                    }
                }
                catch (JsonException ex)
                {
                    Logger.LogError($"Error parsing updateMetadata: {ex}" );
                }
            }

            lock (_allUpdateItems)
            {
                IsAnyUpdateAvailable = _allUpdateItems.Count > 0;
            }

            Logger.LogInformation($"IsAnyUpdateAvailableChanged Event Invoked for : {_allUpdateItems.Count} Devices");
            // Raised on every call, even when the flag keeps the same value as before.
            IsAnyUpdateAvailableChanged?.Invoke( IsAnyUpdateAvailable );

            Logger.LogDebug("Exit");
        }
    }
}
