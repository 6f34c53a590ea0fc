/*
 * Builds a single input device analysis from collected samples. The method marked as the analysis
 * method requires raw input usage samples and creates one error entry per input type. It then sums
 * usage per type, and the driver, cable and BIOS event diagnostics add findings to those shared
 * entries. After that it copies the entries into the result, attaches user settings and filtered
 * BIOS attributes, and wraps the analysis in a one-item list. The diagnostics only look up entries
 * that already exist, so the entry dictionary must be built before any of them runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.AnalyticsDatatypes;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Exceptions;
using Torritix.TechHub.Metadata;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.WellKnownTypes;
using Timestamp = Google.Protobuf.WellKnownTypes.Timestamp;

namespace Torritix.TechHub.Plugins;

[DtpPlugin(Id, Name, Description)]
public class InputDeviceAnalyzer : BaseAnalyzerPlugin
{
    /// <summary>
    /// Id, Name and Description feed the plugin attribute above; LogId is handed to the base class
    /// in the constructor.
    /// </summary>
    private const string Id = "{70801284-3680-49ca-a634-fba6a7e32e4c}";
    private const string Name = "Input Device Analyzer";
    private const string LogId = "InputDevAnlz";

    private const string Description   = "Analyze the input device data";
    /// <summary>
    /// Projects each sample to a device id and drops null or whitespace ids, collecting the rest
    /// case-insensitively. For example, ids "ABC", "abc" and " " give a one-entry set. A null
    /// source yields an empty set. Every caller relies on the case-insensitive comparer when it
    /// later matches driver ids against the set.
    /// </summary>
    internal static HashSet<string> ToDeviceIdSet<T>(IEnumerable<T>? source, Func<T, string?> selector) =>
        source?.Select(selector).Where(id => !string.IsNullOrWhiteSpace(id)).ToHashSet(StringComparer.OrdinalIgnoreCase)!
        ?? new HashSet<string>();
    /// <summary>
    /// Only LogId reaches the base class; the agent argument is not stored.
    /// </summary>
    public InputDeviceAnalyzer(IAgent c) : base(LogId)
    {
    }

    /// <summary>
    /// Dependencies for device analyzer.
    /// </summary>
    /// <param name="RawInputUsageInfo">Raw input usage samples.</param>
    [AnalysisDependencies]
    private record InputDeviceAnalyzerDependencies(
        IEnumerable<CollectionSample<RawInputUsageInfo>>? RawInputUsageInfo,
        IEnumerable<CollectionSample<MouseData>>?         MouseData,
        IEnumerable<CollectionSample<TouchPadInfo>>?      TouchPadInfo,
        IEnumerable<CollectionSample<TouchScreenInfo>>?   TouchScreenInfo,
        IEnumerable<CollectionSample<KeyboardData>>?      KeyboardData,
        IEnumerable<CollectionSample<CableInfo>>?         CableInfo,
        IEnumerable<CollectionSample<DriverInfo>>?        DriverInfo,
        IEnumerable<CollectionSample<BiosIqGenericEvent>>?       BiosIqGenericEvent,
        IEnumerable<CollectionSample<WindowsUserSettingsInfo>>?  WindowsUserSettingsInfo,
        IEnumerable<CollectionSample<BiosAttributes>>?           BiosAttributes);

    /// <summary>
    /// Reports usage for mouse, touchpad, touchscreen and keyboard. Each is seeded with zero
    /// durations, so every one of the four appears in the output even if no sample mentions it.
    /// </summary>
    private void UpdateUsageAnalysis(InputDeviceAnalysis result, IEnumerable<CollectionSample<RawInputUsageInfo>> rawInputUsageInfo)
    {
        Dictionary<RawInputType, UsageAnalysis> usages = new()
        {
            {
                RawInputType.Mouse, new UsageAnalysis
                {
                    Type              = RawInputType.Mouse,
                    EffectiveDuration = Duration.FromTimeSpan(TimeSpan.Zero),
                    TotalUsage        = Duration.FromTimeSpan(TimeSpan.Zero)
                }
            },
            {
                RawInputType.Touchpad, new UsageAnalysis
                {
                    Type              = RawInputType.Touchpad,
                    EffectiveDuration = Duration.FromTimeSpan(TimeSpan.Zero),
                    TotalUsage        = Duration.FromTimeSpan(TimeSpan.Zero)
                }
            },
            {
                RawInputType.Touchscreen, new UsageAnalysis
                {
                    Type              = RawInputType.Touchscreen,
                    EffectiveDuration = Duration.FromTimeSpan(TimeSpan.Zero),
                    TotalUsage        = Duration.FromTimeSpan(TimeSpan.Zero)
                }
            },
            {
                RawInputType.Keyboard, new UsageAnalysis
                {
                    Type              = RawInputType.Keyboard,
                    EffectiveDuration = Duration.FromTimeSpan(TimeSpan.Zero),
                    TotalUsage        = Duration.FromTimeSpan(TimeSpan.Zero)
                }
            }
        };
        // A known entry adds its own usage to TotalUsage and the sample's sampling interval to
        // EffectiveDuration. For example, two samples with 60 s intervals and mouse entries of 10
        // s and 5 s give TotalUsage 15 s and EffectiveDuration 120 s. A sample listing the same
        // type twice adds its interval twice.
        foreach (CollectionSample<RawInputUsageInfo> sample in rawInputUsageInfo)
        {
            Duration samplingInterval = sample.Data.SamplingInterval;
            foreach (RawInputUsageData d in sample.Data.Data)
            {
                if (usages.TryGetValue(d.Type, out UsageAnalysis? usage))
                {
                    usage.TotalUsage    += d.TotalUsage;
                    usage.EffectiveDuration += samplingInterval;
                }
                else
                {
                    // Types outside the four seeded keys, such as Unknown, are skipped and only
                    // traced.
                    _log.Trace($"{nameof(this.AnalyzeInputDeviceData)}: Unknown type {d.Type}, ignore this sample.");
                }
            }
        }
        // Exactly four usage entries are appended, in the dictionary's enumeration order.
        result.UsageAnalysis.AddRange(usages.Values);
    }

    /// <summary>
    /// Collects each type's observed device ids and reports driver errors for drivers whose
    /// DeviceID is in that set. For each non-zero ConfigManagerErrorCode it keeps only the driver
    /// with the latest InstallDate. For example, matching drivers with codes 10, 10 and 28 produce
    /// two entries: the newer code-10 driver and the code-28 driver.
    /// </summary>
    private void DiagnosticsDriverInfo(ref Dictionary<RawInputType, InputDeviceErrorInfo> errorResults, InputDeviceAnalyzerDependencies dependencies)
    {
        Dictionary<RawInputType, HashSet<string>?> observedDeviceIds = new()
        {
            [RawInputType.Mouse]      = ToDeviceIdSet(dependencies.MouseData, x => x.Data.DeviceID),
            [RawInputType.Touchpad]   = ToDeviceIdSet(dependencies.TouchPadInfo, x => x.Data.DeviceInstanceId),
            [RawInputType.Touchscreen]= ToDeviceIdSet(dependencies.TouchScreenInfo, x => x.Data.DeviceInstanceId),
            [RawInputType.Keyboard]   = ToDeviceIdSet<dynamic>(((IEnumerable<dynamic>?)dependencies.KeyboardData ?? Enumerable.Empty<dynamic>()).Where(k => k?.Data?.IsIntegrated == true), x => x.Data.DeviceID)
        };

        foreach ((RawInputType key, HashSet<string>? deviceIds) in observedDeviceIds)
        {
            // A type with no observed ids, or with no entry in the error dictionary, gets no
            // driver findings.
            if (deviceIds is not { Count: > 0 } ||
                !errorResults.TryGetValue(key, out InputDeviceErrorInfo? result) || result is null)
            {
                continue;
            }

            // This query is lazy; Any and ToList below each run it again over DriverInfo. A null
            // DriverInfo leaves matches null, which the next check handles.
            IEnumerable<CollectionSample<DriverInfo>>? matches =
                dependencies.DriverInfo?.Where(d =>
                    d?.Data is not null &&
                    !string.IsNullOrWhiteSpace(d.Data.DeviceID) &&
                    deviceIds.Contains(d.Data.DeviceID));

           if (matches is not null && matches.Any())
                {
                    // Drivers reporting code 0 are left out, so only drivers with a non-zero code
                    // are reported.
                    List<CollectionSample<DriverInfo>> latestDrivers = matches
                        .Where(d => d.Data.ConfigManagerErrorCode != 0)
                        .GroupBy(d => d.Data.ConfigManagerErrorCode)
                        .Select(g => g.OrderByDescending(d => d.Data.InstallDate).First())
                        .ToList();

                    if (latestDrivers.Count > 0)
                    {
                        foreach (Datatypes.DriverInfo driver in latestDrivers.Select(d => d.Data))
                        {
                            result.DriverErrorList.Add(new DriverErrorInfo
                            {
                                Name                  = driver.Name,
                                Publisher             = driver.Publisher,
                                Version               = driver.Version,
                                InstallDate           = driver.InstallDate,
                                ConfigManagerErrorCode= driver.ConfigManagerErrorCode,
                                DeviceID              = driver.DeviceID
                            });
                        }
                    }
                }
        }
    }
    
    /// <summary>
    /// Maps each input type to the cables watched for it and reports a cable only when its most
    /// recent sample, by Timestamp, is Disconnected. A cable that was disconnected earlier but
    /// whose latest sample shows another state is not reported. Mouse has no cables here, so it is
    /// skipped.
    /// </summary>
    private void DiagnosticsCableInfo(ref Dictionary<RawInputType, InputDeviceErrorInfo> errorResults, InputDeviceAnalyzerDependencies dependencies)
    {
        Dictionary<RawInputType, HashSet<Datatypes.CableName>> observedCableNames = new()
        {
            [RawInputType.Mouse]       = new(),
            [RawInputType.Touchpad]    = new HashSet<CableName> { CableName.Tpdtuch }.ToHashSet(),
            [RawInputType.Touchscreen]   = new HashSet<CableName> { CableName.TscrnDisplay }.ToHashSet(),
            [RawInputType.Keyboard]      = new HashSet<CableName> { CableName.BtkbKeyboard, CableName.KbdKeyboard }.ToHashSet(),
        };
        foreach ((RawInputType key, HashSet<CableName> targetCableNames) in observedCableNames)
        {
            if (targetCableNames.Count == 0 ||
                !errorResults.TryGetValue(key, out InputDeviceErrorInfo? result) || result is null)
            {
                continue;
            }

            // The chain starts with a null-conditional, so a null CableInfo yields a null list
            // rather than an empty one. The Count check below covers that case.
            List<CableErrorInfo>? resultCabelInfo = dependencies.CableInfo
                ?.Where(cable => targetCableNames.Contains(cable.Data.Name))
                .GroupBy(cable => cable.Data.Name)
                .Select(group => group.OrderByDescending(c => c.Timestamp).FirstOrDefault())
                .Where(latestCable => latestCable is not null && latestCable.Data.CurrentState == CableState.Disconnected)
                .Select(errorCable => new CableErrorInfo
                {
                    Name          = errorCable.Data.Name,
                    CurrentState  = errorCable.Data.CurrentState,
                    HistoryState  = errorCable.Data.HistoryState,
                    Description   = errorCable.Data.Description,
                    Timestamp     = Timestamp.FromDateTimeOffset(errorCable.Timestamp),
                })
                .ToList();
                
            if (resultCabelInfo?.Count > 0)
            {
                result.CableErrorList.AddRange(resultCabelInfo);
            }
        }
    }

    /// <summary>
    /// Searches BIOS event text for the error codes listed per type and adds one BiosIqErrorInfo
    /// for each code found. Only Mouse and Keyboard have codes, so other types never get BIOS
    /// findings.
    /// </summary>
    private void DiagnosticsBiosIqGenericEvent(ref Dictionary<RawInputType, InputDeviceErrorInfo> errorResults, InputDeviceAnalyzerDependencies dependencies)
    {
        if (dependencies.BiosIqGenericEvent == null)
            return;

        // Define error codes for Mouse and Keyboard
        Dictionary<RawInputType, Dictionary<string, string>> observedErrorCodes = new()
        {
            [RawInputType.Mouse] = new()
            {
                ["0x380814C"] = "Alert! Mouse initialization failure."
            },
            [RawInputType.Keyboard] = new()
            {
                ["0x380814B"] = "Alert! Keyboard initialization failure.",
                ["0x38081B2"] = "Alert! Keyboard not found."
            }
        };

        // Drops events with null data or with IsLogTimeGenerated set. It then keeps the first
        // event for each DataMapTimestamp, so repeated events at the same timestamp are reported
        // once.
        var biosIqEvents = dependencies.BiosIqGenericEvent
            .Where(e => e?.Data != null && e.Data.IsLogTimeGenerated == false)
            .GroupBy(evt => evt.Data!.DataMapTimestamp)
            .Select(group => group.First());

        foreach (var evt in biosIqEvents)
        {
            // The data's text form is matched with an ordinal, case-insensitive substring test.
            // One event can therefore match several codes, and each match adds its own entry.
            string logMessage = evt.Data.ToString().ToUpperInvariant();
            if (string.IsNullOrEmpty(logMessage))
                continue;

            foreach (var kvp in observedErrorCodes)
            {
                var rawInputType = kvp.Key;
                var erroreCodesMap = kvp.Value;

                if (errorResults.TryGetValue(rawInputType, out var result) && result is not null)
                {
                    foreach (var (errorCode, errorInfo) in erroreCodesMap)
                    {
                        if (logMessage.Contains(errorCode, StringComparison.OrdinalIgnoreCase))
                        {
                            result.BiosIqErrorList.Add(new BiosIqErrorInfo
                            {
                                Timestamp = evt.Data.DataMapTimestamp,
                                ErrorCode = errorCode,
                                ErrorInfo = errorInfo
                            });
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps, per BIOS sample, only the attributes whose names are in the set, matched
    /// case-insensitively, and records samples in ascending Timestamp order. A null attribute list
    /// is treated as empty.
    /// </summary>
    private void FilterAndPopulateBiosAttributes(InputDeviceAnalysis inputDeviceAnalysis, InputDeviceAnalyzerDependencies dependencies)
    {
        HashSet<string> biosAttributesSet = new([
            "NumLock",
            "FnLock",
            "FnLockMode", 
            "KeyboardIllumination", 
            "KbdBacklightTimeoutAc", 
            "KbdBacklightTimeoutBatt", 
            "DeviceHotkeyAccess", 
            "Touchscreen"
        ] , StringComparer.OrdinalIgnoreCase);
        IEnumerable<CollectionSample<BiosAttributes>>? biosAttributesSamples = dependencies.BiosAttributes?.OrderBy(x => x.Timestamp);
        foreach (var biosAttributesSample in biosAttributesSamples ?? Enumerable.Empty<CollectionSample<BiosAttributes>>())
        {
            var filteredBiosAttributes = new BiosAttributes();

            // Filter Enumeration
            filteredBiosAttributes.EnumerationAttributes.AddRange(
                biosAttributesSample.Data.EnumerationAttributes?.Where(item => biosAttributesSet.Contains(item.Name))
                    ?? []
            );

            // Filter String
            filteredBiosAttributes.StringAttributes.AddRange(
                biosAttributesSample.Data.StringAttributes?.Where(item => biosAttributesSet.Contains(item.Name))
                    ?? []
            );

            // Filter Integer
            filteredBiosAttributes.IntegerAttributes.AddRange(
                biosAttributesSample.Data.IntegerAttributes?.Where(item => biosAttributesSet.Contains(item.Name))
                    ?? []
            );

            // Bios version remains unchanged
            filteredBiosAttributes.BiosVersion = biosAttributesSample.Data.BiosVersion;
            
            // A sample whose enumeration, string and integer lists hold none of the listed names
            // is dropped, even though its BiosVersion was already copied.
            if ((filteredBiosAttributes.EnumerationAttributes?.Count ?? 0) +
                (filteredBiosAttributes.StringAttributes?.Count ?? 0) +
                (filteredBiosAttributes.IntegerAttributes?.Count ?? 0) != 0)
            {
                inputDeviceAnalysis.BiosSettings.Add(new BiosSetting
                {
                    CollectionTimestamp = Timestamp.FromDateTimeOffset(biosAttributesSample.Timestamp),
                    BiosAttributes      = filteredBiosAttributes
                });
            }
        }
    }

    /// <summary>
    /// Turns each settings sample, in ascending Timestamp order, into a UserSetting carrying only
    /// the keyboard, mouse keys and touchpad parts. A null WindowsUserSettingsInfo adds nothing.
    /// </summary>
    private void FilterAndPopulateUserSettings(InputDeviceAnalysis inputDeviceAnalysis, InputDeviceAnalyzerDependencies dependencies)
    {
        var userSettings = dependencies.WindowsUserSettingsInfo
            ?.OrderBy(x => x.Timestamp)
            .Select(item => new UserSetting
            {
                CollectionTimestamp = Timestamp.FromDateTimeOffset(item.Timestamp),
                WindowsUserSettingsInfo = new WindowsUserSettingsInfo()
                {
                    KeyboardSettingsInfo = item.Data.KeyboardSettingsInfo,
                    MouseKeysSettingsInfo = item.Data.MouseKeysSettingsInfo,
                    TouchpadSettingsInfo = item.Data.TouchpadSettingsInfo
                }
            })
            ?? Enumerable.Empty<UserSetting>();

        inputDeviceAnalysis.UserSettings.AddRange(userSettings);
    }

    /// <summary>
    /// Analyze the Input device data.
    /// </summary>
    /// <param name="itemId">        The item identifier.</param>
    /// <param name="fromTime">      From this time.</param>
    /// <param name="toTime">        To this time.</param>
    /// <param name="dependencies">  The dependencies.</param>
    /// <param name="ct">            A token that allows processing to be cancelled.</param>
    /// <returns>
    /// A list of AnalysisDatatypeItems containing an InputDeviceAnalysis object.
    /// </returns>
    [AnalysisMethod]
    private List<AnalysisDatatypeItem<InputDeviceAnalysis>> AnalyzeInputDeviceData(
        ItemId itemId, DateTimeOffset fromTime, DateTimeOffset toTime, InputDeviceAnalyzerDependencies dependencies, CancellationToken ct)
    {
        // Dependencies must not be null.
        ArgumentNullException.ThrowIfNull(dependencies);

        // At least one raw input usage sample is required. Every other dependency may be null or
        // empty, and the matching section is then left empty.
        if (dependencies.RawInputUsageInfo?.Any() != true)
        {
            throw new InsufficientAnalyticsDependenciesException("Not enough RawInputUsageInfo");
        }

        _log.Trace($"{nameof(this.AnalyzeInputDeviceData)}: Analyze input device fromTime = {fromTime}, toTime = {toTime}");
        // Count enumerates the raw input samples again just for this trace.
        _log.Trace($"{nameof(this.AnalyzeInputDeviceData)}: Having {dependencies.RawInputUsageInfo.Count()} {nameof(RawInputUsageInfo)}");
        // Creates one entry for every RawInputType except Unknown. Each diagnostic below only adds
        // to entries found here, and every entry goes into ErrorInfos even if its lists stay
        // empty.
        Dictionary<RawInputType, InputDeviceErrorInfo> errorResults = 
            Enum.GetValues<RawInputType>().Where(x => x != RawInputType.Unknown).ToDictionary(x => x, x => new InputDeviceErrorInfo{ Type = x});

        // The time taken before the analysis starts becomes the item's timestamp; fromTime and
        // toTime are only logged.
        var startAnalysisTime = DateTimeOffset.UtcNow;
        var inputDeviceAnalysis = new InputDeviceAnalysis();
        UpdateUsageAnalysis(inputDeviceAnalysis, dependencies.RawInputUsageInfo);
        DiagnosticsDriverInfo(ref errorResults, dependencies);
        DiagnosticsCableInfo(ref errorResults, dependencies);
        DiagnosticsBiosIqGenericEvent(ref errorResults, dependencies);
        // Error entries are added only after all three diagnostics have filled them.
        inputDeviceAnalysis.ErrorInfos.AddRange(errorResults.Values);
        FilterAndPopulateUserSettings(inputDeviceAnalysis, dependencies);
        FilterAndPopulateBiosAttributes(inputDeviceAnalysis, dependencies);
        List<AnalysisDatatypeItem<InputDeviceAnalysis>> results = [];
        // The result always holds one item under the fixed id "InputDeviceAnalysis".
        results.Add(new AnalysisDatatypeItem<InputDeviceAnalysis>(inputDeviceAnalysis,
                                                           new ItemId("InputDeviceAnalysis"),
                                                           startAnalysisTime));
        return results;
    }
}
