using System.Globalization;
using System.Xml.Linq;
using Google.Protobuf.WellKnownTypes;

namespace Torritix.Serdes.Wevt;

/// <summary>
/// The time an event was logged (<c>Event/System/TimeCreated/@SystemTime</c>).
/// </summary>
public class TimeCreatedType
{
    public Timestamp SystemTime { get; set; }
}

/// <summary>
/// The <c>System</c> part that every event carries.
/// </summary>
public class SystemPropertiesType
{
    public string ProviderName { get; set; }

    public uint EventID { get; set; }

    public byte Level { get; set; }

    public TimeCreatedType TimeCreated { get; set; } = new();

    public long EventRecordID { get; set; }
}

/// <summary>
/// An event read from its XML form: its <c>System</c> part and its <c>EventData</c> values, by the
/// data's name or, where the event names none, by the position that <c>DataNames</c> gives it.
/// </summary>
public abstract class WevtEventType
{
    public SystemPropertiesType System { get; set; } = new();

    /// <summary>
    /// How many logged events this record stands for.
    /// </summary>
    public uint Occurrence { get; set; } = 1;

    protected abstract string[] DataNames { get; }

    protected Dictionary<string, string> Read(string xml)
    {
        var root = XElement.Parse(xml);
        XNamespace ns = root.Name.Namespace;
        var system = root.Element(ns + "System");
        System.ProviderName = (string)system?.Element(ns + "Provider")?.Attribute("Name");
        System.EventID = uint.TryParse((string)system?.Element(ns + "EventID"), out var id) ? id : 0;
        System.Level = byte.TryParse((string)system?.Element(ns + "Level"), out var level) ? level : (byte)0;
        System.EventRecordID = long.TryParse((string)system?.Element(ns + "EventRecordID"), out var record) ? record : 0;
        if (DateTimeOffset.TryParse((string)system?.Element(ns + "TimeCreated")?.Attribute("SystemTime"), CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal, out var created))
        {
            System.TimeCreated.SystemTime = Timestamp.FromDateTimeOffset(created);
        }

        var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var data = root.Element(ns + "EventData")?.Elements(ns + "Data").ToList() ?? [];
        for (int i = 0; i < data.Count; i++)
        {
            var name = (string)data[i].Attribute("Name") ?? (i < DataNames.Length ? DataNames[i] : null);
            if (name != null)
            {
                values[name] = data[i].Value;
            }
        }

        return values;
    }

    /// <summary>
    /// A hexadecimal value, with or without its 0x prefix; 0 where it is missing or not hexadecimal.
    /// </summary>
    protected static ulong Hex(Dictionary<string, string> values, string name) =>
        values.TryGetValue(name, out var text) && ulong.TryParse(text.Trim().Replace("0x", "", StringComparison.OrdinalIgnoreCase),
            NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value) ? value : 0;

    protected static string Text(Dictionary<string, string> values, string name) => values.GetValueOrDefault(name);

    /// <summary>
    /// A hexadecimal FILETIME as a time; null where it is missing.
    /// </summary>
    protected static Timestamp FileTime(Dictionary<string, string> values, string name) =>
        Hex(values, name) is var value and > 0 ? Timestamp.FromDateTime(DateTime.FromFileTimeUtc((long)value)) : null;
}

/// <summary>
/// An application crash (Application Error, event 1000 of the Application log).
/// </summary>
public class AppCrashEventType : WevtEventType
{
    public string AppName { get; set; }
    public string AppVersion { get; set; }
    public Timestamp AppTimeStamp { get; set; }
    public string ModuleName { get; set; }
    public string ModuleVersion { get; set; }
    public Timestamp ModuleTimeStamp { get; set; }
    public uint ExceptionCode { get; set; }
    public ulong FaultingOffset { get; set; }
    public uint ProcessId { get; set; }
    public Timestamp ProcessCreationTime { get; set; }
    public string AppPath { get; set; }
    public string ModulePath { get; set; }
    public string IntegratorReportId { get; set; }
    public string PackageFullName { get; set; }
    public string PackageRelativeAppId { get; set; }

    protected override string[] DataNames =>
    [
        "AppName", "AppVersion", "AppTimeStamp", "ModuleName", "ModuleVersion", "ModuleTimeStamp", "ExceptionCode",
        "FaultingOffset", "ProcessId", "ProcessCreationTime", "AppPath", "ModulePath", "IntegratorReportId",
        "PackageFullName", "PackageRelativeAppId",
    ];

    public static AppCrashEventType FromXml(string xml)
    {
        var e = new AppCrashEventType();
        var v = e.Read(xml);
        e.AppName = Text(v, "AppName");
        e.AppVersion = Text(v, "AppVersion");
        e.AppTimeStamp = Hex(v, "AppTimeStamp") is var app and > 0 ? Timestamp.FromDateTime(DateTime.UnixEpoch.AddSeconds(app)) : null;
        e.ModuleName = Text(v, "ModuleName");
        e.ModuleVersion = Text(v, "ModuleVersion");
        e.ModuleTimeStamp = Hex(v, "ModuleTimeStamp") is var module and > 0 ? Timestamp.FromDateTime(DateTime.UnixEpoch.AddSeconds(module)) : null;
        e.ExceptionCode = (uint)Hex(v, "ExceptionCode");
        e.FaultingOffset = Hex(v, "FaultingOffset");
        e.ProcessId = (uint)Hex(v, "ProcessId");
        e.ProcessCreationTime = FileTime(v, "ProcessCreationTime");
        e.AppPath = Text(v, "AppPath");
        e.ModulePath = Text(v, "ModulePath");
        e.IntegratorReportId = Text(v, "IntegratorReportId");
        e.PackageFullName = Text(v, "PackageFullName");
        e.PackageRelativeAppId = Text(v, "PackageRelativeAppId");
        return e;
    }
}

/// <summary>
/// An application that stopped responding (Application Hang, event 1002 of the Application log).
/// </summary>
public class AppHangEventType : WevtEventType
{
    public string AppName { get; set; }
    public string AppVersion { get; set; }
    public uint ProcessId { get; set; }
    public Timestamp StartTime { get; set; }
    public string TerminationTime { get; set; }
    public string ExeFileName { get; set; }
    public string ReportId { get; set; }
    public string PackageFullName { get; set; }
    public string PackageRelativeAppId { get; set; }

    protected override string[] DataNames =>
    [
        "AppName", "AppVersion", "ProcessID", "StartTime", "TerminationTime", "ExeFileName", "ReportID", "PackageFullName",
        "PackageRelativeAppID",
    ];

    public static AppHangEventType FromXml(string xml)
    {
        var e = new AppHangEventType();
        var v = e.Read(xml);
        e.AppName = Text(v, "AppName");
        e.AppVersion = Text(v, "AppVersion");
        e.ProcessId = (uint)Hex(v, "ProcessID");
        e.StartTime = FileTime(v, "StartTime");
        e.TerminationTime = Text(v, "TerminationTime");
        e.ExeFileName = Text(v, "ExeFileName");
        e.ReportId = Text(v, "ReportID");
        e.PackageFullName = Text(v, "PackageFullName");
        e.PackageRelativeAppId = Text(v, "PackageRelativeAppID");
        return e;
    }
}
