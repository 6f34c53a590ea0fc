/*
 * Defines the JSON shape of a device profile, and of an event that carries that profile plus a
 * timestamp, tag, value and unique id. Newtonsoft.Json writes each property under the short key in
 * its JsonProperty attribute, such as "SN" or "ET". An Event can be filled by copying a Profile
 * through its constructor. ValidateGenericEventSchema checks only those copied profile fields, not
 * the event's own four.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;

namespace Platinum_DirectApi_Sample
{
    public class Event : Profile
    {
        /// <summary>
        /// These constants repeat the JsonProperty keys as literals, so a renamed key has to be
        /// changed in both places to stay consistent.
        /// </summary>
        internal const string _EventTypeTag = "ET";
        internal const string _EventValue = "EV";
        internal const string _EventCreatedUtc = "TS";
        internal const string _EventUniqueId = "EUID";

        /// <summary>
        /// Both constructors leave this at DateTime.MinValue, so the caller must set it; like every
        /// property here, it is hidden from debugger windows.
        /// </summary>
        [JsonProperty("TS")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public DateTime EventCreatedUtc { get; set; }


        [JsonProperty("ET")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string EventTag { get; set; }


        /// <summary>
        /// Typed as object, so any assigned value is serialized as is; on deserialization a JSON
        /// object or array comes back as a JToken, not the original type.
        /// </summary>
        [JsonProperty("EV")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public object EventValue { get; set; }


        [JsonProperty("EUID")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Guid EventUniqueId { get; set; }

        /// <summary>
        /// Leaves strings null and the Guid empty, so ValidateGenericEventSchema returns false
        /// until the profile fields are filled.
        /// </summary>
        public Event()
        {
        }

        /// <summary>
        /// Copies all twelve Profile properties one by one, and a null profile throws
        /// NullReferenceException at the first read. A property added to Profile must be added here
        /// too, or events built this way carry it as null.
        /// </summary>
        public Event(Profile profile)
        {
            this.SerialNumber = profile.SerialNumber;
            this.ServiceTag = profile.ServiceTag;
            this.ApplicationKey = profile.ApplicationKey;
            this.ApplicationVersion = profile.ApplicationVersion;
            this.DeviceApplicationId = profile.DeviceApplicationId;
            this.GeoId = profile.GeoId;
            this.Manufacturer = profile.Manufacturer;
            this.Model = profile.Model;
            this.OSSKU = profile.OSSKU;
            this.OobeDate = profile.OobeDate;
            this.OsLanguage = profile.OsLanguage;
            this.OsVersion = profile.OsVersion;
        }

        /// <summary>
        /// True only when all eleven string profile fields are non-null and non-empty and
        /// DeviceApplicationId is not Guid.Empty, and evaluation stops at the first failure. For
        /// example, a profile whose OobeDate came back null from the registry fails here even with
        /// every hardware field set.
        /// </summary>
        public bool ValidateGenericEventSchema() =>
            !string.IsNullOrEmpty(SerialNumber)
            && !string.IsNullOrEmpty(ServiceTag)
            && !string.IsNullOrEmpty(ApplicationKey)
            && !string.IsNullOrEmpty(ApplicationVersion)
            && DeviceApplicationId != Guid.Empty
            && !string.IsNullOrEmpty(GeoId)
            && !string.IsNullOrEmpty(Manufacturer)
            && !string.IsNullOrEmpty(Model)
            && !string.IsNullOrEmpty(OSSKU)
            && !string.IsNullOrEmpty(OobeDate)
            && !string.IsNullOrEmpty(OsLanguage)
            && !string.IsNullOrEmpty(OsVersion);
    }

    /// <summary>
    /// Device and application identity fields, each serialized under its short key, for example
    /// SerialNumber as "SN" and Model as "PN".
    /// </summary>
    public class Profile
    {
        #region Container Constants
        internal const string _SerialNumber = "SN";
        internal const string _ServiceTag = "ST";
        internal const string _Manufacturer = "MFR";
        internal const string _Model = "PN";
        internal const string _OobeDate = "OCD";
        internal const string _OsSku = "OSSku";
        internal const string _GeoId = "GeoId";
        internal const string _OsVersion = "OSVer";
        internal const string _OsLanguage = "LC";
        internal const string _ApplicationKey = "AppKey";
        internal const string _DeviceApplicationId = "DAID";
        internal const string _SchemaVersion = "SV";
        internal const string _ApplicationVersionId = "AppVersion";
        #endregion

        [JsonProperty("SN")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string SerialNumber { get; set; }

        [JsonProperty("ST")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string ServiceTag { get; set; }

        [JsonProperty("MFR")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string Manufacturer { get; set; }

        [JsonProperty("PN")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string Model { get; set; }

        [JsonProperty("GeoId")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string GeoId { get; set; }

        [JsonProperty("OSVer")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string OsVersion { get; set; }

        [JsonProperty("OSSku")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string OSSKU { get; set; }

        [JsonProperty("LC")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string OsLanguage { get; set; }

        [JsonProperty("OCD")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string OobeDate { get; set; }

        [JsonProperty("AppKey")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string ApplicationKey { get; set; }

        /// <summary>
        /// A Guid rather than a string, so an unset value still serializes, as Guid.Empty, instead
        /// of being null.
        /// </summary>
        [JsonProperty("DAID")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Guid DeviceApplicationId { get; set; }

        [JsonProperty("AppVersion")]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public string ApplicationVersion { get; set; }
    }
}
