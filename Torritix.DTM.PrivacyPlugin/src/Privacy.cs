/*
 * Anonymizes personal data inside transmission data units before they leave the agent. A public
 * call picks a behavior (mask, hash or both), and the unit is walked from aggregates down to
 * payload units and their items. Each payload unit whose datatype is in the mask or hash table has
 * its items deserialized into protobuf messages. The listed fields are then rewritten, and the
 * items are reserialized and flagged as anonymized. Masking swaps local user names, gathered at
 * construction by scanning the users folder, for a placeholder token. Hashing goes through the PII
 * transformation service with fallbacks, and when both behaviors apply, masking always runs before
 * hashing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Sdk.Common.PluginInterfaces;
using Torritix.DTM.PrivacyPlugin.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;
using static Torritix.TechHub.Common.PluginInformation.Transmission;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using System.Security.Cryptography;
using Torritix.TechHub.Sdk.Exceptions;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Common.Utilities.Extensions;
using Torritix.TechHub.Common.Utilities.Helpers;

namespace Torritix.DTM.PrivacyPlugin
{
    /// <summary>
    /// Privacy Plugin to handle PII data Anonymization
    /// </summary>
    [DtpPlugin(
    "{d0187e3d-e664-4626-8dac-795fdbba9852}",
    Name,
    Description)]
    [DtpPublisher]
    [PublishedInterface(typeof(IPrivacy), typeof(IPrivacy))]
    public class Privacy : IPrivacy
    {
        /// <summary>
        /// Plugin Name
        /// </summary>
        private const string Name = "DTM Privacy Plugin";

        // This is set to the framework prefix
        const string LogId = "DTM_PRIV";

        /// <summary>
        /// Privacy PlugIn Description
        /// </summary>
        private const string Description = "Privacy Plugin to handle PII data Anonymization";

        /// <summary>
        /// Built once in the constructor from the plugin attribute and returned unchanged by
        /// GetAgentPluginInfo.
        /// </summary>
        private readonly AgentPluginInfo _pluginInfo;
        private readonly IAgent _agent;
        /// <summary>
        /// Logger named after the plugin; every trace, warning and error below goes through it, and
        /// DebugEx wraps it for entry and exit tracing.
        /// </summary>
        private readonly IDtpLog _log;
        private readonly DebugEx DebugEx;
        /// <summary>
        /// Placeholder that MaskData writes in place of each detected user name; also exposed
        /// publicly through AnonymizationPlaceholders.UserName.
        /// </summary>
        private const string UserTokenToken = "$USER_NAME$";
        /// <summary>
        /// Profile folder names never treated as user names to mask, compared case-insensitively,
        /// so "public" and "Public" are both skipped.
        /// </summary>
        private static readonly HashSet<string> _excludedNames =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "Default", "Default User", "Public", "All Users",
                "Administrator", "WDAGUtilityAccount", "Guest"
            };
        /// <summary>
        /// One-way transformation service created in the constructor from the agent's company and
        /// service names; HashData asks it first.
        /// </summary>
        private PIITransformations _piiTransformations;
        /// <summary>
        /// Datatypes whose listed fields are hashed. The first list is an access chain of property
        /// names walked from the top-level message down to the nested message or messages holding
        /// the fields, and it is empty when the fields sit on the top-level message. The second
        /// list names the fields to transform.
        /// </summary>
        private Dictionary<DatatypeId, (List<string> accessChain, List<string> valuesToMask)> _piiForHash;
        /// <summary>
        /// Datatypes whose listed fields get user names masked, in the same chain-and-fields shape
        /// as the hash table. A datatype may appear in both tables with different chains, as
        /// NetworkAnalysis does.
        /// </summary>
        private Dictionary<DatatypeId, (List<string> accessChain, List<string> valuesToMask)> _piiForMask;
        /// <summary>
        /// User names found under the users folder at construction; MaskData replaces each of them.
        /// An empty list makes masking return every string unchanged.
        /// </summary>
        internal List<string> _tokenForMasking;

        /// <summary>
        /// Placeholder tokens used in privacy transformations applied to payload data.
        /// These values replace Personally Identifiable Information (PII) during anonymization.
        /// </summary>
        public static class AnonymizationPlaceholders
        {
            /// <summary>
            /// Token representing the host system’s user name for anonymization purposes.
            /// </summary>
            public const string UserName = UserTokenToken;
        }

        /// <summary>
        /// Privacy plugin
        /// </summary>
        /// <exception cref="DtpException"></exception>
        public Privacy(IAgent agent)
        {
            // Entries are set through the indexer, so a second entry for the same datatype id in
            // one initializer silently replaces the first rather than throwing. Each datatype
            // therefore has at most one chain and one field list per table. Chain entries must be
            // CLR property names on the generated message class, while field names must be
            // protobuf descriptor field names.
            _piiForHash = new()
            {
                [DatatypeMetadataVault.GetDatatypeId("BluetoothStaticInfo")]
                    = (new List<string>(), new List<string> { "MacAddress" }),
                [DatatypeMetadataVault.GetDatatypeId("WiFiConnectEvent")]
                    = (new List<string>(), new List<string> { "Ssid" }),
                [DatatypeMetadataVault.GetDatatypeId("WirelessSecurityEvent")]
                    = (new List<string>(), new List<string> { "Ssid" }),
                [DatatypeMetadataVault.GetDatatypeId("LANStaticData")]
                    = (new List<string>(), new List<string> { "MACAddress" }),
                [DatatypeMetadataVault.GetDatatypeId("NetworkDynamicInfo")]
                    = (new List<string>(), new List<string> { "IPv4Address", "IPv6Address", "DHCPServer" }),
                [DatatypeMetadataVault.GetDatatypeId("NetworkStaticInfo")]
                    = (new List<string>(), new List<string> { "MACAddress" }),
                [DatatypeMetadataVault.GetDatatypeId("SystemInformation")]
                    = (new List<string>(), new List<string> { "Hostname", "AssetTag" }),
                [DatatypeMetadataVault.GetDatatypeId("WLANStaticData")]
                    = (new List<string>(), new List<string> { "MACAddress" }),
                [DatatypeMetadataVault.GetDatatypeId("WWANStaticData")]
                    = (new List<string>(), new List<string> { "IMEINumber" }),
                [DatatypeMetadataVault.GetDatatypeId("WWANData")]
                    = (new List<string>(), new List<string> { "IMEINumber" }),
                [DatatypeMetadataVault.GetDatatypeId("NetworkAnalysis")]
                    = ( new List<string>(), new List<string> { "MACAddress", "IMEINumber" }),
                // Alerts
                [DatatypeMetadataVault.GetDatatypeId("BluetoothMacChangeAlert")]
                    = (new List<string>(), new List<string> { "PreviousMacAddress", "CurrentMacAddress" }),
                [DatatypeMetadataVault.GetDatatypeId("LanMacChangeAlert")]
                    = (new List<string>(), new List<string> { "PreviousMacAddress", "CurrentMacAddress" }),
                [DatatypeMetadataVault.GetDatatypeId("WlanMacChangeAlert")]
                    = (new List<string>(), new List<string> { "PreviousMacAddress", "CurrentMacAddress" }),
                [DatatypeMetadataVault.GetDatatypeId("WebBrowserInfo")]
                    = (new List<string>(), new List<string> { "Settings", "Path" }),
                [DatatypeMetadataVault.GetDatatypeId("StartupSettingInfo")]
                    = (new List<string>(), new List<string> { "Command" }),
                // Analytics
                [DatatypeMetadataVault.GetDatatypeId("WiFiConnectAnalysis")]
                    = (new List<string> { "HistoricalData" }, new List<string>{ "Ssid" }),
                [DatatypeMetadataVault.GetDatatypeId("WirelessSecurityAnalysis")]
                    = (new List<string> { "HistoricalData" }, new List<string>{ "Ssid" }),

                // PeripheralInfoItem
                // This contains a repeated field, so the access chain denotes that
                [DatatypeMetadataVault.GetDatatypeId("PeripheralInfo")]
                    = (new List<string> { "ConnectedBluetoothPeripheralData",
                                          "ConnectedBluetoothStaticData",
                                          "ConnectedBluetoothInfo" }, new List<string> { "MacAddress" }),
                [DatatypeMetadataVault.GetDatatypeId("ConnectedBluetoothStaticData")]
                    = (new List<string> { "ConnectedBluetoothInfo" }, new List<string> { "MacAddress" }),
            };

            // Path-like fields where a local user name may appear. WebBrowserInfo and
            // StartupSettingInfo are listed here and in the hash table, so AnonymizeAsync first
            // turns a user name into the placeholder and then hashes the masked text. Two profiles
            // with the same path under different user names then give the same hash.
            _piiForMask = new()
            {
                [DatatypeMetadataVault.GetDatatypeId("ForegroundApplicationInfo")]
                    = (new List<string>(), new List<string> { "FullExeName" }),
                [DatatypeMetadataVault.GetDatatypeId("ProcessInformationSet")]
                    = (new List<string> { "ProcessInfoSet" }, new List<string> { "ModulePath" }),
                [DatatypeMetadataVault.GetDatatypeId("ProcessInformation")] 
                    = (new List<string>(), new List<string> { "ModulePath" }),
                [DatatypeMetadataVault.GetDatatypeId("ApplicationCrashEvent")]
                    = (new List<string>(), new List<string> { "FaultingProcessName", "FaultingModuleName" }),
                [DatatypeMetadataVault.GetDatatypeId("ApplicationHangEvent")]
                    = (new List<string>(), new List<string> { "ApplicationPath" }),
                [DatatypeMetadataVault.GetDatatypeId("ApplicationAnalysis")]
                    = (new List<string>(), new List<string> { "ImagePath" }),
                // Alerts
                [DatatypeMetadataVault.GetDatatypeId("ApplicationCrashAlert")]
                    = (new List<string> { "AppCrashPeriodicData" }, new List<string> { "FaultingProcessName", "FaultingModuleName" }),
                [DatatypeMetadataVault.GetDatatypeId("ApplicationHangAlert")]
                    = (new List<string> { "AppHangPeriodicData" }, new List<string> { "ApplicationPath" }),
                [DatatypeMetadataVault.GetDatatypeId("NetworkDataUsageInfo")]
                    = (new List<string> { "AppDataUsage" }, new List<string> { "ModulePath" }),
                [DatatypeMetadataVault.GetDatatypeId("NetworkAnalysis")]
                    = (new List<string>{ "AppsDataUsage" }, new List<string> { "ModulePath" }),
                [DatatypeMetadataVault.GetDatatypeId("WebBrowserInfo")]
                    = (new List<string>(), new List<string> { "Settings", "Path" }),
                [DatatypeMetadataVault.GetDatatypeId("StartupSettingInfo")]
                    = (new List<string>(), new List<string> { "Command" }),
            };

            // Checked after the tables are built but before the agent is used, so a null agent
            // fails before any logging or configuration work.
            ArgumentNullException.ThrowIfNull(agent, nameof(agent));
            _agent = agent;
            _log = DtpLog.Create("PrivacyPlugin");
            DebugEx = new DebugEx(_log);

            // Name, version and description come from the class's own attributes; if no attribute
            // of type PluginAttribute is found, the constructor throws DtpException and no
            // instance exists.
            var pluginAttribute = GetType().GetCustomAttributes(false)?.FirstOrDefault(attr => attr is PluginAttribute) as PluginAttribute
                ?? throw new DtpException("PluginAttribute is not applied to class");

            // The guid is taken from the shared transmission plugin information rather than from
            // the attribute, and the API version string is fixed here.
            _pluginInfo = new AgentPluginInfo
            {
                PluginName = pluginAttribute.Name,
                PluginGuid = Torritix.TechHub.Common.PluginInformation.Transmission.PrivacyPlugin.Guid,
                PluginVersion = pluginAttribute.Version,
                PluginDescription = pluginAttribute.Description,
                PluginEnabled = true,
                PluginApiVersion = "3.6.7.9056"
            };

            // The agent must also implement IAgentConfigExposer; otherwise the explicit casts
            // throw InvalidCastException during construction.
            _piiTransformations = PIITransformations.InitInstance(true,
                ((IAgentConfigExposer)_agent).AgentConfig.CompanyName,
                ((IAgentConfigExposer)_agent).AgentConfig.ServiceName);
            // The users folder is scanned only here, so profiles created afterwards are not in the
            // list that MaskData uses.
            _tokenForMasking = TokenForMasking();
        }

        #region IPrivacy methods Anonymize follows like v2


        /// <summary>
        /// Anonymize Method for a Transmission data unit.
        /// </summary>
        /// <param name="transmissionDataUnit"></param>
        /// <returns></returns>
        public Task<TransmissionDataUnit> AnonymizeAsync(TransmissionDataUnit transmissionDataUnit)
        {
            // Runs both behaviors; within each payload unit masking happens first, so hashes are
            // computed over already-masked text.
            return AnonymizeInternalAsync(transmissionDataUnit, PrivacyBehavior.Mask | PrivacyBehavior.Hash);
        }

         /// <summary>
         /// Shared by AnonymizeAsync and MaskAsync. The method is not async: all work runs
         /// synchronously and the result is wrapped in a completed task, so exceptions reach the
         /// caller as direct throws rather than as a faulted task.
         /// </summary>
         private Task<TransmissionDataUnit> AnonymizeInternalAsync(TransmissionDataUnit transmissionDataUnit, PrivacyBehavior behavior)
        {
            ArgumentNullException.ThrowIfNull(transmissionDataUnit, nameof(transmissionDataUnit));

            BaseTransmissionData privatizedOutput;

            // Dispatches on the data carried by the unit. Units holding anything other than plain
            // or aggregate transmission data are returned as the same instance, untouched.
            switch (transmissionDataUnit)
            {
                case TransmissionDataUnit<TransmissionData> transmissionDataTransmissionDataUnit:
                    privatizedOutput = PrivatizeTransmissionData(transmissionDataTransmissionDataUnit.Data, behavior);
                    break;
                case TransmissionDataUnit<AggregateTransmissionData> aggregatedTransmissionDataUnit:
                    // A fresh visited map for each call, handed down through all nested aggregates
                    // of this unit.
                    privatizedOutput = PrivatizeAggregateTransmissionData(aggregatedTransmissionDataUnit.Data, 
                        new Dictionary<AggregateTransmissionData, AggregateTransmissionData>(), behavior);
                    break;
                default:
                    return Task.FromResult(transmissionDataUnit);
            }

            // The result is a new unit wrapping the privatized data, with the input's Id and
            // CreationTime kept unchanged.
            return Task.FromResult(TransmissionDataUnit.Create(privatizedOutput,
                transmissionDataUnit.Id,
                transmissionDataUnit.CreationTime));
        }

        /// <summary>
        /// Returns a new TransmissionData with rebuilt payload units; client info, configuration,
        /// both metadata sets, Id and CreationTime are carried over from the input.
        /// </summary>
        private BaseTransmissionData PrivatizeTransmissionData(TransmissionData data, PrivacyBehavior behavior)
        {
            // A null input, a null payload list or an empty one is returned as the same object,
            // not copied.
            if (data == null || (!data.PayloadUnits?.Any() ?? true))
            {
                _log?.Trace("No payload units to anonymize...skipped");
                return data;
            }

            // The Select is lazy; ToList below forces it, so every payload unit is processed, and
            // any exception surfaces, before the new TransmissionData is built.
            var newPayloadUnits = data.PayloadUnits.Select(payloadUnit =>
            {
                try
                {
                    // Datatypes in neither table pass through as the same PayloadUnit instance.
                    if (!_piiForMask.ContainsKey(payloadUnit.DatatypeId)
                        && !_piiForHash.ContainsKey(payloadUnit.DatatypeId))
                    {
                        return payloadUnit;
                    }

                    List<DatatypeItem>? items = null;

                    if (behavior.HasFlag(PrivacyBehavior.Mask) && _piiForMask.ContainsKey(payloadUnit.DatatypeId))
                    {
                        items = AnonymizePayloadUnit(payloadUnit, _piiForMask, MaskData) as List<DatatypeItem>;
                    }

                    // When masking produced items, hashing must start from the masked unit;
                    // otherwise it starts from the original.
                    var maskedPayloadUnit = items == null
                        ? payloadUnit
                        : new PayloadUnit(payloadUnit.DatatypeId, items)
                        {
                            Status = payloadUnit.Status
                        };

                    // Hashing overwrites items with its own output built from maskedPayloadUnit,
                    // so when both steps run the final items hold masked-then-hashed values.
                    if (behavior.HasFlag(PrivacyBehavior.Hash) && _piiForHash.ContainsKey(payloadUnit.DatatypeId))
                    {
                        items = AnonymizePayloadUnit(maskedPayloadUnit, _piiForHash, HashData) as List<DatatypeItem>;
                    }

                    // items is null only when neither step ran, for example MaskAsync on a
                    // hash-only datatype such as WiFiConnectEvent; then the original unit is
                    // returned. Otherwise a new unit carries the last step's items and the
                    // original status.
                    return items == null
                        ? payloadUnit
                        : new PayloadUnit(payloadUnit.DatatypeId, items)
                        {
                            Status = payloadUnit.Status
                        };
                }
                catch (Exception ex)
                {
                    // Logged and rethrown, so one payload unit failing here aborts the whole call;
                    // per-item failures are already contained inside AnonymizePayloadUnit.
                    _log?.Trace(ex, $"Exception while anonymizing");
                    throw;
                }
            }).ToList();

            return new TransmissionData(data.ClientInfo,
                data.Configuration,
                newPayloadUnits,
                data.CustomPayloadMetadata,
                data.CustomApplicationMetadata)
            {
                Id = data.Id,
                CreationTime = data.CreationTime
            };
        }

        /// <summary>
        /// Rebuilds an aggregate depth first, privatizing plain children and recursing into nested
        /// aggregates while keeping child order.
        /// </summary>
        private AggregateTransmissionData PrivatizeAggregateTransmissionData(AggregateTransmissionData aggregateTransmissionData,
            Dictionary<AggregateTransmissionData, AggregateTransmissionData> visited, PrivacyBehavior behavior)
        {
            // If the visited map already holds an output for this aggregate, that output is
            // returned without rebuilding.
            if (visited.TryGetValue(aggregateTransmissionData, out var privateOutputAggregateTransmissionData))
            {
                return privateOutputAggregateTransmissionData;
            }

            List<BaseTransmissionData> outputTransmissionUnits = [];

            foreach (var transmissionUnit in aggregateTransmissionData.TransmissionUnits)
            {
                switch (transmissionUnit)
                {
                    case TransmissionData transmissionData:
                        outputTransmissionUnits.Add(PrivatizeTransmissionData(transmissionData, behavior));
                        break;
                    case AggregateTransmissionData aggregateTransmission:
                        outputTransmissionUnits.Add((BaseTransmissionData)PrivatizeAggregateTransmissionData(aggregateTransmission, visited, behavior));
                        break;
                    default:
                        // Children of any other type are kept as the same instance.
                        outputTransmissionUnits.Add(transmissionUnit);
                        break;
                }
            }

            // The output copies client info, configuration, metadata, Id and CreationTime from the
            // input around the new child list.
            var outputTransmissionData = new AggregateTransmissionData(aggregateTransmissionData.ClientInfo,
                aggregateTransmissionData.Configuration,
                outputTransmissionUnits,
                aggregateTransmissionData.CustomPayloadMetadata)
            {
                Id = aggregateTransmissionData.Id,
                CreationTime = aggregateTransmissionData.CreationTime
            };

            return outputTransmissionData;
        }

        /// <summary>
        /// Builds the replacement item list for one payload unit from the table and transform
        /// passed in, so the same routine serves both masking and hashing. Each returned item is a
        /// new object with a reserialized blob and AnonymizedData set; the input items are not
        /// modified.
        /// </summary>
        private IEnumerable<DatatypeItem>? AnonymizePayloadUnit(PayloadUnit payloadUnit, Dictionary<DatatypeId,
            (List<string> accessChain, List<string> valuesToMask)> piiFields, Func<string, string> transformFunc)
        {
            var items = new List<DatatypeItem>();

            // Content is enumerated here for the count and again by the loop below.
            _log.Trace((string)$"Anonymizing Payload Unit. Count: {payloadUnit.Content.Count()}");

            // Any item whose datatype kind does not match, which fails to deserialize, or whose
            // transformation throws, is left out of the returned list. That item is dropped from
            // the rebuilt payload unit rather than passed through unprivatized; the other items
            // are kept.
            foreach (var i in payloadUnit.Content)
            {
                try
                {
                    IMessage? deserializedValue = null;
                    DatatypeId datatypeId = payloadUnit.DatatypeId;
                    // We must make a copy of the access chain because it will be removed later if it is applied
                    List<string>? accessChain = new List<string>(piiFields[datatypeId].Item1!);
                    // Copied so that nothing done for one item can change the list stored in the
                    // table.
                    List<string>? valuesToMask = new List<string>(piiFields[datatypeId].Item2);

                    // Each of the three kinds is handled only when the datatype's registered kind
                    // and the item's runtime interface agree; the message type to deserialize into
                    // comes from the matching vault section.
                    if (DatatypeMetadataVault.IsCollectionDatatype(datatypeId) && i is ICollectionDatatypeItem collectionDatatypeItem)
                    {
                        deserializedValue = collectionDatatypeItem.Deserialize(DatatypeMetadataVault.Collection.GetDatatypeType(datatypeId));

                        if (deserializedValue is not null)
                        {
                            // Nested element logic
                            if (accessChain?.Any() == true)
                            {
                                // A non-empty chain means the fields live on nested messages. The
                                // nested transform edits them in place and returns the root, or
                                // null when the final property is not a message; a null here makes
                                // the ToByteArray call below throw, so the catch drops the item.
                                deserializedValue = TransformNestedPiiData(deserializedValue, accessChain, valuesToMask!, transformFunc);
                            }
                            else
                            {
                                deserializedValue = TransformPIIData(deserializedValue, valuesToMask!, transformFunc);
                            }

                            // The rebuilt item copies the collection metadata and replaces only
                            // the blob, marking it as anonymized.
                            items.Add(new Torritix.TechHub.Common.CollectionDatatypeItem()
                            {
                                ItemId = collectionDatatypeItem.ItemId,
                                CollectionId = collectionDatatypeItem.CollectionId,
                                Interval = collectionDatatypeItem.Interval,
                                Timestamp = collectionDatatypeItem.Timestamp,
                                PluginId = collectionDatatypeItem.PluginId,
                                PluginVersion = collectionDatatypeItem.PluginVersion,
                                SerializedBlob = deserializedValue.ToByteArray(),
                                AnonymizedData = true
                            });
                        }
                    } 
                    else if (DatatypeMetadataVault.IsAnalysisDatatype(datatypeId) && i is IAnalysisDatatypeItem analysisDatatypeItem)
                    {
                        deserializedValue = i.Deserialize(DatatypeMetadataVault.Analysis.GetDatatypeType(datatypeId));

                        if (deserializedValue is not null)
                        {
                            // Nested element logic
                            if (accessChain?.Any() == true)
                            {
                                deserializedValue = TransformNestedPiiData(deserializedValue, accessChain, valuesToMask!, transformFunc);
                            }
                            else
                            {
                                deserializedValue = TransformPIIData(deserializedValue, valuesToMask!, transformFunc);
                            }

                            // Analysis items keep their score, type, details, time window and
                            // quality fields; only the blob changes.
                            items.Add(new Torritix.TechHub.Common.AnalysisDatatypeItem()
                            {
                                AnalysisId = analysisDatatypeItem.AnalysisId,
                                AnalysisScore = analysisDatatypeItem.AnalysisScore,
                                AnalysisType = analysisDatatypeItem.AnalysisType,
                                CollectionDetails = analysisDatatypeItem.CollectionDetails,
                                FromTime = analysisDatatypeItem.FromTime,
                                ToTime = analysisDatatypeItem.ToTime,
                                InputQuality = analysisDatatypeItem.InputQuality,
                                ItemId = analysisDatatypeItem.ItemId,
                                PluginId = analysisDatatypeItem.PluginId,
                                PluginVersion=analysisDatatypeItem.PluginVersion,
                                Timestamp = analysisDatatypeItem.Timestamp,
                                SerializedBlob = deserializedValue.ToByteArray(),
                                AnonymizedData = true
                            });
                        }
                    }
                    else if (DatatypeMetadataVault.IsAlertDatatype(datatypeId) && i is IAlertDatatypeItem alertDatatypeItem)
                    {
                        deserializedValue = i.Deserialize(DatatypeMetadataVault.Alert.GetDatatypeType(datatypeId));

                        if (deserializedValue is not null)
                        {
                            // Nested element logic
                            if (accessChain?.Any() == true)
                            {
                                deserializedValue = TransformNestedPiiData(deserializedValue, accessChain, valuesToMask!, transformFunc);
                            }
                            else
                            {
                                deserializedValue = TransformPIIData(deserializedValue, valuesToMask!, transformFunc);
                            }

                            // Alert items keep their score, type, collection and analysis details,
                            // time window and quality; only the blob changes.
                            items.Add(new Torritix.TechHub.Common.AlertDatatypeItem()
                            {
                                AlertId = alertDatatypeItem.AlertId,
                                AlertScore = alertDatatypeItem.AlertScore,
                                AlertType = alertDatatypeItem.AlertType,
                                CollectionDetails = alertDatatypeItem.CollectionDetails,
                                AnalysisDetails = alertDatatypeItem.AnalysisDetails,
                                FromTime = alertDatatypeItem.FromTime,
                                ToTime = alertDatatypeItem.ToTime,
                                InputQuality = alertDatatypeItem.InputQuality,
                                ItemId = alertDatatypeItem.ItemId,
                                PluginId = alertDatatypeItem.PluginId,
                                PluginVersion = alertDatatypeItem.PluginVersion,
                                Timestamp = alertDatatypeItem.Timestamp,
                                SerializedBlob = deserializedValue.ToByteArray(),
                                AnonymizedData = true
                            });
                        }
                    }

                    // Reached for items of no matching kind or whose deserialization gave null;
                    // such items are not added. The logged message ends with the item id unless
                    // ItemId.IsAll is true.
                    if (deserializedValue == null)
                    {
                        _log.Error((string)$"{nameof(AnonymizePayloadUnit)} cannot deserialize or anonymize {datatypeId}{(i!.ItemId.IsAll ? "." : $", item \"{i!.ItemId}\".")}");
                    }
                }
                catch (Exception ex)
                {
                    // Errors are contained per item, so the loop continues with the next item.
                    _log?.Error(ex, $"Exception while anonymizing an item of datatype \"{payloadUnit.DatatypeId}\"; the item is left out");
                }
            }

            return items;
        }

        /// <summary>
        /// Rewrites each named field of one message in place through its protobuf descriptor and
        /// returns the same message.
        /// </summary>
        private IMessage? TransformPIIData(IMessage deserializedValue, List<string> valuesToMask, Func<string, string> transformFunc)
        {
            foreach (var valueToMask in valuesToMask)
            {
                // Each name in valuesToMask must exist on the message descriptor. If it does not,
                // FindFieldByName returns null, the next line throws, and the current item is left
                // out of the payload unit.
                var fieldDescriptor = deserializedValue.Descriptor.FindFieldByName(valueToMask);
                var valueBeforeAnonymizing = fieldDescriptor.Accessor.GetValue(deserializedValue);

                _log?.Trace("Anonymizing Datatype Name: " + fieldDescriptor.Name);
                // Unset or null values are skipped and keep their value.
                if (valueBeforeAnonymizing == null)
                {
                    _log?.Warning("Datatype value before anonymizing is null");
                    continue;
                }

                if (valueBeforeAnonymizing is string stringData)
                {
                    // Empty strings are left alone, so an empty field never turns into a
                    // transformed empty string.
                    if (string.IsNullOrEmpty(stringData))
                    {
                        _log?.Warning("Datatype value before anonymizing is empty");
                        continue;
                    }
                    var anonymizedValue = transformFunc(stringData);

                    // An empty transform result leaves the original value in place rather than
                    // blanking the field.
                    if (string.IsNullOrEmpty(anonymizedValue))
                    {
                        _log?.Warning("Datatype Value after anonymizing is empty");
                    }
                    else
                    {
                        fieldDescriptor.Accessor.SetValue(deserializedValue, anonymizedValue);
                    }
                }
                else
                {
                    // Non-string fields such as numbers are transformed through their text form
                    // and then folded back into a number of the field's own type.
                    try
                    {
                        // handle ulong or any other data type
                        string stringValue = valueBeforeAnonymizing.ToString();
                        var anonymizedValue = transformFunc(stringValue);

                        if (string.IsNullOrEmpty(anonymizedValue))
                        {
                            _log?.Warning("Non-string datatype value after anonymizing is empty");
                        }
                        else
                        {
                            // Reads the first 8 UTF-8 bytes of the transformed text as an Int64 in
                            // machine byte order and takes its absolute value. For text starting
                            // with eight '0' characters each byte is 0x30, so the result is
                            // 3472328296227680304.
                            long hashedNumber = ExtractFirst8BytesToInt64(anonymizedValue);
                            // ulong takes the non-negative long; uint keeps the low 32 bits; int
                            // keeps the low 31 bits, so it is never negative. For the example
                            // above both uint and int get 808464432. Any other type receives the
                            // long as is.
                            fieldDescriptor.Accessor.SetValue(deserializedValue, valueBeforeAnonymizing switch
                            {
                                ulong => (object)(ulong)hashedNumber,
                                uint => (uint)(hashedNumber & uint.MaxValue),
                                int => (int)(hashedNumber & int.MaxValue),
                                _ => hashedNumber
                            });
                        }

                        // Needs at least 8 bytes: shorter text makes BitConverter throw, and
                        // Math.Abs throws on long.MinValue. Both land in the catch below, leaving
                        // the field unchanged.
                        static long ExtractFirst8BytesToInt64(string value)
                        {
                            // Convert the string to a byte array
                            byte[] bytes = Encoding.UTF8.GetBytes(value);

                            // Extract the first 8 bytes and convert them to an int64
                            return Math.Abs(BitConverter.ToInt64(bytes, 0));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures in the numeric path are logged and the loop goes on to the next
                        // field; the item itself is kept.
                        _log?.Error(ex, "Unexpected type " + valueBeforeAnonymizing.GetType().Name + " to be set");
                    }
                }
            }

            return deserializedValue;
        }

        /// <summary>
        /// Walks accessChain one property per call using reflection on the generated message class,
        /// then applies TransformPIIData to the message or messages at the end. Chain entries are
        /// CLR property names, while valuesToMask are descriptor field names. All edits are made in
        /// place, and the root passed in is returned.
        /// </summary>
        private IMessage? TransformNestedPiiData(IMessage deserializedValue, List<string> accessChain, List<string> valuesToMask, Func<string, string> transformFunc)
        {
            // A null or empty chain leaves nothing to walk.
            if (accessChain?.Any() != true)
            {
                return deserializedValue;
            }

            // Go one layer in
            string propertyName = accessChain.First();
            // The head is removed from a copy, so the caller's list and the chain stored in the
            // table stay intact.
            var accessChainCopy = new List<string>(accessChain);
            accessChainCopy.RemoveAt(0);

            // Get the members contained in that layer
            var property = deserializedValue.GetType().GetProperty(propertyName);
            // A misspelled chain entry throws here. That exception leaves the current item out
            // of the payload unit.
            if (property == null)
            {
                throw new Exception($"Error when parsing Datatype, property {propertyName} does not exist in provided Datatype {deserializedValue}");
            }

            var propertyValue = property.GetValue(deserializedValue);
            // An unset nested message throws as well, which drops the whole item rather than
            // skipping only this branch.
            if (propertyValue == null)
            {
                throw new Exception($"Error when parsing Datatype, property {propertyName} is null in provided Datatype {deserializedValue}");
            }

            // If we are out of layers, the time has come. Actually perform the access and mask.
            if (!accessChainCopy.Any())
            {
                // We know that if we are here, the data should be IEnumerable<IMessage> or IMessage. Essentially MergeableMessage or RepeatedMergeableMessage
                if (propertyValue is IEnumerable<IMessage> enumerableMessage)
                {
                    // Repeated message fields match IEnumerable<IMessage> through covariance, so
                    // every element of the repeated field is transformed.
                    foreach (var message in enumerableMessage)
                    {
                        // This layer could merge any number of hops. Thus we must explicit call the TransformPIIData function.
                        TransformPIIData(message, valuesToMask!, transformFunc);
                    }
                }
                else if (propertyValue is IMessage message)
                {
                    // This layer may only contain 1 hop, use the normal TransformPIIData function.
                    TransformPIIData(message, valuesToMask!, transformFunc);
                }
                else
                {
                    // A final property that is neither a message nor a sequence of messages gives
                    // null. At the top level that drops the item; from a recursive call the null
                    // is ignored.
                    return null;
                }

                return deserializedValue;
            }

            // More layers exist... outsource to ourself
            if (propertyValue is IEnumerable<IMessage> enumerableMessages)
            {
                // Each element of a repeated layer is walked with its own copy of the remaining
                // chain. The recursive calls' return values are not used, because the edits have
                // already happened in place.
                foreach (var message in enumerableMessages)
                {
                    TransformNestedPiiData(message, [.. accessChainCopy], valuesToMask!, transformFunc);
                }
            }
            else if (propertyValue is IMessage message)
            {
                TransformNestedPiiData(message, accessChainCopy, valuesToMask!, transformFunc);                
            }
            else
            {
                return null;
            }

            return deserializedValue; 
        }

        /// <summary>
        /// Produces the hash text for one value. It tries the configured one-way transformation
        /// first, then DeterministicGuid.Create with Guid.Empty and the data, then SHA-1 hex.
        /// </summary>
        private string HashData(string data)
        {
            string hashedValue = string.Empty;

            hashedValue = _piiTransformations.ApplyTransformation(PIITransformationType.OneWay, data);
            _log?.Trace("PIITransformationType.OneWay hash value: " + hashedValue);

            // Used only when the transformation service returned null or an empty string.
            if (string.IsNullOrEmpty(hashedValue))
            {
                // GUID : {00000000-0000-0000-0000-000000000000}
                hashedValue = DeterministicGuid.Create(Guid.Empty, data).ToString();
                _log?.Trace("DeterministicGuid hash value: " + hashedValue);
            }

            if (string.IsNullOrEmpty(hashedValue))
            {
                using var sha1 = SHA1.Create();
                var hashBytes = sha1.ComputeHash(Encoding.UTF8.GetBytes(data));
                hashedValue = BitConverter.ToString(hashBytes).Replace("-", "").ToLower();
                _log?.Trace("SHA-1 hash value: " + hashedValue);
            }

            // Whatever the source, hyphens are removed and letters lower-cased, so a GUID result
            // becomes 32 hex characters.
            hashedValue = hashedValue.Replace("-", "").ToLower();
            _log?.Trace("Anonymized Data Value: " + hashedValue);
            return hashedValue;
        }

        /// <summary>
        /// Collects names of real user profiles: a folder under C:\Users counts only if it holds an
        /// NTUSER.DAT file and is neither in the excluded set nor named defaultuser followed by
        /// digits. For example, Public and defaultuser0 are skipped, while user1 with an NTUSER.DAT
        /// file is kept.
        /// </summary>
        private List<string> TokenForMasking()
        {
            string usersFolder = @"C:\Users";
            var usernames = new List<string>();

            // Without that folder the list stays empty, and masking changes nothing.
            if (!Directory.Exists(usersFolder))
            {
                _log?.Trace("Directory " + usersFolder + " does not exist.");
                return usernames;
            }

            // Matches whole names such as defaultuser0 or DefaultUser12, case-insensitively; a
            // bare defaultuser has no digits and is not matched.
            var tempUserPattern = new Regex(@"^defaultuser\d+$", RegexOptions.IgnoreCase);

            foreach (var folder in Directory.GetDirectories(usersFolder))
            {
                string username = Path.GetFileName(folder);
                string ntuserPath = Path.Combine(folder, "NTUSER.DAT");

                bool isExcluded = _excludedNames.Contains(username) || tempUserPattern.IsMatch(username);

                if (File.Exists(ntuserPath) && !isExcluded)
                {
                    usernames.Add(username);
                }
            }

            return usernames;
        }

        /// <summary>
        /// Replaces each case-insensitive occurrence of every collected user name with the
        /// placeholder, anywhere in the string and not only as a path segment. With user1
        /// collected, C:\Users\USER1\app.exe becomes C:\Users\$USER_NAME$\app.exe. Names are
        /// applied in list order to the running result.
        /// </summary>
        private string MaskData(string data)
        {
            string masked = data;

            foreach (var user in _tokenForMasking)
            {
                // Empty names are skipped because string.Replace throws on an empty old value.
                if (!string.IsNullOrEmpty(user) && masked.Contains(user, StringComparison.OrdinalIgnoreCase))
                {
                    masked = masked.Replace(user, UserTokenToken, StringComparison.OrdinalIgnoreCase);
                }
            }

            return masked;
        }

        #endregion

        #region Masking Methods

        /// <summary>
        /// Mask only the PII data using <see cref="TransmissionDataUnit"/> and returns the masked TDU.
        /// </summary>
        /// <param name="tdu"></param>
        /// <returns></returns>
        public Task<TransmissionDataUnit> MaskAsync(TransmissionDataUnit tdu)
        {
            // Masking only: hash-only datatypes pass through unchanged, and datatypes in both
            // tables are masked but not hashed.
            return AnonymizeInternalAsync(tdu, PrivacyBehavior.Mask);
        }
        /// <summary>
        /// Flags so both behaviors can be combined; AnonymizeAsync passes Mask | Hash, value 3.
        /// </summary>
        [Flags]
        private enum PrivacyBehavior
        {
            Mask = 1,
            Hash = 2
        }

        #endregion

        #region IFrameworkPlugin methods

        /// <summary>
        /// Returns information about the plugin that will be used by telemetry to monitor and log the plugin usage.
        /// </summary>
        public AgentPluginInfo GetAgentPluginInfo()
        {
            // Returns the same instance on every call.
            return _pluginInfo;
        }

        /// <summary>
        /// Called when the plugin has started.
        /// </summary>
        public void OnStartPlugin()
        {
            // Only traces entry and exit; all setup happens in the constructor.
            using (DebugEx.TraceEntryAndExit("Privacy.OnStartPlugin"))
            {
            }
        }

        /// <summary>
        /// Called when the plugin has stopped.
        /// </summary>
        public void OnStopPlugin()
        {
            // Only traces entry and exit; nothing is released here.
            using (DebugEx.TraceEntryAndExit("Privacy.OnStopPlugin"))
            {
            }
        }

        #endregion
    }
}
