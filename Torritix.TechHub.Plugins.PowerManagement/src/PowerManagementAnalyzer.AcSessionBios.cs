/*
 * Reduces BIOS data for an AC session analysis in two ways: it keeps only the battery-charging and
 * peak-shift BIOS attributes from each BIOS sample and appends them to the analysis in time order,
 * and it scans BIOS IQ generic events within a time window for known power-adapter and dock error
 * codes. Both methods read from the shared dependencies object and neither relies on the other.
 * The first writes into the analysis, and the second returns a new list of error records.
 */
namespace Torritix.TechHub.Plugins;

using Torritix.TechHub.AnalyticsDatatypes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Metadata;
using Google.Protobuf.WellKnownTypes;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Power Management Analyzer Plugin.
/// </summary>
public partial class PowerManagementAnalyzer : BaseAnalyzerPlugin
{
    /// <summary>
    /// Samples are sorted by Timestamp ascending, so BiosSettings is appended in chronological
    /// order. A null BiosAttributes collection yields no samples. Attribute names match the set
    /// ignoring case, so "expresscharge" is kept like "ExpressCharge".
    /// </summary>
    private void FilterAndPopulateBiosAttributes(AcSessionAnalysis analysis, AcSessionAnalyzerDependencies dependencies)
    {
        // Define the BIOS attributes we want to filter
        HashSet<string> biosAttributesSet = new HashSet<string>(
            new[] { "ExpressCharge", 
                    "PrimaryBatteryChargeConfigurationEnable", 
                    "ModBattChargeCfg", 
                    "SliceBattChargeCfg", 
                    "OverrideBatteryChargeFactory", 
                    "SliceBattCustomChargeStart", 
                    "SliceBattCustomChargeStop", 
                    "DockBatteryChargerMode",
                    "ChargePowerLimitFactoryFlag",
                    "AdvBatteryChargeCfg",
                    "CustomChargeStart",
                    "CustomChargeStop",
                    "PrimaryBattChargeCfg",
                    "PeakShiftCfg",
                    "PeakShiftBatteryThreshold"},
            StringComparer.OrdinalIgnoreCase);

        // Iterate through the sorted BiosAttributes samples without DataMapTimestamp validation
        foreach (var sample in dependencies.BiosAttributes?.OrderBy(x => x.Timestamp) ?? Enumerable.Empty<BaseAnalyticsMethodRegistration<Torritix.TechHub.Metadata.AnalysisDatatypeMetadata>.CollectionSample<BiosAttributes>>())
        {
            // A fresh object per sample means each BiosSetting owns its own filtered lists rather
            // than sharing the source sample's data.
            BiosAttributes filteredBiosAttributes = new BiosAttributes();

            // Filter EnumerationAttributes
            filteredBiosAttributes.EnumerationAttributes.AddRange(
                sample.Data.EnumerationAttributes?.Where(item => biosAttributesSet.Contains(item.Name)) ?? Array.Empty<EnumerationAttribute>());

            // Filter StringAttributes
            filteredBiosAttributes.StringAttributes.AddRange(
                sample.Data.StringAttributes?.Where(item => biosAttributesSet.Contains(item.Name)) ?? Array.Empty<StringAttribute>());

            // Filter IntegerAttributes
            filteredBiosAttributes.IntegerAttributes.AddRange(
                sample.Data.IntegerAttributes?.Where(item => biosAttributesSet.Contains(item.Name)) ?? Array.Empty<IntegerAttribute>());

            // Copy BiosVersion
            filteredBiosAttributes.BiosVersion = sample.Data.BiosVersion;

            // Populate analysis.BiosSettings if any filtered attribute exists in this sample
            if ((filteredBiosAttributes.EnumerationAttributes?.Count ?? 0) +
                (filteredBiosAttributes.StringAttributes?.Count ?? 0) +
                (filteredBiosAttributes.IntegerAttributes?.Count ?? 0) > 0)
            {
                // Example: a sample with one matching enumeration attribute and nothing else gives
                // 1 + 0 + 0 > 0 and is added with the sample's time converted to a protobuf
                // Timestamp.
                analysis.BiosSettings.Add(new BiosSetting
                {
                    CollectionTimestamp = Timestamp.FromDateTimeOffset(sample.Timestamp),
                    BiosAttributes = filteredBiosAttributes
                });
            }
        }
    }

