using System.Reflection;
using Google.Protobuf.WellKnownTypes;
using Torritix.DeviceQuery;
using Torritix.Serdes.Wevt;
using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins;
using Torritix.TechHub.Plugins.SystemNotification;
using Torritix.TechHub.Plugins.SystemNotification.Events;
using Torritix.TechHub.Plugins.SystemNotification.Providers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Xunit;

namespace Torritix.TechHub.EventPlugins.Tests;

[Collection("agent")]
public class EventLogCollectorTests
{
    private static string Crash(string time, string app, string exceptionCode, long recordId) => $"""
        <Event xmlns="http://schemas.microsoft.com/win/2004/08/events/event">
          <System><Provider Name="Application Error" /><EventID>1000</EventID><Level>2</Level>
            <TimeCreated SystemTime="{time}" /><EventRecordID>{recordId}</EventRecordID></System>
          <EventData>
            <Data Name="AppName">{app}</Data><Data Name="AppVersion">1.2.0.0</Data><Data Name="AppTimeStamp">5f000000</Data>
            <Data Name="ModuleName">engine.dll</Data><Data Name="ModuleVersion">3.0.0.1</Data><Data Name="ModuleTimeStamp">60000000</Data>
            <Data Name="ExceptionCode">{exceptionCode}</Data><Data Name="FaultingOffset">00000000001a2b3c</Data>
            <Data Name="ProcessId">0x1f20</Data><Data Name="ProcessCreationTime">0x1d9a0b0c0d0e0f0</Data>
            <Data Name="AppPath">/no/such/{app}</Data><Data Name="ModulePath">/no/such/engine.dll</Data>
            <Data Name="IntegratorReportId">7e1b</Data><Data Name="PackageFullName"></Data><Data Name="PackageRelativeAppId"></Data>
          </EventData>
        </Event>
        """;

    [Fact]
    public void CrashEntriesAreBucketedAndTurnedIntoApplicationCrashEvents()
    {
        var buckets = Abi.BucketizeAppCrashEvents(new[]
        {
            Crash("2026-03-01T10:00:00.000Z", "viewer.exe", "c0000005", 10),
            Crash("2026-03-01T11:00:00.000Z", "viewer.exe", "c0000005", 11),
            Crash("2026-03-01T12:00:00.000Z", "viewer.exe", "c0000409", 12),
        });

        var collector = new EventLogCollector(null);
        var create = typeof(EventLogCollector).GetMethod("CreateApplicationCrashEvent", BindingFlags.NonPublic | BindingFlags.Instance)!;
        var crashes = buckets.Events.Select(e => (ApplicationCrashEvent)create.Invoke(collector, [e])!).OrderBy(c => c.OriginalRecordId).ToList();

        Assert.Equal(2, crashes.Count);
        var accessViolation = crashes[0];
        Assert.Equal(11, accessViolation.OriginalRecordId);
        Assert.Equal(2u, accessViolation.Occurrence);
        Assert.Equal(new DateTime(2026, 3, 1, 11, 0, 0, DateTimeKind.Utc), accessViolation.EventTime.ToDateTime());
        Assert.Equal(EventSeverityLevel.Error, accessViolation.Severity);
        Assert.Equal(("viewer.exe", "engine.dll", 0xC0000005u, "STATUS_ACCESS_VIOLATION"),
            (accessViolation.Name, accessViolation.ModuleName, accessViolation.ExceptionCode.Value, accessViolation.ExceptionString));
        Assert.Equal(("1a2b3c", "0x1f20"), (accessViolation.FaultOffset, accessViolation.ProcessId));
        Assert.Equal(DateTime.UnixEpoch.AddSeconds(0x5f000000), accessViolation.AppTimeStamp.ToDateTime());
        Assert.Equal(DateTime.FromFileTimeUtc(0x1d9a0b0c0d0e0f0), accessViolation.AppStartTimeStamp.ToDateTime());
        Assert.Null(accessViolation.FaultingProcessVersion);
        Assert.Equal((1u, "STATUS_STACK_BUFFER_OVERRUN"), (crashes[1].Occurrence.Value, crashes[1].ExceptionString));
    }

