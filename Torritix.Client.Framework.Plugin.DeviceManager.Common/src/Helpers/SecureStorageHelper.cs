/*
 * Saves and loads a device's registration data (agent id, tenant identifiers, key material,
 * certificates, validation flags, server clock offset and service tag) in a single named secure
 * store. Each value is saved under a name built from the server URI, the tenant id and one of the
 * value-name constants. ExistsAsync opens or creates the store on first use, caches its context
 * and removes legacy stores once; the load path and Store call it before touching data. Public
 * methods check their arguments and hand off to private workers, which go through LoadDataAsync or
 * StoreDataAsync and the static converters. Dispose closes the cached context.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Plugin.DeviceManager.Interfaces;
using Torritix.Client.Framework.Plugin.DeviceManager.Interfaces.Exceptions;
using Torritix.Client.Framework.Plugin.SecureStorage.Interfaces;
using Torritix.Client.Framework.Security;
using Torritix.Client.Framework.Security.Interfaces;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Helpers
{
    /// <summary>
    /// One instance owns one open store context for its lifetime, so it should be shared by the
    /// code that reads and writes registration data and disposed when that code is finished.
    /// </summary>
    public class SecureStorageHelper : IDisposable
    {
        /// <summary>
        /// These value names are not unique on their own; CommonFunctionality.UniqueValueName
        /// combines each one with the server URI and tenant id, so each server/tenant pair gets its
        /// own copy of every value.
        /// </summary>
        public const string AgentIdValueName = "AgentId";
        public const string TenantUuidValueName = "TenantUUID";
        public const string TenantPublicKeyValueName = "TenantPublicKey";
        public const string TenantPrivateKeyValueName = "TenantPrivateKey";
        public const string TenantCertificateValueName = "TenantCertificate";
        public const string DeviceValidationValueName = "DeviceValidation";
        public const string RkTpmPublicKeyValueName = "RkTpmPublicKey";
        public const string RkTpmPrivateKeyValueName = "RkTpmPrivateKey";
        /// <summary>
        /// Only the certificate's thumbprint is saved under this name; the certificate itself goes
        /// into the certificate store.
        /// </summary>
        public const string IdentityCertThumbprintValueName = "CertId";
        public const string EkTpmPublicKeyValueName = "EkTpmPublicKey";
        public const string EkEccTpmCertValueName = "EkEccTpmCert";
        public const string EncTpmPublicKeyValueName = "EncTpmPublicKey";
        public const string EncTpmPrivateKeyValueName = "EncTpmPrivateKey";
        public const string ServerDateTimeOffsetValueName = "ServerDateTimeOffset";
        public const string ServerDefinedServiceTagValueName = "ServerDefinedServiceTag";
        /// <summary>
        /// ExistsAsync opens or creates the store under this name, so values saved under a
        /// different store name are not read back.
        /// </summary>
        private const string SecureStorageName = "DeviceRegistration_v2";
        /// <summary>
        /// StoreAsync writes this text when no EK ECC certificate is given, and LoadEkEccCertAsync
        /// returns it unchanged, so callers see this marker and not an empty string for a
        /// registration stored without that certificate.
        /// </summary>
        private const string EkEccEmptyCertValue = "EMPTY";

        private readonly ISecureDataStorageAsync _secureStorage;
        private readonly ILog _log;
        /// <summary>
        /// Stays null until ExistsAsync opens or creates the store; every SetDataAsync,
        /// DataExistsAsync and GetDataAsync call uses this context.
        /// </summary>
        private SecureStoreContext _secureStoreContext;
        private readonly ICertificateStore _x509StoreWrapper;

        /// <summary>
        /// Set once the legacy stores have been deleted, so the cleanup loop in ExistsAsync does
        /// not run a second time.
        /// </summary>
        private bool _cleanedLegacyStores = false;
        /// <summary>
        /// Each store listed here is deleted when found, not migrated, so any values in it are
        /// discarded.
        /// </summary>
        private readonly string[] _legacyStoreNames = ["DeviceRegistration"];
        
        /// <summary>
        /// Each dependency is required; passing null for any of them throws ArgumentNullException
        /// at construction.
        /// </summary>
        public SecureStorageHelper(ISecureDataStorageAsync secureStorage, ILog log, ICertificateStore certificateStore)
        {
            _secureStorage = secureStorage ?? throw new ArgumentNullException("secureStorage");
            _log = log ?? throw new ArgumentNullException("log");
            _x509StoreWrapper = certificateStore ?? throw new ArgumentNullException(nameof(certificateStore));
        }

        /// <summary>
        /// The result depends only on whether the shared store is open or could be opened or
        /// created; serverUri and tenantId do not affect it. It returns true at once when the
        /// context is already cached, and returns false after logging when any step in the try
        /// block throws.
        /// </summary>
        public async Task<bool> ExistsAsync(Uri serverUri, string tenantId)
        {
            if (_secureStoreContext == null)
            {
                try
                {
                    // TPM availability is only logged; the security context below is built with
                    // HardwareSecurityType.Unknown whatever this returns.
                    var tpmAvailable = await _secureStorage.IsHardwareSecurityTypeAvailableAsync(HardwareSecurityType.Tpm).ConfigureAwait(false);
                    _log.Info($"TPM available for secure storage: {tpmAvailable}");

                    // The same security context is passed to the open or create call and to each
                    // legacy store opened for deletion, and it is disposed when the try block
                    // ends.
                    using var safelyDisposed = new SecurityContext(SecurityContextType.Device, EncryptionType.Aes128, HardwareSecurityType.Unknown);

                    // An existing store is opened and a missing one is created, so on success
                    // _secureStoreContext is non-null and later calls skip this whole block.
                    if (await _secureStorage.StoreExistsAsync(SecureStorageName).ConfigureAwait(false))
                    {
                        _log.Info("Opening secure storage file");
                        _secureStoreContext = await _secureStorage.OpenStoreAsync(SecureStorageName, securityContext: safelyDisposed).ConfigureAwait(false);
                    }
                    else
                    {
                        _log.Info("Creating secure storage file");
                        _secureStoreContext = await _secureStorage.CreateStoreAsync(SecureStorageName, securityContext: safelyDisposed).ConfigureAwait(false);
                    }

                    if (!_cleanedLegacyStores)
                    {
                        _log.Info("Cleaning up legacy secure storage files");
                        // DeleteStoreAsync needs an open context, so each legacy store is first
                        // opened with the shared security context and then deleted.
                        foreach (string legacyStoreName in _legacyStoreNames)
                        {
                            var storeExists = await _secureStorage.StoreExistsAsync(legacyStoreName).ConfigureAwait(false);
                            if (storeExists)
                            {
                                SecureStoreContext secureStoreContext = await _secureStorage.OpenStoreAsync(legacyStoreName, null, safelyDisposed).ConfigureAwait(false);

                                await _secureStorage.DeleteStoreAsync(secureStoreContext).ConfigureAwait(false);
                            }
                        }

                        _log.Info("Cleaned up legacy secure storage files");
                        _cleanedLegacyStores = true;
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("Failed to initialize secure storage: " + ex.Message);
                    return false;
                }
            }

            // Reached both right after a successful open or create and on any later call where the
            // context was already cached.
            return true;
        }

        #region Load

        /// <summary>
        /// The public Load wrappers are not async, so a null serverUri or a blank tenantId throws
        /// straight away at the call, not inside the returned task.
        /// </summary>
        public Task<Guid> LoadAgentId(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadAgentIdAsync(serverUri, tenantId);
        }

        /// <summary>
        /// Returns the tenant UUID saved by Store, not the tenantId passed in, or an empty string
        /// when none is stored.
        /// </summary>
        public Task<string> LoadTenantId(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadTenantIdAsync(serverUri, tenantId);
        }

        public Task<string> LoadEkEccCert(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadEkEccCertAsync(serverUri, tenantId);
        }


        /// <summary>
        /// The returned task yields null when no public key is stored, and the same holds for the
        /// other key loaders that go through LoadKeyAsync.
        /// </summary>
        public Task<SecureByteArray> LoadTenantPublicKey(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadKeyAsync(serverUri, tenantId, TenantPublicKeyValueName);
        }

        public Task<SecureByteArray> LoadTenantPrivateKey(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadKeyAsync(serverUri, tenantId, TenantPrivateKeyValueName);
        }

        /// <summary>
        /// Yields an empty collection, never null, when nothing is stored or the stored text cannot
        /// be parsed.
        /// </summary>
        public Task<X509Certificate2Collection> LoadTenantCertificate(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadTenantCertificateAsync(serverUri, tenantId);
        }

        /// <summary>
        /// Yields null when no thumbprint is stored or when no certificate in the certificate store
        /// matches it.
        /// </summary>
        public Task<X509Certificate2> LoadIdentityCertificate(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadIdentityCertificateAsync(serverUri, tenantId);
        }

        /// <summary>
        /// Yields DeviceValidations.None when no flags are stored.
        /// </summary>
        public Task<DeviceValidations> LoadDeviceValidations(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadDeviceValidationsAsync(serverUri, tenantId);
        }

        /// <summary>
        /// Yields the stored key, or a one-byte zero array when Store was called without the full
        /// set of TPM keys (see StoreAsync).
        /// </summary>
        public Task<SecureByteArray> LoadRegistrationPublicKey(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadKeyAsync(serverUri, tenantId, RkTpmPublicKeyValueName);
        }

        public Task<SecureByteArray> LoadRegistrationPrivateKey(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadKeyAsync(serverUri, tenantId, RkTpmPrivateKeyValueName);
        }

        public Task<SecureByteArray> LoadEkPublicKey(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadKeyAsync(serverUri, tenantId, EkTpmPublicKeyValueName);
        }

        /// <summary>
        /// Decodes the stored bytes as ASCII. It yields the EkEccEmptyCertValue marker for a
        /// registration stored without a certificate and an empty string only when nothing is
        /// stored at all; unlike the wrappers above, it runs no argument checks first.
        /// </summary>
        public async Task<string> LoadEkEccCertAsync(Uri serverUri, string tenantId)
        {
            string EkCert = string.Empty;
            var data = await LoadDataAsync(serverUri, tenantId, EkEccTpmCertValueName).ConfigureAwait(false);
            if (data != null)
            {
                EkCert = System.Text.Encoding.ASCII.GetString(data);
            }

            return EkCert;
        }

        public Task<SecureByteArray> LoadEncryptionPublicKey(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadKeyAsync(serverUri, tenantId, EncTpmPublicKeyValueName);
        }

        public Task<SecureByteArray> LoadEncryptionPrivateKey(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadKeyAsync(serverUri, tenantId, EncTpmPrivateKeyValueName);
        }

        /// <summary>
        /// Yields TimeSpan.Zero when no offset is stored, which cannot be told apart from a stored
        /// offset of zero.
        /// </summary>
        public Task<TimeSpan> LoadServerDateTimeOffset(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadServerDateTimeOffsetAsync(serverUri, tenantId);
        }

        public Task<string> LoadServerDefinedServiceTag(Uri serverUri, string tenantId)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }

            return LoadServerDefinedServiceTagAsync(serverUri, tenantId);
        }

        /// <summary>
        /// A null or whitespace tag is saved as an empty string, so Encoding.ASCII.GetBytes always
        /// gets a non-null value.
        /// </summary>
        public Task StoreServerDefinedServiceTag(Uri serverUri, string tenantId, string serviceTag)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }
            var tag = string.IsNullOrWhiteSpace(serviceTag) ? string.Empty : serviceTag;

            // This path goes straight to StoreDataAsync without calling ExistsAsync, so the store
            // must already have been opened by an earlier load, Store or ExistsAsync call on this
            // instance.
            return StoreServerDefinedServiceTagAsync(serverUri, tenantId, tag);
        }


        #endregion Load

        #region Store

        /// <summary>
        /// Only the identity certificate, agent id, tenant UUID, both tenant keys and the tenant
        /// certificate collection are required; device validations, the TPM keys, the EK ECC
        /// certificate and the offset may be left out or defaulted. The returned task yields false
        /// when the store cannot be opened.
        /// </summary>
        public Task<bool> Store(
            Uri serverUri,
            string tenantId,
            X509Certificate2 identityCert,
            Guid agentId,
            string tenantUUID,
            SecureByteArray tenantPublicKey,
            SecureByteArray tenantPrivateKey,
            X509Certificate2Collection tenantCertificate,
            DeviceValidations deviceValidations,
            SecureByteArray rkTpmPublicKey,
            SecureByteArray rkTpmPrivateKey,
            SecureByteArray ekTpmPublicKey,
            SecureByteArray encTpmPublicKey,
            SecureByteArray encTpmPrivateKey,
            string ekEccTpmCert,
            TimeSpan serverDateTimeOffset)
        {
            if (serverUri == null) { throw new ArgumentNullException(nameof(serverUri)); }
            if (string.IsNullOrWhiteSpace(tenantId)) { throw new ArgumentNullException(nameof(tenantId)); }
            if (identityCert == null) { throw new ArgumentNullException(nameof(identityCert)); }
            // Guid.Empty is rejected because LoadAgentIdAsync uses that same value to mean no
            // agent id is stored.
            if (agentId == Guid.Empty) { throw new ArgumentNullException(nameof(agentId)); }
            if (string.IsNullOrWhiteSpace(tenantUUID)) { throw new ArgumentNullException(nameof(tenantUUID)); }
            // A tenant key must decrypt to at least one byte; a key whose decrypted data is null
            // or empty is rejected like a null key.
            if (tenantPublicKey == null || tenantPublicKey.ToDecryptedBytes().Data == null || tenantPublicKey.ToDecryptedBytes().Data.Length == 0) { throw new ArgumentNullException(nameof(tenantPublicKey)); }
            if (tenantPrivateKey == null || tenantPrivateKey.ToDecryptedBytes().Data == null || tenantPrivateKey.ToDecryptedBytes().Data.Length == 0) { throw new ArgumentNullException(nameof(tenantPrivateKey)); }
            if (tenantCertificate == null) { throw new ArgumentNullException(nameof(tenantCertificate)); }

            return StoreAsync(
                serverUri,
                tenantId,
                identityCert,
                agentId,
                tenantUUID,
                tenantPublicKey,
                tenantPrivateKey,
                tenantCertificate,
                deviceValidations,
                rkTpmPublicKey,
                rkTpmPrivateKey,
                ekTpmPublicKey,
                encTpmPublicKey,
                encTpmPrivateKey,
                ekEccTpmCert,
                serverDateTimeOffset);
        }

        #endregion Store

        #region Convert

        internal static byte[] FromIdentityCertificate(X509Certificate2 identityCert)
        {
            // Only the thumbprint is saved, as ASCII bytes; LoadIdentityCertificateAsync later
            // looks the certificate up by this thumbprint.
            return Encoding.ASCII.GetBytes(identityCert.GetThumbprint());
        }

        internal static Guid ToAgentId(byte[] data)
        {
            // The Guid constructor needs exactly 16 bytes and throws ArgumentException otherwise;
            // the bytes come from FromAgentId, so ToByteArray and this constructor round-trip the
            // value.
            return new Guid(data);
        }

        internal static byte[] FromAgentId(Guid agentId)
        {
            return agentId.ToByteArray();
        }

        internal static DeviceValidations ToDeviceValidations(byte[] data)
        {
            // Reads the first four bytes as an int in machine byte order and throws on a shorter
            // array; for example, flags value 5 stored on a little-endian machine as 05 00 00 00
            // reads back as 5.
            return (DeviceValidations)BitConverter.ToInt32(data, 0);
        }

        internal static TimeSpan ToTimeSpan(byte[] data)
        {
            // The eight bytes are the Ticks written by FromTimeSpan; for example, a one-second
            // offset is 10,000,000 ticks and reads back as TimeSpan.FromSeconds(1).
            return new TimeSpan(BitConverter.ToInt64(data, 0));
        }

        internal static byte[] FromDeviceValidations(DeviceValidations deviceValidations)
        {
            return BitConverter.GetBytes((int)deviceValidations);
        }

        internal static byte[] FromTimeSpan(TimeSpan timeSpan)
        {
            return BitConverter.GetBytes(timeSpan.Ticks);
        }

        /// <summary>
        /// Joins the Base64 of each certificate's raw data with commas; for example, two
        /// certificates whose Base64 forms are A and B become "A,B". The Base64 alphabet has no
        /// comma, so ToTenantCertificate can split on it. An empty collection gives an empty byte
        /// array.
        /// </summary>
        internal static byte[] FromTenantCertificate(X509Certificate2Collection tenantCertificate)
        {
            if (tenantCertificate == null) { throw new ArgumentNullException(nameof(tenantCertificate)); }
            var certString = new StringBuilder();
            bool first = true;
            foreach (var cert in tenantCertificate)
            {
                // The comma goes before every certificate except the first, so the text has no
                // leading or trailing separator.
                if (first == false)
                {
                    certString.Append(',');
                }
                first = false;
                certString.Append(Convert.ToBase64String(cert.GetRawCertData()));
            }

            return Encoding.ASCII.GetBytes(certString.ToString());
        }

        /// <summary>
        /// Reverses FromTenantCertificate. Null data or an empty string gives an empty collection,
        /// and any Base64 or certificate parse error is logged when a log is given and also gives
        /// an empty collection.
        /// </summary>
        internal static X509Certificate2Collection ToTenantCertificate(byte[] data, ILog log)
        {
            X509Certificate2Collection tenantCertificate = new X509Certificate2Collection();
            try
            {
                if (data != null)
                {
                    var certString = Encoding.ASCII.GetString(data);
                    if (!string.IsNullOrEmpty(certString))
                    {
                        // Each comma-separated part is decoded and parsed on its own, so one bad
                        // part makes the whole result empty through the catch block below.
                        foreach (var certBase64 in certString.Split(','))
                        {
                            var cert = new X509Certificate2(Convert.FromBase64String(certBase64));
                            tenantCertificate.Add(cert);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log?.Error($"Encountered exception while processing tenant certificate: {ex.Message}, {ex.HResult}");

                // Certificates parsed before the failure are disposed so they are not left open,
                // and then the collection is replaced with an empty one.
                foreach (var cert in tenantCertificate)
                {
                    cert.Dispose();
                }

                tenantCertificate = new X509Certificate2Collection();
            }

            return tenantCertificate;
        }

        #endregion Convert

        #region WorkerLoad

        /// <summary>
        /// Wraps the raw bytes in a SecureByteArray, or returns null when LoadDataAsync found
        /// nothing, so callers must check the result for null.
        /// </summary>
        private async Task<SecureByteArray> LoadKeyAsync(Uri serverUri, string tenantId, string keyValueName)
        {
            SecureByteArray array = null;
            var tpr = await LoadDataAsync(serverUri, tenantId, keyValueName).ConfigureAwait(false);
            if (tpr != null)
            {
                array = new SecureByteArray(tpr);
            }
            return array;
        }


        /// <summary>
        /// The shared read path for every loader. It opens the store through ExistsAsync, then
        /// reads the value under its server/tenant-specific name. A store that cannot be opened, a
        /// missing value and a StoreDataNotFoundException all give null; any other exception from
        /// the storage calls reaches the caller.
        /// </summary>
        private async Task<byte[]> LoadDataAsync(Uri serverUri, string tenantId, string name)
        {
            byte[] data = null;

            if (await ExistsAsync(serverUri, tenantId).ConfigureAwait(false))
            {
                try
                {
                    var uniqueName = CommonFunctionality.UniqueValueName(serverUri, tenantId, name);
                    // Checking DataExistsAsync first means a missing value is logged as a warning
                    // and gives null, without relying on GetDataAsync to throw.
                    if (await _secureStorage.DataExistsAsync(_secureStoreContext, uniqueName).ConfigureAwait(false))
                    {
                        _log.Trace("Loading " + name + " under " + uniqueName);
                        using (var secureDataInfo = await _secureStorage.GetDataAsync(
                            _secureStoreContext,
                            uniqueName)
                            .ConfigureAwait(false))
                        {
                            // The byte array is taken from the result before the using block
                            // disposes the SecureDataInfo wrapper.
                            data = secureDataInfo.Bytes.Data;
                        }
                    }
                    else
                    {
                        _log.Warning("No stored data for " + name + " under " + uniqueName);
                    }
                }
                catch (StoreDataNotFoundException)
                {
                    _log.Warning("LoadKeyAsync - Attempted to load " + name + " but data did not exist");
                }
            }
            else
            {
                _log.Error("LoadKeyAsync - Attempted to load " + name + " but file did not exist");
            }

            return data;
        }

        private async Task<System.Guid> LoadAgentIdAsync(Uri serverUri, string tenantId)
        {
            // Guid.Empty is returned when nothing is stored, and Store never writes that value.
            Guid agentId = Guid.Empty;
            var data = await LoadDataAsync(serverUri, tenantId, AgentIdValueName).ConfigureAwait(false);
            if (data != null)
            {
                agentId = ToAgentId(data);
            }

            return agentId;
        }

        private async Task<string> LoadTenantIdAsync(Uri serverUri, string tenantId)
        {
            string tenantUuid = string.Empty;
            var data = await LoadDataAsync(serverUri, tenantId, TenantUuidValueName).ConfigureAwait(false);
            if (data != null)
            {
                tenantUuid = Encoding.ASCII.GetString(data);
            }

            return tenantUuid;
        }

        private async Task<X509Certificate2Collection> LoadTenantCertificateAsync(Uri serverUri, string tenantId)
        {
            // ToTenantCertificate handles null data itself, so no null check is needed here.
            return ToTenantCertificate(await LoadDataAsync(serverUri, tenantId, TenantCertificateValueName).ConfigureAwait(false), _log);
        }

        private async Task<X509Certificate2> LoadIdentityCertificateAsync(Uri serverUri, string tenantId)
        {
            X509Certificate2 cert = null;
            var data = await LoadDataAsync(serverUri, tenantId, IdentityCertThumbprintValueName).ConfigureAwait(false);

            if (data == null) return cert;

            string thumbprint = Encoding.ASCII.GetString(data);

            // Thumbprints are compared ignoring case, so a stored thumbprint matches a certificate
            // whatever letter case GetThumbprint returns.
            if (!_x509StoreWrapper.TryGet(match: (X509Certificate2 x) => thumbprint.Equals(x.GetThumbprint(), StringComparison.InvariantCultureIgnoreCase), out cert))
            {
                // On a miss, cert is left as TryGet set it and is returned after the error is
                // logged.
                _log.Error("Invalid thumbprint found: " + thumbprint);
            }

            return cert;
        }

        private async Task<DeviceValidations> LoadDeviceValidationsAsync(Uri serverUri, string tenantId)
        {
            DeviceValidations deviceValidations = DeviceValidations.None;
            var data = await LoadDataAsync(serverUri, tenantId, DeviceValidationValueName).ConfigureAwait(false);
            if (data != null)
            {
                deviceValidations = ToDeviceValidations(data);
            }
            // Logs the final value, including None when nothing was stored.
            _log.Trace($"Loading device validation flags: {deviceValidations}");
            return deviceValidations;
        }

        private async Task<TimeSpan> LoadServerDateTimeOffsetAsync(Uri serverUri, string tenantId)
        {
            TimeSpan timeSpan = TimeSpan.Zero;
            var data = await LoadDataAsync(serverUri, tenantId, ServerDateTimeOffsetValueName).ConfigureAwait(false);
            if (data != null)
            {
                timeSpan = ToTimeSpan(data);
            }
            return timeSpan;
        }

        private async Task<string> LoadServerDefinedServiceTagAsync(Uri serverUri, string tenantId)
        {
            string serviceTag = string.Empty;
            var data = await LoadDataAsync(serverUri, tenantId, ServerDefinedServiceTagValueName).ConfigureAwait(false);
            if (data != null)
            {
                serviceTag = System.Text.Encoding.ASCII.GetString(data);
            }
            return serviceTag;
        }

        #endregion WorkerLoad

        #region WorkerStore

        /// <summary>
        /// Writes every value in a fixed order, blocking on each write before starting the next. A
        /// failed write stops the sequence: its RegistrationStoreException comes out of Wait
        /// wrapped in an AggregateException, and values already written stay in the store. When the
        /// store cannot be opened nothing is written and false is returned.
        /// </summary>
        private async Task<bool> StoreAsync(
            Uri serverUri,
            string tenantId,
            X509Certificate2 identityCert,
            Guid agentId,
            string tenantUUID,
            SecureByteArray tenantPublicKey,
            SecureByteArray tenantPrivateKey,
            X509Certificate2Collection tenantCertificate,
            DeviceValidations deviceValidations,
            SecureByteArray rkTpmPublicKey,
            SecureByteArray rkTpmPrivateKey,
            SecureByteArray ekTpmPublicKey,
            SecureByteArray encTpmPublicKey,
            SecureByteArray encTpmPrivateKey,
            string EkEccTpmCert,
            TimeSpan serverDateTimeOffset)
        {
            if (await ExistsAsync(serverUri, tenantId).ConfigureAwait(false))
            {
                // The identity certificate is handled first, which also adds it to the certificate
                // store before any other value is saved.
                StoreIdentityCertificate(serverUri, tenantId, identityCert)
                    .Wait();

                StoreTenantUuid(serverUri, tenantId, tenantUUID)
                    .Wait();

                StoreTenantPublicKey(serverUri, tenantId, tenantPublicKey)
                    .Wait();

                StoreTenantPrivateKey(serverUri, tenantId, tenantPrivateKey)
                    .Wait();

                StoreTenantCertificate(serverUri, tenantId, tenantCertificate)
                    .Wait();

                StoreDeviceValidations(serverUri, tenantId, deviceValidations)
                    .Wait();

                // If any one of the five TPM keys is missing, all five are replaced by the same
                // placeholder, so a registration never mixes real keys with placeholders.
                if (rkTpmPublicKey == null || rkTpmPrivateKey == null || ekTpmPublicKey == null ||
                    encTpmPublicKey == null || encTpmPrivateKey == null)
                {
                    // The placeholder is a single zero byte, so the matching loaders later return
                    // a one-byte array, not null. It is disposed only after all five writes have
                    // finished.
                    using (var emptyData = new SecureByteArray(new byte[1]))
                    {
                        StoreRegistrationPublicKey(serverUri, tenantId, emptyData)
                            .Wait();

                        StoreRegistrationPrivateKey(serverUri, tenantId, emptyData)
                            .Wait();

                        StoreEkPublicKey(serverUri, tenantId, emptyData)
                            .Wait();

                        StoreEncryptionPublicKey(serverUri, tenantId, emptyData)
                            .Wait();

                        StoreEncryptionPrivateKey(serverUri, tenantId, emptyData)
                            .Wait();
                    }
                }
                else
                {
                    StoreRegistrationPublicKey(serverUri, tenantId, rkTpmPublicKey)
                        .Wait();

                    StoreRegistrationPrivateKey(serverUri, tenantId, rkTpmPrivateKey)
                        .Wait();

                    StoreEkPublicKey(serverUri, tenantId, ekTpmPublicKey)
                        .Wait();

                    StoreEncryptionPublicKey(serverUri, tenantId, encTpmPublicKey)
                        .Wait();

                    StoreEncryptionPrivateKey(serverUri, tenantId, encTpmPrivateKey)
                        .Wait();
                }

                // The agent id is written after all key material, so a run that fails at an
                // earlier write does not save it.
                StoreAgentId(serverUri, tenantId, agentId)
                    .Wait();
                // A missing or whitespace certificate is saved as the EkEccEmptyCertValue marker,
                // so this value is always written.
                string EkData = EkEccEmptyCertValue;
                if (!string.IsNullOrWhiteSpace(EkEccTpmCert))
                {
                    EkData = EkEccTpmCert;
                }
                StoreEkEccCert(serverUri, tenantId, EkData)
                    .Wait();

                StoreServerDateTimeOffset(serverUri, tenantId, serverDateTimeOffset)
                    .Wait();

                // Reached only when every write above has finished without throwing.
                _log.Info($"{nameof(this.Store)} - Registration succeeded with {nameof(agentId)} {agentId}");

                return true;
            }
            // Reached when ExistsAsync could not open or create the store; nothing has been
            // written.
            _log.Error("Store - Data file does not exist");
            return false;
        }

        private Task StoreIdentityCertificate(Uri serverUri, string tenantId, X509Certificate2 identityCert)
        {
            // The certificate is added to the certificate store before its thumbprint is saved, so
            // it stays in that store even if the save that follows fails.
            _x509StoreWrapper.Add(identityCert);
            
            return StoreDataAsync(serverUri, tenantId, IdentityCertThumbprintValueName, FromIdentityCertificate(identityCert), RegistrationStoreFailure.IdentityCertificate);
        }

        private Task StoreAgentId(Uri serverUri, string tenantId, Guid agentId)
        {
            return StoreDataAsync(serverUri, tenantId, AgentIdValueName, FromAgentId(agentId), RegistrationStoreFailure.AgentId);
        }

        private Task StoreTenantUuid(Uri serverUri, string tenantId, string tenantUuid)
        {
            // The tenant UUID is saved as ASCII bytes, and LoadTenantIdAsync decodes it the same
            // way.
            return StoreDataAsync(serverUri, tenantId, TenantUuidValueName, Encoding.ASCII.GetBytes(tenantUuid), RegistrationStoreFailure.TenantId);
        }

        private Task StoreTenantPublicKey(Uri serverUri, string tenantId, SecureByteArray tenantPublicKey)
        {
            // The key is saved in decrypted form; protecting it at rest is left to the secure
            // storage.
            return StoreDataAsync(serverUri, tenantId, TenantPublicKeyValueName, tenantPublicKey.ToDecryptedBytes().Data, RegistrationStoreFailure.TenantPublicKey);
        }

        private Task StoreTenantPrivateKey(Uri serverUri, string tenantId, SecureByteArray tenantPrivateKey)
        {
            return StoreDataAsync(serverUri, tenantId, TenantPrivateKeyValueName, tenantPrivateKey.ToDecryptedBytes().Data, RegistrationStoreFailure.TenantPrivateKey);
        }

        private Task StoreTenantCertificate(Uri serverUri, string tenantId, X509Certificate2Collection tenantCertificate)
        {
            // Uses the comma-joined Base64 form from FromTenantCertificate, which
            // ToTenantCertificate parses on load.
            return StoreDataAsync(serverUri, tenantId, TenantCertificateValueName, FromTenantCertificate(tenantCertificate), RegistrationStoreFailure.TenantCertificate);
        }

        private Task StoreDeviceValidations(Uri serverUri, string tenantId, DeviceValidations deviceValidations)
        {
            _log.Trace($"Storing device validation flags: {deviceValidations}");
            return StoreDataAsync(serverUri, tenantId, DeviceValidationValueName, FromDeviceValidations(deviceValidations), RegistrationStoreFailure.DeviceValidation);
        }

        private Task StoreRegistrationPublicKey(Uri serverUri, string tenantId, SecureByteArray registrationPublicKey)
        {
            return StoreDataAsync(serverUri, tenantId, RkTpmPublicKeyValueName, registrationPublicKey.ToDecryptedBytes().Data, RegistrationStoreFailure.RegistrationPublicKey);
        }

        private Task StoreRegistrationPrivateKey(Uri serverUri, string tenantId, SecureByteArray registrationPrivateKey)
        {
            return StoreDataAsync(serverUri, tenantId, RkTpmPrivateKeyValueName, registrationPrivateKey.ToDecryptedBytes().Data, RegistrationStoreFailure.RegistrationPrivateKey);
        }

        private Task StoreEkPublicKey(Uri serverUri, string tenantId, SecureByteArray ekPublicKey)
        {
            return StoreDataAsync(serverUri, tenantId, EkTpmPublicKeyValueName, ekPublicKey.ToDecryptedBytes().Data, RegistrationStoreFailure.EkPublicKey);
        }

        private Task StoreEkEccCert(Uri serverUri, string tenantId, string ekEccCert)
        {
            return StoreDataAsync(serverUri, tenantId, EkEccTpmCertValueName, Encoding.ASCII.GetBytes(ekEccCert), RegistrationStoreFailure.EkCert);
        }

        private Task StoreEncryptionPublicKey(Uri serverUri, string tenantId, SecureByteArray encryptionPublicKey)
        {
            return StoreDataAsync(serverUri, tenantId, EncTpmPublicKeyValueName, encryptionPublicKey.ToDecryptedBytes().Data, RegistrationStoreFailure.EncryptionPublicKey);
        }

        private Task StoreEncryptionPrivateKey(Uri serverUri, string tenantId, SecureByteArray encryptionPrivateKey)
        {
            return StoreDataAsync(serverUri, tenantId, EncTpmPrivateKeyValueName, encryptionPrivateKey.ToDecryptedBytes().Data, RegistrationStoreFailure.EncryptionPrivateKey);
        }

        private Task StoreServerDateTimeOffset(Uri serverUri, string tenantId, TimeSpan serverDateTimeOffset)
        {
            return StoreDataAsync(serverUri, tenantId, ServerDateTimeOffsetValueName, FromTimeSpan(serverDateTimeOffset), RegistrationStoreFailure.ServerDateTimeOffset);
        }

        private Task StoreServerDefinedServiceTagAsync(Uri serverUri, string tenantId, string serviceTag)
        {
            return StoreDataAsync(serverUri, tenantId, ServerDefinedServiceTagValueName, Encoding.ASCII.GetBytes(serviceTag), RegistrationStoreFailure.ServiceTag);
        }

        /// <summary>
        /// The shared write path. It builds the same server/tenant-specific name as LoadDataAsync,
        /// writes through the cached context without opening the store itself, and turns any
        /// failure into a RegistrationStoreException whose code is the given
        /// RegistrationStoreFailure value cast to long.
        /// </summary>
        private async Task StoreDataAsync(Uri serverUri, string tenantId, string name, byte[] data, RegistrationStoreFailure error)
        {
            try
            {
                var uniqueName = CommonFunctionality.UniqueValueName(serverUri, tenantId, name);
                // The SecureDataInfo is disposed only after SetDataAsync has completed.
                using (var data2Store = new SecureDataInfo(uniqueName, data))
                {
                    _log.Trace("Saving " + name + " under " + uniqueName);
                    await _secureStorage.SetDataAsync(_secureStoreContext,
                        data2Store)
                        .ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // The original exception is logged and kept as the inner exception, so the caller
                // gets both the failure code and the cause.
                _log.Error(ex, $"Store - Error handling {name}");
                throw new RegistrationStoreException($"Error handling {name}", (long)error, ex);
            }
        }

        #endregion WorkerStore

        #region IDisposable Support

        /// <summary>
        /// Makes Dispose a no-op after the first call.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Closes the cached store context when one was opened; if ExistsAsync never succeeded
        /// there is no context, so there is nothing to close.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (null != _secureStorage && null != _secureStoreContext)
                    {
                        _secureStorage.CloseStoreAsync(_secureStoreContext);
                    }
                }
                disposedValue = true;
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            // There is no finalizer in this class, so this call only follows the standard dispose
            // pattern for subclasses that might add one.
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support
    }
}