    /// <summary>
    /// Returns error records for events whose DataMapTimestamp lies in the inclusive range fromTime
    /// to toTime.
    /// </summary>
    private List<BiosIqErrorInfo> DiagnosticsBiosIqGenericEvent(AcSessionAnalyzerDependencies dependencies, DateTimeOffset fromTime, DateTimeOffset toTime)
    {
        // Missing events give an empty list rather than null, so callers can iterate the result
        // directly.
        if (dependencies.BiosIqGenericEvent == null)
        {
            return new List<BiosIqErrorInfo>();
        }

        // BIOS Error codes and info are from BIOS team 
        var errorMessages = new Dictionary<string, string>
        {
            { "0x3808101", "Alert! The AC power adapter type cannot be determined. The system can only boot with a xxxxxxW power adapter or greater." },
            { "0x3808194", "Alert! The AC power adapter wattage and type cannot be determined. The battery may not charge. The system will adjust the performance to match the power available." },
            { "0x3808195", "Alert! A xxxxxxW AC power adapter has been detected. The system can only boot with a xxxxxxW power adapter or greater." },
            { "0x3808198", "Alert! You have attached an undersized xxxxxxW power adapter to your system,which is less than the recommended xxxxxxW power adapter. To continue operating at peak performance, your system may also draw power from the battery. The battery charges only when the power provided by the adapter is greater than the needs of your system. Use a Torritix xxxxxxW (or greater) power adapter to enable charging during peak system performance." },
            { "0x38081D1", "Your current power supply does not support the recent configuration changes made to your system. Please contact Torritix Technical support team to learn about upgrading to a higher wattage power supply." },
            { "0x38081DF", "The battery currently attached to the system will not supply enough power to dock for it to function. Please attach AC power to the dock for it to function normally." },
        };

        // The bounds are converted once so the filter below compares protobuf Timestamps on both
        // sides.
        var fromTimestamp = Timestamp.FromDateTimeOffset(fromTime);
        var toTimestamp = Timestamp.FromDateTimeOffset(toTime);

        // Use LINQ for efficient filtering and grouping
        var groupedByTimestamp = dependencies.BiosIqGenericEvent
            .Where(e => e?.Data != null &&
                        e.Data.DataMapTimestamp != null &&
                        e.Data.IsLogTimeGenerated is false &&
                        e.Data.DataMapTimestamp >= fromTimestamp &&
                        e.Data.DataMapTimestamp <= toTimestamp)
            .GroupBy(evt => evt.Data.DataMapTimestamp)
            .Select(group => group.First());

        var errorInfos = new List<BiosIqErrorInfo>();

        foreach (var entry in groupedByTimestamp)
        {
            // Codes are found by case-insensitive substring search over the data's string form,
            // not by reading a specific field.
            string entryData = entry.Data.ToString();
            if (!string.IsNullOrEmpty(entryData))
            {
                // Each code is checked on its own, so one event whose text contains two known
                // codes yields two records sharing the same timestamp.
                foreach (var (errorCode, userMessage) in errorMessages)
                {
                    if (entryData.Contains(errorCode, StringComparison.OrdinalIgnoreCase)) 
                    {
                        errorInfos.Add(new BiosIqErrorInfo
                        {
                            Timestamp = entry.Data.DataMapTimestamp,
                            ErrorCode = errorCode,
                            ErrorInfo = userMessage
                        });
                    }
                }
            }
        }

        // Records are ordered by grouped event, with one record per matched code within each
        // event.
        return errorInfos;
    }
}
