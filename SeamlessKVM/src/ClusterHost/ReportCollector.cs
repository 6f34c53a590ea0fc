/*
 * Keeps discovery reports keyed by a random GUID tag under one lock. CreateReport opens a report,
 * and AddItem appends pong items to it and notifies any handler registered for that tag in
 * DicScanResultHandler. GetReport, RemoveReport and ClearReports read or drop reports.
 */
using System;
using System.Collections.Generic;
using SeamlessKVM.Common;

namespace ClusterHost;

internal class ReportCollector
{
    private object _reportLock = new();
    private readonly Dictionary<string, DiscoveryReport> _reportDict = new();
    public Dictionary<string, DiscoveryReportHandler> DicScanResultHandler { get; set; }

    public string CreateReport()
    {
        lock (_reportLock)
        {
            // The handler dictionary is created here if it has not been set.
            if (DicScanResultHandler == null)
                DicScanResultHandler = new Dictionary<string, DiscoveryReportHandler>();
            // A new GUID is drawn until one that is not already in use is found.
            while (true)
            {
                var tag = Guid.NewGuid().ToString();
                if (_reportDict.ContainsKey(tag)) continue;
                var report = new DiscoveryReport(tag);
                _reportDict.Add(tag, report);
                return tag;
            }
        }
    }

    public void AddItem(string tag, DiscoveryReport.Item item)
    {
        lock (_reportLock)
        {
            if (_reportDict.TryGetValue(tag, out var report)) report.Add(item);
            // The handler runs while _reportLock is held, so calls from other threads wait until
            // it returns; for a tag with no report it receives null.
            if (DicScanResultHandler != null && DicScanResultHandler.TryGetValue(tag, out var handler))
                handler(report);
        }
    }

    public DiscoveryReport GetReport(string tag)
    {
        lock (_reportLock)
        {
            if (_reportDict.TryGetValue(tag, out var report)) return report;
            return null;
        }
    }

    public void RemoveReport(string tag)
    {
        lock (_reportLock)
        {
            _reportDict.Remove(tag);
        }
    }

    public void ClearReports()
    {
        lock (_reportLock)
        {
            // Only the reports are cleared; handlers registered in DicScanResultHandler stay.
            _reportDict.Clear();
        }
    }
}
