/*
 * Translates between the `NonTransmissionReasonKind` enum, the kind's name as a string, and reason
 * objects. It also defines two transmission bookkeeping records with readable `ToString` output.
 * The string parser accepts seven names, but only five kinds have a reason object and a reverse
 * type mapping. As a result, `Failed` and `WorkflowCanceled` can be parsed but not turned into, or
 * recovered from, a reason object.
 */
using Torritix.TechHub.Common.NonTransmissionReasons;
using Torritix.TechHub.Sdk.Common.Identifiers;
using System;
using System.Collections.Generic;

namespace Torritix.TechHub.Common
{
    /// <summary>
    /// For the five mapped kinds, `FromType(GetNonTransmissionReason(k))` returns `k` again.
    /// </summary>
    public static class NonTransmissionReasonMapper
    {
        /// <summary>
        /// Each kind maps to one shared instance, created once when the class is first used. Every
        /// lookup for a kind returns that same object.
        /// </summary>
        private static readonly Dictionary<NonTransmissionReasonKind, NonTransmissionReason> _mapping = new Dictionary<NonTransmissionReasonKind, NonTransmissionReason>
        {
            { NonTransmissionReasonKind.NoTelemetryConsent,         new NoTelemetryConsent() },
            { NonTransmissionReasonKind.NoUploadableData,           new NoUploadableData() },
            { NonTransmissionReasonKind.DtpInternalError,           new DtpInternalError() },
            { NonTransmissionReasonKind.NotAttempted,               new NotAttempted() },
            { NonTransmissionReasonKind.NightlyReportNotAvailable,  new NightlyReportNotAvailable() },
        };

        /// <summary>
        /// Looks the kind up in `_mapping`.
        /// </summary>
        public static NonTransmissionReason GetNonTransmissionReason(NonTransmissionReasonKind enumValue)
        {
            // If the kind is missing, such as `Failed` or `WorkflowCanceled`, `TryGetValue` leaves
            // `value` at its default, null, and that is what the method returns.
            _mapping.TryGetValue(enumValue, out var value);
            return value;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. For example, "NotAttempted" gives `NotAttempted`,
        /// while "notattempted" throws. Null or empty input gives null.
        /// </summary>
        public static NonTransmissionReasonKind? FromString(string nonTransmissionReason) => nonTransmissionReason switch
        {
            "NoTelemetryConsent" => NonTransmissionReasonKind.NoTelemetryConsent,
            "NoUploadableData" => NonTransmissionReasonKind.NoUploadableData,
            "DtpInternalError" => NonTransmissionReasonKind.DtpInternalError,
            "NotAttempted" => NonTransmissionReasonKind.NotAttempted,
            "NightlyReportNotAvailable" => NonTransmissionReasonKind.NightlyReportNotAvailable,
            "Failed" => NonTransmissionReasonKind.Failed,
            "WorkflowCanceled" => NonTransmissionReasonKind.WorkflowCanceled,
            // don't throw if ntr is null or empty because it can happen
            _ when !string.IsNullOrEmpty(nonTransmissionReason) => throw new InvalidOperationException("Not a valid value of NonTransmissionReasonKind"),
            _ => null,
        };
        /// <summary>
        /// Matches on the runtime type of the reason. A null reason or any other subtype reaches
        /// the discard arm and throws.
        /// </summary>
        public static NonTransmissionReasonKind? FromType(NonTransmissionReason nonTransmissionReason) => nonTransmissionReason switch
        {
            NoTelemetryConsent => NonTransmissionReasonKind.NoTelemetryConsent,
            NoUploadableData => NonTransmissionReasonKind.NoUploadableData,
            DtpInternalError => NonTransmissionReasonKind.DtpInternalError,
            NotAttempted => NonTransmissionReasonKind.NotAttempted,
            NightlyReportNotAvailable => NonTransmissionReasonKind.NightlyReportNotAvailable,

            _ => throw new InvalidOperationException("Not a valid value of NonTransmissionReason")
        };
    }
    /// <summary>
    /// Overrides the default record text with a compact form, for example "SchemaId: 3,
    /// TransmissionId: " followed by the id's own text.
    /// </summary>
    public record UpdateBundleTransmissionRecord(int SchemaId, TransmissionId TransmissionId)
    {
        public override string ToString() => $"{nameof(SchemaId)}: {SchemaId}, {nameof(TransmissionId)}: {TransmissionId}";
    }
    /// <summary>
    /// `NonTransmissionReasonKind` defaults to null, meaning no reason was recorded.
    /// </summary>
    public record BundleTransmissionRecord(
        TransmissionId TransmissionId,
        BundleId BundleId,
        BundleType BundleType,
        DateTimeOffset BundleDate,
        int SchemaId,
        NonTransmissionReasonKind? NonTransmissionReasonKind = null)
    {
        /// <summary>
        /// Lists all six members, and prints "None" when the reason kind is null.
        /// </summary>
        public override string ToString() =>
            $"{nameof(TransmissionId)}: {TransmissionId}, {nameof(BundleId)}: {BundleId}, {nameof(BundleType)}: {BundleType}, " +
            $"{nameof(BundleDate)}: {BundleDate}, {nameof(SchemaId)}: {SchemaId}, {nameof(NonTransmissionReasonKind)}: {NonTransmissionReasonKind?.ToString() ?? "None"}";
    }
}
