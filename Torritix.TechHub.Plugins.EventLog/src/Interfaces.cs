using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using Google.Protobuf.WellKnownTypes;
using Torritix.TechHub.Datatypes;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Reads the entries of one event-log query after another.
    /// </summary>
    public interface IEventReader
    {
        IEventReader AddQuery(EventLogQuery query);

        EventRecord ReadEvent();
    }

    internal interface IEventLogGetterCreator
    {
        EventLogGetter Create();
    }

    /// <summary>
    /// Reads what the crash dumps of bug checks tell.
    /// </summary>
    internal interface IBsodRetriever
    {
        string GetKernelModeMemoryDumpSetting();

        List<FileInfo> GetSmallMemoryDumpFiles();

        BsodEvent GetBsodDataFromDump(string dumpFilePath, Timestamp bugCheckTime);
    }

    /// <summary>
    /// Finds where the system writes its complete or kernel crash dump.
    /// </summary>
    internal interface IRegistryCrashDumpFinder
    {
        string GetCrashDumpPath();
    }
}
