using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Torritix.TechHub.Common;
using Torritix.TechHub.Metadata.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Analytics.Common
{
    /// <summary>
    /// A client's request to be alerted when a datatype item changes, optionally with typed alert
    /// parameters and a limited active duration.
    /// </summary>
    public class AlertSubscription : IEquatable<AlertSubscription>
    {
        private TimeSpan _duration;

        public DatatypeItemSelector DatatypeItemSelector { get; }

        [JsonIgnore]
        public IAlertParameters? Parameters { get; }

        public string? ParametersString { get; init; }

        public TimeSpan Duration
        {
            get { return _duration; }
            set
            {
                // -1 indicates infinity check
                if (value != Timeout.InfiniteTimeSpan && value <= TimeSpan.Zero)
                {
                    throw new ArgumentOutOfRangeException("_duration must be strictly positive.");
                }

                _duration = value;
            }
        }

        internal ClientAppId? ClientAppId { get; }

        public DatatypeId DatatypeId { get; }

        public ItemId ItemId { get; }

        public DateTimeOffset Received { get; }

        /// <summary>
        /// Used for deserialization: unlike the public constructors, it does not reject an unknown
        /// datatype, and DatatypeItemSelector is left unset.
        /// </summary>
        [JsonConstructor]
        internal AlertSubscription(
            ClientAppId? clientAppId, DatatypeId datatypeId, ItemId? itemId, string? parametersString,
            DateTimeOffset received, TimeSpan duration)
        {
            ArgumentNullException.ThrowIfNull(datatypeId, nameof(datatypeId));

            ClientAppId = clientAppId;
            DatatypeId = datatypeId;
            // A missing item id means the subscription covers every item of the datatype.
            ItemId = itemId ?? ItemId.All;
            ParametersString = parametersString;

            // Parameters are rebuilt from the JSON string; if the datatype has no alert metadata
            // or the string is blank, Parameters stays null while ParametersString is kept.
            Parameters = ConvertStringToParams(datatypeId, parametersString);

            Received = received;
            // A zero duration is stored as Timeout.InfiniteTimeSpan, so Duration never holds zero
            // and the setter accepts it.
            Duration = duration == TimeSpan.Zero ? Timeout.InfiniteTimeSpan : duration;
        }

        /// <summary>
        /// Creates a new instance of the AlertSubscription object that stores the datatype’s id and an id for a single datatype item that the client app wants to be notified whenever it changes.
        /// </summary>
        /// <param name="datatypeItemSelector">The datatype and item to monitor.</param>
        /// <param name="duration">How long the alert will be active. 0 or negative time span signifies an infinite alert subscription (default: 00:00).</param>
        public AlertSubscription(DatatypeItemSelector datatypeItemSelector, TimeSpan duration = default)
            : this(datatypeItemSelector, null, duration)
        { }

        /// <summary>
        /// Creates a new instance of the AlertSubscription object that stores the datatype’s id and an id for a single datatype item that the client app wants to be notified whenever it changes.
        /// </summary>
        /// <param name="datatypeItemSelector">The datatype and item to monitor.</param>
        /// <param name="parameters">The alert parameters.</param>
        public AlertSubscription(DatatypeItemSelector datatypeItemSelector, IAlertParameters parameters)
            : this(datatypeItemSelector, parameters, Timeout.InfiniteTimeSpan) { }

        /// <summary>
        /// Creates a new instance of the AlertSubscription object that stores the datatype’s id and an id for a single datatype item that the client app wants to be notified whenever it changes.
        /// </summary>
        /// <param name="datatypeItemSelector">The datatype and item to monitor.</param>
        /// <param name="parameters">The alert parameters.</param>
        /// <param name="duration">How long the alert will be active. 0 or negative time span signifies an infinite alert subscription.</param>
        /// <exception cref="ArgumentNullException">Thrown if datatypeItemSelector is null.</exception>
        /// <exception cref="ArgumentException">Thown if the datatype is invalid or the parameters are incorrect.</exception>
        public AlertSubscription(DatatypeItemSelector datatypeItemSelector, IAlertParameters? parameters, TimeSpan duration)
        {
            ArgumentNullException.ThrowIfNull(datatypeItemSelector, nameof(datatypeItemSelector));

            DatatypeItemSelector = datatypeItemSelector;

            var metadata = DatatypeMetadataVault.Alert.GetMetadata(datatypeItemSelector.Datatype);
            if (metadata == null)
            {
                throw new ArgumentException("Invalid Datatype with type " + datatypeItemSelector.Datatype, nameof(datatypeItemSelector));
            }

            // Types are matched by full name, so a subclass of the expected parameters type is
            // rejected; if the metadata has no parameters type, any non-null parameters are
            // rejected.
            if (parameters != null && parameters.GetType().FullName != metadata.AlertParametersType?.FullName)
            {
                throw new ArgumentException("Incorrect alert parameter type for " + datatypeItemSelector.Datatype, nameof(parameters));
            }

            // The id comes from the vault metadata, not from the selector, so it matches what the
            // alert vault knows.
            DatatypeId = metadata.DatatypeId;
            // A missing item id means the subscription covers every item of the datatype.
            ItemId = datatypeItemSelector.ItemId ?? ItemId.All;
            Duration = duration <= TimeSpan.Zero ? Timeout.InfiniteTimeSpan : duration;

            Parameters = parameters;
            // With no parameters the string is empty rather than null, whereas the JSON path keeps
            // whatever string it received; equality compares this string ordinally, so null and
            // empty count as different.
            ParametersString = parameters == null ? String.Empty : JsonConvert.SerializeObject(parameters);
        }

        private static IAlertParameters? ConvertStringToParams(DatatypeId datatypeId, string? parametersString)
        {
            if (!String.IsNullOrWhiteSpace(parametersString))
            {
                var metadata = DatatypeMetadataVault.Alert.GetMetadata(datatypeId);
                if (metadata != null)
                {
                    return (IAlertParameters?)JsonConvert.DeserializeObject(parametersString, metadata.AlertParametersType);
                }
            }

            return null;
        }

        /// <summary>
        /// Check if the objects are equal.
        /// </summary>
        /// <param name="other">Another object to compare against.</param>
        /// <returns>Equality result.</returns>
        public bool Equals([AllowNull] AlertSubscription other)
        {
            // A null argument is never equal, so the == operator returns false for an instance
            // compared to null, and true when both sides are null.
            if (other is null)
            {
                return false;
            }

            // Equality and hashing use only DatatypeId, ItemId and ParametersString; ClientAppId,
            // Received and Duration do not count, so the same request from different clients or
            // with different durations compares equal.
            bool result = EqualityComparer<DatatypeId>.Default.Equals(DatatypeId, other.DatatypeId);
            result &= EqualityComparer<ItemId>.Default.Equals(ItemId, other.ItemId);
            // Parameters are compared through their serialized text, so two parameter objects with
            // the same values but differently ordered or formatted JSON are unequal.
            result &= string.Equals(ParametersString, other.ParametersString, StringComparison.Ordinal);
            return result;
        }

        /// <summary>
        /// Check if the objects are equal.
        /// </summary>
        /// <param name="obj">Another object to compare against.</param>
        /// <returns>Equality result.</returns>
        public override bool Equals(object? obj)
        {
            return Equals(obj as AlertSubscription);
        }

        /// <summary>
        /// Hash code for the object.
        /// </summary>
        /// <returns>Object's hash code.</returns>
        public override int GetHashCode()
        {
            // Must combine exactly the fields compared in Equals to keep equal subscriptions in
            // the same hash bucket.
            return HashCode.Combine(DatatypeId, ItemId, ParametersString);
        }

        /// <summary>
        /// Check if two objects equal operator.
        /// </summary>
        /// <param name="left">Lef object.</param>
        /// <param name="right">Right object</param>
        /// <returns>Is equal.</returns>
        public static bool operator ==(AlertSubscription left, AlertSubscription right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Check if two objects notequal operator.
        /// </summary>
        /// <param name="left">Lef object.</param>
        /// <param name="right">Right object</param>
        /// <returns>Is not equal.</returns>
        public static bool operator !=(AlertSubscription left, AlertSubscription right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Convert the object to <see cref="string"/>
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            return $"AlertSubscription: ClientAppId({ClientAppId?.ToString() ?? "null"}) datatypeId({DatatypeId}) itemId({ItemId}) parameters({ParametersString ?? ""})";
        }
    }

    /// <summary>
    /// Ties a failed subscription request to the subscription that caused it.
    /// </summary>
    public class AlertSubscriptionException(
        string message, AlertSubscription alertSubscription, Exception innerException)
        : Sdk.Exceptions.DtpException(message, innerException)
    {
        public AlertSubscription AlertSubscription { get; } = alertSubscription;
    }

    /// <summary>
    /// Collects the failures of several subscription requests into one exception.
    /// </summary>
    public class AlertSubscriptionAggregateException(
        string message, IEnumerable<AlertSubscriptionException> innerExceptions) : AggregateException(
        message, innerExceptions)
    { }
}
