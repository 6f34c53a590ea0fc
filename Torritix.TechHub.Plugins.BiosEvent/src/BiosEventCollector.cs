/*
 * Collects BIOS events delivered by the system notification plugin, caches them, and hands them to
 * the platform in batches. OnStart subscribes OnBiosEventHandler to a listener, and OnStop
 * disposes of that listener. Each event is stored as BiosEventData. When it is a system event
 * whose raw bytes parse into an adapter or Type-C record, it is also stored as
 * ChargerBiosEventInfo, and each store is followed by a value-changed notification. The two
 * collection methods drain their cache under the same lock the handler uses, so each cached item
 * is returned once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Instrumentation;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins.SystemNotification;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Sdk.Exceptions;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using ItemId = Torritix.TechHub.Sdk.Common.Identifiers.ItemId;
using Torritix.TechHub.Sdk.Common.Identifiers;
using static Torritix.TechHub.Datatypes.BiosEventData.Types;
using Torritix.TechHub.Plugins.CommonPlatformServices.Utilities;
using static Torritix.TechHub.Plugins.BiosEventCollector;
namespace Torritix.TechHub.Plugins;

/// <summary>
/// BIOS Event data collector
/// </summary>
[DtpPlugin(Id, Name, Description)]
[PluginRequires(Id = "{b06f1a67-adc4-44e2-9cb8-d178e3d5f0c5}")] // ISystemNotificationSupport - depend on system notification support
public class BiosEventCollector : BaseCollectorPlugin
{
    //  *** IMPORTANT:  Each Collector Plugin needs a unique dtpplugin id.  This id is specified in the DtpPlugin attribute of the class.
    //      Additionally, each collector plugin needs unique DatatypeIds and ItemIds specified when calling 
    //      OnSensorValueChanged so that the datatype value data collected by the collector plugin can be uniquely identified and fetched.

    /// <summary>
    /// Unique id of this collector plugin
    /// </summary>
    private const string Id = @"{4192874a-6bad-4c73-a6d0-8486a8333699}";

    /// <summary>
    /// plugin name
    /// </summary>
    private const string Name = "BIOS Event Collector Plugin";
    /// <summary>
    /// Passed to the base constructor as the logging identifier.
    /// </summary>
    private const string LogId = "BiosEvtCol";

    /// <summary>
    /// Description
    /// </summary>
    private const string Description = "Collect BIOS Event data";

    /// <summary>
    /// Event Listener to receive BIOS event
    /// </summary>
    private IEventListener? _eventListener;

    /// <summary>
    /// Error message is for the event listener
    /// </summary>
    internal const string ErrorMessage = "Failure during the collection of BIOS event data.";

    /// <summary>
    /// ItemId to target this plugin so that the correct instance fetches the collected data
    /// </summary>
    private readonly ItemId _biosEventItemId = new ItemId("BiosEvent");

    /// <summary>
    /// ItemId for ChargerBiosEventInfo
    /// </summary>
    private readonly ItemId _chargerBiosEventItemId = new ItemId("ChargerBiosEvent");

    /// <summary>
    /// Cache for the BIOS event data received by the handler
    /// </summary>
    private readonly List<(BiosEventData, DateTimeOffset)> _cacheForBiosEventData = [];

    /// <summary>
    /// Cache for the charger bios event data
    /// </summary>
    private readonly List<(ChargerBiosEventInfo, DateTimeOffset)> _cacheForChargerBiosEventInfo = [];

    /// <summary>
    /// Lookup table for <see cref="Impact"/> from <see cref="ChargerBiosEventInfo"/>
    /// </summary>
    private IReadOnlyDictionary<int, Impact> _impact =
        new Dictionary<int, Impact>()
        {
            {1, Impact.NoPower},
            {2, Impact.BattNoChg},
            {4, Impact.SysSlow},
            {8, Impact.BattChgSlow},
            {16, Impact.NoExpChg}
        };

    /// <summary>
    /// Lookup table for <see cref="CauseSingleAdapter"/> from <see cref="ChargerBiosEventInfo"/>
    /// </summary>
    private IReadOnlyDictionary<int, CauseSingleAdapter> _causeSingleAdapter =
            new Dictionary<int, CauseSingleAdapter>()
        {
            {1, CauseSingleAdapter.Unknown},
            {2, CauseSingleAdapter.LessThanSysMin},
            {4, CauseSingleAdapter.LessThanExpChg},
            {8, CauseSingleAdapter.LessThanSysNvdc}
        };

    /// <summary>
    /// Lookup table for <see cref="CauseDualAdapter"/> from <see cref="ChargerBiosEventInfo"/>
    /// </summary>
    private IReadOnlyDictionary<int, CauseDualAdapter> _causeDualAdapter =
            new Dictionary<int, CauseDualAdapter>()
        {
            {1, CauseDualAdapter.IsError},
            {2, CauseDualAdapter.IsPoweredByPrimaryAdapter},
            {4, CauseDualAdapter.DockLessThanSysMin},
            {8, CauseDualAdapter.NbLessThanSysMin},
            {16, CauseDualAdapter.DockLessThanExpChg},
            {32, CauseDualAdapter.NbLessThanExpChg},
            {64, CauseDualAdapter.DockUnknown},
            {128, CauseDualAdapter.NbUnknown}
        };

    /// <summary>
    /// Lookup table for <see cref="TypeCStatus"/> from <see cref="ChargerBiosEventInfo"/>
    /// </summary>
    private IReadOnlyDictionary<int, TypeCStatus> _typeCStatus =
        new Dictionary<int, TypeCStatus>()
    {            
        {1, TypeCStatus.NonPDPort},
        {2, TypeCStatus.OverPowerRequest},
        {4, TypeCStatus.DockOnNonPowerPort},
        {8, TypeCStatus.Overcurrent},
        {16, TypeCStatus.MultiplePowerSources}
    };

    /// <summary>
    /// Collector for BIOS Event data
    /// </summary>
    /// <param name="agent">The agent.</param>
    public BiosEventCollector(IAgent agent)
        : base(LogId)
    {
        // Kept for OnStart, which looks up the system notification plugin through the agent's
        // plugin manager.
        _agent = agent;
    }

    /// <summary>
    /// Registered on event receiver to receive BIOS event
    /// </summary>
    public override void OnStart()
    {
        using (DebugEx.TraceEntryAndExit())
        {
            try
            {
                // Throwing when the plugin is absent sends that case into the catch below, so a
                // missing plugin is logged like any other registration failure and _eventListener
                // stays null.
                var sns = _agent.PluginManager.FindPlugin<ISystemNotificationSupport>() ??
                              throw new PluginNotReadyException("plugin of ISystemNotificationSupport is not found");
                // The handler is bound before RunAsync starts delivery. Events then reach
                // OnBiosEventHandler independently of the collection methods, which is why both
                // caches are guarded by locks.
                _eventListener = sns.GetEventListener<BiosEvent>(OnBiosEventHandler);
                _eventListener.RunAsync();
            }
            catch (Exception ex)
            {
                // The error is logged rather than rethrown, so OnStart returns normally even when
                // no listener was created.
                _log.Error($"{nameof(BiosEventCollector)}: failed to register BiosEvent").Debug(ex);
            }
        }
    }

    /// <summary>
    /// Deregistered on event receiver to stop receiving BIOS event
    /// </summary>
    public override void OnStop()
    {
        using (DebugEx.TraceEntryAndExit())
        {
            try
            {
                // If OnStart never assigned a listener, the null-forgiving operator does not stop
                // the NullReferenceException; the catch below logs it.
                _eventListener!.Dispose();
            }
            catch (Exception ex)
            {
                _log.Error($"{nameof(BiosEventCollector)}: failed to deregister BiosEvent").Debug(ex);
            }
        }
    }


    /// <summary>
    /// Perform collection of BIOS Event data.  CollectedDatatype is batched and returned to caller.
    /// </summary>
    [CollectionMethod]
    private List<CollectionDatatypeItem<BiosEventData>> CollectBiosEventData(ItemId itemId, CancellationToken cancellationToken)
    {
        var list = new List<CollectionDatatypeItem<BiosEventData>>();

        // This locks the list itself, the same object OnBiosEventHandler locks, so an event cannot
        // be added between the copy and the Clear and then lost.
        lock (_cacheForBiosEventData)
        {
            // Every cached entry becomes one item tagged with _biosEventItemId. It is stamped with
            // the receive time stored beside it, not the event's occurrence time. The itemId
            // argument is not used to filter.
            list = _cacheForBiosEventData
                        .Select(i => new CollectionDatatypeItem<BiosEventData>(i.Item1, _biosEventItemId, i.Item2))
                        .ToList();
            _cacheForBiosEventData.Clear();
            // Clear the cache after data is obtained.
        }

        return list;
    }

    /// <summary>
    /// Perform collection of ChargerBiosEventInfo data. CollectedDatatype is batched and returned to caller.
    /// </summary>
    [CollectionMethod]
    private List<CollectionDatatypeItem<ChargerBiosEventInfo>> CollectBiosEventChargerData(ItemId itemId, CancellationToken cancellationToken)
    {
        var list = new List<CollectionDatatypeItem<ChargerBiosEventInfo>>();
        // Same drain pattern as CollectBiosEventData, but on the charger cache's own lock, so this
        // cache and the raw event cache are locked independently.
        lock (_cacheForChargerBiosEventInfo)
        {
            // Items are tagged with _chargerBiosEventItemId, the same id the change notification
            // for this datatype uses.
            list = _cacheForChargerBiosEventInfo
                       .Select(i => new CollectionDatatypeItem<ChargerBiosEventInfo>(i.Item1, _chargerBiosEventItemId, i.Item2))
                       .ToList();
            _cacheForChargerBiosEventInfo.Clear();
            // Clear the cache after the data is obtained.
        }

        return list;
    }

    /// <summary>
    /// Handler to receive BIOS event
    /// </summary>
    public void OnBiosEventHandler(BiosEvent arg)
    {
        // Caching happens before any charger parsing, so the raw event is kept even when parsing
        // fails or the event is not a system event.
        lock (_cacheForBiosEventData)
        {
            // The payload is copied into a ByteString, and UtcNow records when the event was
            // received, which is the time the collection method returns. Timestamp.FromDateTime
            // accepts only DateTime values of UTC kind, so OccurrenceTime is expected to be UTC.
            _cacheForBiosEventData.Add((new BiosEventData()
            {
                Type = ConvertToBiosEventDataType(arg.Type),
                RawData = ByteString.CopyFrom(arg.Data),
                TimeStamp = Timestamp.FromDateTime(arg.OccurrenceTime)
            }, DateTimeOffset.UtcNow));
        }

        // notify platform
        OnDatatypeValueChanged(new DatatypeValueChangedArg(
            (DateTimeOffset)arg.OccurrenceTime,
            new BiosEventData().Metadata.DatatypeId, _biosEventItemId));

        // Not system event, don't need to parse it for ChargerBiosEventInfo
        if (arg.Type != BiosEvent.EventType.SystemEvent)
        {
            _log.Trace($"{nameof(BiosEventCollector)}: {nameof(BiosEvent)} type {arg.Type} is not {nameof(BiosEvent.EventType.SystemEvent)}. Skip.");
            return;
        }

        SystemEvent systemEvent;
        // try parse this data for charger data
        try
        {
            // Any exception from parsing is logged and ends handling. The BiosEventData already
            // cached and notified above is unaffected.
            systemEvent = ParseChargerEvent(arg.Data);
        }
        catch (Exception ex)
        {
            _log.Error($"{nameof(BiosEventCollector)}: failed to parse System event").Debug(ex);
            return;
        }        

        // A null result means ParseChargerEvent returned a NullEvent: the data was too short, had
        // the wrong length for its subtype, or had an unrecognised subtype.
        ChargerBiosEventInfo? chargerBiosEventInfo = CreateChargerBiosEventInfo(arg, systemEvent);
        if (chargerBiosEventInfo == null)
        {
            _log.Trace($"{nameof(BiosEventCollector)}: no valid data for ChargerBiosEventInfo");
            return;
        }

        // Uses the charger cache's own lock, matching CollectBiosEventChargerData.
        lock (_cacheForChargerBiosEventInfo)
        {
            _cacheForChargerBiosEventInfo.Add((chargerBiosEventInfo, DateTimeOffset.UtcNow));
        }

        // notify platform
        OnDatatypeValueChanged(new DatatypeValueChangedArg(
            (DateTimeOffset)arg.OccurrenceTime,
            new ChargerBiosEventInfo().Metadata.DatatypeId, _chargerBiosEventItemId));
    }

    /// <summary>
    /// Builds the charger record from the parsed event by copying the occurrence time and wattages,
    /// then appending impacts and then causes. A NullEvent returns null before AddCausesToData is
    /// reached, which matters because NullEvent throws NotSupportedException there.
    /// </summary>
    private ChargerBiosEventInfo? CreateChargerBiosEventInfo(BiosEvent arg, SystemEvent @event)
    {
        if(@event is NullEvent)
        {
            return null;
        }

        var data = new ChargerBiosEventInfo()
        {
            Timestamp = Timestamp.FromDateTime(arg.OccurrenceTime),
            AttachedAdapterWattage = @event.AttachedAdapterWattage,
            MinimumRequiredAdapterWattage = @event.RequiredWattage,
        };

        // For a TypeCEvent, Impacts is never set, so no impacts are added and only causes from
        // PdErrror appear.
        @event.AddImpactsToData(data);
        @event.AddCausesToData(data);

        return data;
    }

    /// <summary>
    /// Converts the specified BIOS event type to the corresponding BIOS event data type.
    /// </summary>
    /// <param name="type">The BIOS event type to convert.</param>
    /// <returns>The corresponding BIOS event data type.</returns>
    public static BiosEventData.Types.EventType ConvertToBiosEventDataType(BiosEvent.EventType type)
    {
        // AcSti and SystemEvent are mapped by name; any other value is cast by its number, so
        // those members rely on both enums sharing numbers. For example, a source value of 5
        // becomes data type value 5 whether or not that type defines it.
        return type switch
        {
            BiosEvent.EventType.AcSti => BiosEventData.Types.EventType.Acsti,
            BiosEvent.EventType.SystemEvent => BiosEventData.Types.EventType.SystemEvent,
            _ => (BiosEventData.Types.EventType)type,
        };
    }

    /// <summary>
    /// Parses a charger event from BIOS charger event data.
    /// </summary>
    internal SystemEvent ParseChargerEvent(byte[] data)
    {
        // Works on a span over the array so the slices below read without copying.
        var systemEvent = data.AsSpan();
        // At least 4 bytes are needed because the subtype sits in bytes 2 and 3; bytes 0 and 1 are
        // not read anywhere in this method.
        if (!IsLengthValidForSubType(systemEvent))
        {
            _log.Error($"insufficient data length to parse the subtype: {systemEvent.Length}");
            return new NullEvent();
        }

        // BitConverter reads in the machine's byte order. On a little-endian machine, bytes 02 00
        // at offsets 2 and 3 give 2, which is DualAdapter.
        SubSystemEventType subType = (SubSystemEventType)BitConverter.ToUInt16(systemEvent.Slice(2, 2));

        // The local functions capture subType and the lookup-table fields. Single-adapter causes
        // come from the 16-bit value at bytes 6–7, passed with _causeSingleAdapter, whose keys are
        // the single bits 1, 2, 4 and 8.
        AdapterEvent CreateSingleAdapterEvent(
            Span<byte> systemEvent)
        {            
            var cause = new SingleAdapterCauses(
                    BitMaskHelper.GetValuesFromBitMaskData<CauseSingleAdapter>(
                        _causeSingleAdapter,
                        BitConverter.ToUInt16(systemEvent.Slice(6, 2))));
            return new AdapterEvent
            {
                SubType = subType,
                AttachedAdapterWattage = GetAttachedAdapterWattage(systemEvent),
                AttachedDockAdapterWattage = GetAttachedDockAdapterWattage(systemEvent),
                RequiredWattage = GetRequiredWattage(systemEvent),
                AdapterCauses = cause,
                Impacts = GetImpacts(systemEvent)
            };
        }

        // Same layout as the single-adapter case; only the cause table differs, with
        // _causeDualAdapter covering bits 1 through 128.
        AdapterEvent CreateDualAdapterEvent(
            Span<byte> systemEvent)
        {
            var cause = new DualAdapterCauses(
                    BitMaskHelper.GetValuesFromBitMaskData<CauseDualAdapter>(
                        _causeDualAdapter,
                        BitConverter.ToUInt16(systemEvent.Slice(6, 2))));
            return new AdapterEvent
            {
                SubType = subType,
                AttachedAdapterWattage = GetAttachedAdapterWattage(systemEvent),
                AttachedDockAdapterWattage = GetAttachedDockAdapterWattage(systemEvent),
                RequiredWattage = GetRequiredWattage(systemEvent),
                AdapterCauses = cause,
                Impacts = GetImpacts(systemEvent)
            };
        }

        // A Type-C record keeps only the status bits at bytes 6–7, passed with _typeCStatus. Its
        // wattages and impacts stay null.
        TypeCEvent CreateTypeCAdapterEvent(
            Span<byte> systemEvent)
        {
            return new TypeCEvent
            {
                SubType = subType,
                PdErrror = BitMaskHelper.GetValuesFromBitMaskData<TypeCStatus>(
                                _typeCStatus,
                                BitConverter.ToUInt16(systemEvent.Slice(6, 2)))                
            };
        }

        // Each getter repeats the 14-byte check. The creators above run only after
        // ParseChargerEvent has checked that length, so these throws are not reached from them.
        ushort GetAttachedAdapterWattage(Span<byte> systemEvent)
        {
            if (!IsLengthValidForAdapterEvent(systemEvent))
            {
                throw new ArgumentOutOfRangeException(nameof(systemEvent), "Insufficient data for AttachedAdapterWattage.");
            }

            // A single byte at offset 4 is widened to ushort, so the value ranges from 0 to 255.
            return systemEvent[4];
        }

        ushort GetAttachedDockAdapterWattage(Span<byte> systemEvent)
        {
            if (!IsLengthValidForAdapterEvent(systemEvent))
            {
                throw new ArgumentOutOfRangeException(nameof(systemEvent), "Insufficient data for AttachedDockAdapterWattage.");
            }

            return systemEvent[4];
        }

        ushort GetRequiredWattage(Span<byte> systemEvent)
        {
            if (!IsLengthValidForAdapterEvent(systemEvent))
            {
                throw new ArgumentOutOfRangeException(nameof(systemEvent), "Insufficient data for RequiredWattage.");
            }

            // A single byte at offset 10, so the required wattage ranges from 0 to 255.
            return systemEvent[10];
        }

        List<Impact> GetImpacts(Span<byte> systemEvent)
        {
            if (!IsLengthValidForAdapterEvent(systemEvent))
            {
                throw new ArgumentOutOfRangeException(nameof(systemEvent), "Insufficient data for Impacts.");
            }

            // Impact bits are the 16-bit value at bytes 8–9. The _impact keys are 1, 2, 4, 8 and
            // 16, so a mask of 6 covers the keys for BattNoChg and SysSlow.
            return BitMaskHelper
                    .GetValuesFromBitMaskData<Impact>(
                        _impact,
                        BitConverter.ToUInt16(systemEvent.Slice(8, 2)));
        }

        // Subtypes 0, 1 and 10 share the single-adapter layout and differ only in the SubType they
        // keep. Exactly 14 bytes are required, so a longer buffer is rejected as well as a shorter
        // one.
        if (subType == SubSystemEventType.NBAdapter 
            || subType == SubSystemEventType.DockAdapter || subType == SubSystemEventType.DockStation)
        {
            if (!IsLengthValidForAdapterEvent(systemEvent))
            {
                _log.Error($"Invalid adapter event data length: {systemEvent.Length}");
                return new NullEvent();
            }
            return CreateSingleAdapterEvent(systemEvent);
        }

        // Subtype 2 uses the same 14-byte layout but the dual-adapter cause table.
        if (subType == SubSystemEventType.DualAdapter)
        {
            if (!IsLengthValidForAdapterEvent(systemEvent))
            {
                _log.Error($"Invalid adapter event data length: {systemEvent.Length}");
                return new NullEvent();
            }

            return CreateDualAdapterEvent(systemEvent);
        }

        // Subtype 8 requires exactly 10 bytes, which covers the status word at bytes 6–7.
        if (subType == SubSystemEventType.TypeCError)
        {
            if (!IsLengthValidForTypeCEvent(systemEvent))
            {
                _log.Error($"Invalid type c event data length: {systemEvent.Length}");
                return new NullEvent();
            }

            return CreateTypeCAdapterEvent(systemEvent);
        }

        // Any other subtype yields a NullEvent, which the handler turns into no charger record.
        _log.Trace($"Not the expected event subtype {subType}, skip it.");
        return new NullEvent();
    }

    /// <summary>
    /// It checks whether the length is valid to parse for the subtype from BIOS event data.
    /// </summary>
    internal static bool IsLengthValidForSubType(Span<byte> systemEvent) => systemEvent.Length >= 4;

    /// <summary>
    /// It checks whether the length is valid to parse for an adapter event from BIOS event data.
    /// </summary>
    internal static bool IsLengthValidForAdapterEvent(Span<byte> systemEvent) => systemEvent.Length == 14;

    /// <summary>
    /// Type-C records must be exactly 10 bytes, matching the TypeCError branch of
    /// ParseChargerEvent.
    /// </summary>
    internal static bool IsLengthValidForTypeCEvent(Span<byte> systemEvent) => systemEvent.Length == 10;

    /// <summary>
    /// These wrapper records let AdapterEvent hold either cause list, and AddCausesToData picks the
    /// matching lookup table by the record's type.
    /// </summary>
    internal abstract record AdapterCauses;
    internal record SingleAdapterCauses(List<CauseSingleAdapter> cause) : AdapterCauses;
    internal record DualAdapterCauses(List<CauseDualAdapter> cause) : AdapterCauses;

    /// <summary>
    /// Base for parsed charger records. The nullable init properties stay null where a subtype does
    /// not read them, and the two Add methods copy the decoded lists into the output message.
    /// </summary>
    internal abstract class SystemEvent
    {
        internal SubSystemEventType SubType { get; init; }
        /// <summary>
        /// Set for adapter events from byte 4; null for Type-C events.
        /// </summary>
        internal ushort? AttachedAdapterWattage { get; init; }
        /// <summary>
        /// Value is set only for adapter type events
        /// </summary>
        internal ushort? AttachedDockAdapterWattage { get; init; }
        /// <summary>
        /// Set for adapter events from byte 10; null for Type-C events.
        /// </summary>
        internal ushort? RequiredWattage { get; init; }
        internal List<Impact>? Impacts { get; init; }

        internal void AddImpactsToData(ChargerBiosEventInfo data)
        {
            // The dictionary indexer throws KeyNotFoundException for an unlisted value. All five
            // Impact members are listed, so any value in Impacts maps to a SystemImpact.
            Dictionary<Impact, SystemImpact> impactLookupTable = new Dictionary<Impact, SystemImpact>
            {
                { Impact.NoPower, SystemImpact.NoPower },
                { Impact.BattNoChg, SystemImpact.BattNocharge },
                { Impact.SysSlow, SystemImpact.SlowSysfs },
                { Impact.BattChgSlow, SystemImpact.SlowBatCharge },
                { Impact.NoExpChg, SystemImpact.NoExpCharge }
            };

            // The null-conditional call leaves data.Impacts unchanged when no impacts were parsed.
            Impacts?.ForEach(x => data.Impacts.Add(impactLookupTable[x]));
        }
        /// <summary>
        /// Each subtype decides which causes to append; the base class supplies no default.
        /// </summary>
        internal abstract void AddCausesToData(ChargerBiosEventInfo data);
    }

    internal class AdapterEvent : SystemEvent
    {
        /// <summary>
        /// Holds either SingleAdapterCauses or DualAdapterCauses; any other value, including null,
        /// adds no causes.
        /// </summary>
        internal AdapterCauses? AdapterCauses { get; init; }

        internal override void AddCausesToData(ChargerBiosEventInfo data)
        {
            if (AdapterCauses is SingleAdapterCauses singleAdapterCauses)
            {
                // All four CauseSingleAdapter members are listed, so every value in the
                // single-adapter list has a mapping.
                Dictionary<CauseSingleAdapter, ChargerEventCause> singleCauseLookupTable = new Dictionary<CauseSingleAdapter, ChargerEventCause>
                    {
                        { CauseSingleAdapter.Unknown, ChargerEventCause.Unknown },
                        { CauseSingleAdapter.LessThanSysMin, ChargerEventCause.LessThanSysMin },
                        { CauseSingleAdapter.LessThanExpChg, ChargerEventCause.LessThanExpCharge },
                        { CauseSingleAdapter.LessThanSysNvdc, ChargerEventCause.LessThanSysNvdc }
                    };

                singleAdapterCauses.cause.ForEach(x => data.Causes.Add(singleCauseLookupTable[x]));
            }
            else if (AdapterCauses is DualAdapterCauses dualAdapterCauses)
            {
                // IsError and IsPoweredByPrimaryAdapter have no entry in this table.
                Dictionary<CauseDualAdapter, ChargerEventCause> dualCauseLookupTable = new Dictionary<CauseDualAdapter, ChargerEventCause>
                    {
                        { CauseDualAdapter.DockLessThanSysMin, ChargerEventCause.DockLessThanSysMin },
                        { CauseDualAdapter.NbLessThanSysMin, ChargerEventCause.NbLessThanSysMin },
                        { CauseDualAdapter.DockLessThanExpChg, ChargerEventCause.DockLessThanExpCharge },
                        { CauseDualAdapter.NbLessThanExpChg, ChargerEventCause.NbLessThanExpCharge },
                        { CauseDualAdapter.DockUnknown, ChargerEventCause.DockUnknonw },
                        { CauseDualAdapter.NbUnknown, ChargerEventCause.NbUnknown }
                    };

                // Filtering out those two flags first is required, because indexing the table with
                // them would throw KeyNotFoundException. For example, decoded values IsError and
                // DockUnknown add only DockUnknonw.
                dualAdapterCauses.cause.Where(x => x != CauseDualAdapter.IsError && x != CauseDualAdapter.IsPoweredByPrimaryAdapter)
                                        .ToList()
                                        .ForEach(x => data.Causes.Add(dualCauseLookupTable[x]));
            }

        }
    }

    internal class TypeCEvent : SystemEvent
    {
        /// <summary>
        /// Decoded Type-C status values; when this is null, no causes are added.
        /// </summary>
        internal List<TypeCStatus>? PdErrror { get; set; }

        internal override void AddCausesToData(ChargerBiosEventInfo data)
        {
            // Covers all five TypeCStatus members, so every value in PdErrror maps to a cause.
            Dictionary<TypeCStatus, ChargerEventCause> typeCCauseLookupTable = new Dictionary<TypeCStatus, ChargerEventCause>
            {
                { TypeCStatus.NonPDPort,ChargerEventCause.NonPdPort },
                { TypeCStatus.OverPowerRequest,ChargerEventCause.OverPowerRequest },
                { TypeCStatus.DockOnNonPowerPort,ChargerEventCause.DockOnNonPowerPort },
                { TypeCStatus.Overcurrent,ChargerEventCause.OverCurrent },
                { TypeCStatus.MultiplePowerSources,ChargerEventCause.MultiplePowerSources }
            };

            PdErrror?.ForEach(x => data.Causes.Add(typeCCauseLookupTable[x]));
        }
    }

    internal class NullEvent : SystemEvent
    {
        /// <summary>
        /// CreateChargerBiosEventInfo returns null for a NullEvent before reaching this method;
        /// calling it directly throws.
        /// </summary>
        internal override void AddCausesToData(ChargerBiosEventInfo data)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Values are the 16-bit subtype read from bytes 2–3 of the event data; other values make
    /// ParseChargerEvent return a NullEvent.
    /// </summary>
    internal enum SubSystemEventType : ushort
    {
        NBAdapter = 0,
        DockAdapter = 1,
        DualAdapter = 2,
        TypeCError = 8,
        DockStation = 10
    }

    /// <summary>
    /// Each member is one bit, and the bits match the keys of _impact.
    /// </summary>
    [Flags]
    internal enum Impact
    {
        NoPower = 1 << 0,
        BattNoChg = 1 << 1,
        SysSlow = 1 << 2,
        BattChgSlow = 1 << 3,
        NoExpChg = 1 << 4
    }

    /// <summary>
    /// Each member is one bit, and the bits match the keys of _causeSingleAdapter.
    /// </summary>
    [Flags]
    internal enum CauseSingleAdapter : ushort
    {
        Unknown = 1 << 0,
        LessThanSysMin = 1 << 1,
        LessThanExpChg = 1 << 2,
        LessThanSysNvdc = 1 << 3
    }

    /// <summary>
    /// Each member is one bit, and the bits match the keys of _causeDualAdapter; the lowest two are
    /// dropped before causes are added.
    /// </summary>
    [Flags]
    internal enum CauseDualAdapter
    {
        IsError = 1 << 0,
        IsPoweredByPrimaryAdapter = 1 << 1,
        DockLessThanSysMin = 1 << 2,
        NbLessThanSysMin = 1 << 3,
        DockLessThanExpChg = 1 << 4,
        NbLessThanExpChg = 1 << 5,
        DockUnknown = 1 << 6,
        NbUnknown = 1 << 7
    }

    /// <summary>
    /// Each member is one bit, and the bits match the keys of _typeCStatus.
    /// </summary>
    [Flags]
    internal enum TypeCStatus : ushort
    {
        NonPDPort = 1 << 0,
        OverPowerRequest = 1 << 1,
        DockOnNonPowerPort = 1 << 2,
        Overcurrent = 1 << 3,
        MultiplePowerSources = 1 << 4
    }
}
