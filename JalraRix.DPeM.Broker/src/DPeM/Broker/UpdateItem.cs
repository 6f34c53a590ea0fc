/*
 * Builds one update record from a JSON object; UpdateManager creates one for each element of the
 * metadata's "updates" array. The constructor probes each known key with TryGetProperty and copies
 * the value into a backing field or a get-only auto-property. A missing key leaves the default: an
 * empty string, zero, or Low severity. Numbers are cast straight to the enums without range
 * checks, so an unlisted number becomes an undefined enum value. After all keys are read, the
 * update type chooses the Description.
 */
using PelneVio.Common;
using PelneVio.Common.Enums;
using System;
using System.Text;
using System.Text.Json;

namespace JalraRix.DPeM.Broker
{
    /// <summary>
    /// Values live either in private fields behind expression-bodied properties or in get-only
    /// auto-properties assigned in the constructor, and none of them can change once construction
    /// ends.
    /// </summary>
    internal class UpdateItem : IUpdateItem
    {
        public UpdateType        Type                => _type;
        public string            CurrentVersion      => _currentVersion;
        public string            NewVersion          => _newVersion;
        public string            DeviceId            => _deviceId;
        public int               DeviceIndex         => _deviceIndex;
        public string            DeviceModelNumber   => _deviceModelNumber;
        public string            DeviceName          => _deviceName;
        public string            DevicePath          => _devicePath;
        public DeviceType        DeviceType          => _deviceType;

        /// <summary>
        /// The spelling "frimwareUpdatePath" is kept deliberately, because the JSON key read in the
        /// constructor must match it character for character.
        /// </summary>
        public int             FrimwareUpdatePath    { get; } = 0;
        public string             InstallPath {get; } = string.Empty;
        
        public int               InstanceId    => _instanceId;
        public int               Priority              => _priority;
        public string            ServerPath { get; } = string.Empty;
        public string            SupplierID { get; } = string.Empty;
        public UpdateSeverity    Severity { get; } = UpdateSeverity.Low;
        public string            SHA256 { get; } = string.Empty;
        public string            Thumbprint { get; } = string.Empty;

        public string            Description          { get; } = string.Empty;

        public UpdateItem ( JsonElement jsonObject )
        {
            PelneVio.Common.Logger.LogDebug( "Enter" );
            // TryGetProperty matches names case-sensitively, so a key spelled "UpdateType" is not
            // found and Type keeps its default of 0. GetInt32 throws InvalidOperationException for
            // a non-number value and FormatException for a number that does not fit an int.
            if ( jsonObject.TryGetProperty( "updateType", out JsonElement updateTypeElement ) )
            {
                _type = (UpdateType)updateTypeElement.GetInt32();
            }

            if ( jsonObject.TryGetProperty( "currentVersion", out JsonElement currentVersionElement) )
            {
                // GetString returns null for a JSON null, which becomes an empty string. A value
                // of another kind, such as a number, throws InvalidOperationException instead.
                _currentVersion = currentVersionElement.GetString() ?? string.Empty;
            }

            if ( jsonObject.TryGetProperty( "newVersion", out JsonElement newVersionElement ) )
            {
                _newVersion = newVersionElement.GetString() ?? string.Empty;
            }

            if ( jsonObject.TryGetProperty( "deviceId" , out JsonElement deviceIdElement ) )
            {
                _deviceId = deviceIdElement.GetString() ?? string.Empty;
            }

            if ( jsonObject.TryGetProperty( "deviceIndex", out JsonElement deviceIndexElement ) )
            {
                _deviceIndex = deviceIndexElement.GetInt32();
            }

            if ( jsonObject.TryGetProperty( "deviceModelNumber", out JsonElement deviceModelNumberElement ) )
            {
                _deviceModelNumber = deviceModelNumberElement.GetString() ?? string.Empty;
            }


            if ( jsonObject.TryGetProperty( "deviceName", out JsonElement deviceNameElement ) )
            {
                _deviceName = deviceNameElement.GetString() ?? string.Empty;
            }

            if ( jsonObject.TryGetProperty( "devicePath", out JsonElement devicePathElement ) )
            {
                _devicePath = devicePathElement.GetString() ?? string.Empty;
            }

            if ( jsonObject.TryGetProperty( "deviceType", out JsonElement deviceTypeElement ) )
            {
                _deviceType = (DeviceType) deviceTypeElement.GetInt32();
            }

            if ( jsonObject.TryGetProperty( "frimwareUpdatePath", out JsonElement frimwareUpdatePathElement ) )
            {
                FrimwareUpdatePath = frimwareUpdatePathElement.GetInt32();
            }

            if ( jsonObject.TryGetProperty( "installPath", out JsonElement installPathElement ) )
            {
                InstallPath = installPathElement.GetString() ?? string.Empty;
            }

            if ( jsonObject.TryGetProperty( "instanceId", out JsonElement instanceIdElement ) )
            {
                _instanceId = instanceIdElement.GetInt32();
            }

            if ( jsonObject.TryGetProperty( "priority", out JsonElement priorityElement ) )
            {
                _priority = priorityElement.GetInt32();
            }

            if ( jsonObject.TryGetProperty( "serverPath", out JsonElement serverPathElement ) )
            {
                ServerPath = serverPathElement.GetString() ?? string.Empty;
            }

            if ( jsonObject.TryGetProperty( "supplierID", out JsonElement supplierIDElement ) )
            {
                SupplierID = supplierIDElement.GetString() ?? string.Empty;
            }

            if ( jsonObject.TryGetProperty( "severity", out JsonElement severityElement ) )
            {
                Severity = (UpdateSeverity) severityElement.GetInt32();
            }

            // Unlike the camel-case keys above, these two keys are looked up with capitals, as
            // "SHA256" and "Thumbprint".
            if ( jsonObject.TryGetProperty( "SHA256", out JsonElement SHA256Elemnt ) )
            {
                SHA256 = SHA256Elemnt.GetString() ?? string.Empty;
            }

            if ( jsonObject.TryGetProperty( "Thumbprint", out JsonElement ThumbprintElement ) )
            {
                Thumbprint = ThumbprintElement.GetString() ?? string.Empty;
            }

            // Set the description based on the type
            if ( Type == UpdateType.Software )
            {
                // Software items get a fixed description that carries no device detail.
                Description = "Software Update";
            }
            else if ( Type == UpdateType.Firmware )
            {
                // Reads deviceName into _deviceName a second time. The description then appends
                // the text of the element from the first read, so a deviceName of "Dock" gives
                // "Firmware UpdateDock".
                if ( jsonObject.TryGetProperty( "deviceName", out JsonElement deviceNameTempElement ) )
                {
                    _deviceName = deviceNameTempElement.GetString() ?? string.Empty;
                }
                Description = "Firmware Update" + deviceNameElement.ToString();
            }
            else
            {
                // Any other type leaves Description empty and returns before the "Exit" debug line
                // is logged.
                return;
            }

            PelneVio.Common.Logger.LogDebug( "Exit" );


        }

        /// <summary>
        /// These defaults are what an item keeps when its key is absent from the JSON; the enum
        /// fields take whatever UpdateType and DeviceType define for 0.
        /// </summary>
        private   UpdateType    _type = 0;
        private   string        _currentVersion = string.Empty,
                                _newVersion = string.Empty,
                                _deviceId = string.Empty,
                                _deviceModelNumber = string.Empty,
                                _deviceName = string.Empty,
                                _devicePath = string.Empty;

        private DeviceType      _deviceType = 0;
        private int             _deviceIndex = 0,
                                _instanceId  = 0,
                                _priority    = 0;
    }
}