    [Fact]
    public void ApplicationErrorEntryTellsTheHostThatCrashesChanged()
    {
        using var agent = new EventAgent("Torritix.TechHub.Plugins.SystemNotification.dll", "Torritix.TechHub.Plugins.EventLog.dll");
        var collector = agent.Plugin<EventLogCollector>();
        var changes = new List<DatatypeValueChangedArg>();
        collector.DatatypeValueChanged += (_, e) => { lock (changes) changes.Add(e); };
        var listener = (IEventListenerSink)typeof(EventLogCollector)
            .GetField("_appCrashEventListener", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(collector)!;

        var occurred = new DateTime(2026, 3, 1, 10, 0, 0, DateTimeKind.Utc);
        listener.Deliver(new EventLogChangedEvent { EventId = 1002, OccurrenceTime = occurred });
        listener.Deliver(new EventLogChangedEvent { EventId = 1000, OccurrenceTime = occurred });

        lock (changes)
        {
            var change = Assert.Single(changes, c => c.DatatypeId == new ApplicationCrashEvent().Metadata.DatatypeId);
            Assert.Equal(new DateTimeOffset(occurred), change.Timestamp);
            Assert.DoesNotContain(changes, c => c.DatatypeId == new ApplicationHangEvent().Metadata.DatatypeId);
        }
    }

    [Fact]
    public void AnAutomaticResumeStartsAnUptimeCollectionPass()
    {
        using var agent = new EventAgent("Torritix.TechHub.Plugins.SystemNotification.dll", "Torritix.TechHub.Plugins.EventLog.dll");
        var collector = agent.Plugin<EventLogCollector>();
        var listener = (IEventListener)typeof(EventLogCollector)
            .GetField("_suspendResumeEventListener", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(collector)!;
        listener.SetDelayInterval(TimeSpan.Zero);
        var passStart = typeof(EventLogCollector).GetField("_collectionProcessStartUtcTime", BindingFlags.NonPublic | BindingFlags.Instance)!;
        Assert.Equal(default(DateTime), passStart.GetValue(collector));
        var provider = new SuspendResumeNotificationProvider();
        ((IEventNotificationProvider)provider).EventDelivered += (_, e) => ((IEventListenerSink)listener).Deliver(e);

        provider.OnMessageReceived(null, new Win32MessageArgument(0x0218, 0x12, 0));

        Assert.True(SpinWait.SpinUntil(() => (DateTime)passStart.GetValue(collector)! != default, TimeSpan.FromSeconds(10)), "no uptime collection pass started");
    }

    [Fact]
    public void KernelDumpHeaderGivesTheBugCheck()
    {
        var retriever = new BsodRetriever(DtpLog.Create("EventLogTest"));
        var dump = Path.GetTempFileName();
        try
        {
            var header = new byte[0x1000];
            "PAGEDU64"u8.CopyTo(header);
            BitConverter.GetBytes(0x9Fu).CopyTo(header, 0x38);
            for (int i = 0; i < 4; i++)
            {
                BitConverter.GetBytes(0xFFFF000000000000ul + (ulong)i).CopyTo(header, 0x40 + 8 * i);
            }

            File.WriteAllBytes(dump, header);
            var time = Timestamp.FromDateTime(new DateTime(2026, 3, 1, 10, 0, 0, DateTimeKind.Utc));
            var bsod = retriever.GetBsodDataFromDump(dump, time);
            Assert.Equal((0x9Fu, "DRIVER_POWER_STATE_FAILURE", time, dump), (bsod.BugCheckCode.Value, bsod.BugCheckDescription, bsod.BugCheckTime, bsod.DumpFilePath));
            Assert.Equal(new ulong?[] { 0xFFFF000000000000, 0xFFFF000000000001, 0xFFFF000000000002, 0xFFFF000000000003 },
                new[] { bsod.BugCheckParam1, bsod.BugCheckParam2, bsod.BugCheckParam3, bsod.BugCheckParam4 });

            File.WriteAllBytes(dump, "MDMP\0\0\0\0"u8.ToArray());
            Assert.Null(retriever.GetBsodDataFromDump(dump, time));
        }
        finally
        {
            File.Delete(dump);
        }
    }
}
