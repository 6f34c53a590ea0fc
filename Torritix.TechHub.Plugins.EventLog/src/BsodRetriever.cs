using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Google.Protobuf.WellKnownTypes;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins.EventLog.Common;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// Reads the kernel crash dumps that bug checks leave: the crash-dump setting, the small dumps, and the bug check
    /// that a dump's header (64-bit kernel dump, "PAGEDU64") records. The stack and the faulting driver need a
    /// debugger engine, which this reader is not, so they stay empty.
    /// </summary>
    internal class BsodRetriever : IBsodRetriever
    {
        private const string CrashControlKey = @"HKLM\SYSTEM\CurrentControlSet\Control\CrashControl";
        private const int BugCheckCodeOffset = 0x38;
        private const int BugCheckParametersOffset = 0x40;
        private readonly IDtpLog _log;

        public BsodRetriever(IDtpLog log)
        {
            _log = log;
        }

        /// <summary>
        /// The CrashDumpEnabled setting: None, Complete, Kernel, Small or Automatic.
        /// </summary>
        public string GetKernelModeMemoryDumpSetting()
        {
            try
            {
                using var key = RegistryHelper.OpenRegistryKeyFromFullName(CrashControlKey);
                return key?.GetValue("CrashDumpEnabled") switch
                {
                    0 => "None",
                    1 => "Complete",
                    2 => "Kernel",
                    3 => "Small",
                    7 => "Automatic",
                    null => null,
                    var other => other.ToString(),
                };
            }
            catch (Exception ex)
            {
                _log.Error("failed to read the crash dump setting").Debug(ex);
                return null;
            }
        }

        /// <summary>
        /// The small memory dumps (*.dmp) of the MinidumpDir folder, newest first; none where it cannot be read.
        /// </summary>
        public List<FileInfo> GetSmallMemoryDumpFiles()
        {
            try
            {
                using var key = RegistryHelper.OpenRegistryKeyFromFullName(CrashControlKey);
                var folder = Environment.ExpandEnvironmentVariables(key?.GetValue("MinidumpDir") as string ?? @"%SystemRoot%\Minidump");
                return new DirectoryInfo(folder).GetFiles("*.dmp").OrderByDescending(f => f.LastWriteTimeUtc).ToList();
            }
            catch (Exception ex)
            {
                _log.Error("failed to list the small memory dumps").Debug(ex);
                return new List<FileInfo>();
            }
        }

        /// <summary>
        /// The bug check code and parameters of a 64-bit kernel dump's header; null where the file is not one.
        /// </summary>
        public BsodEvent GetBsodDataFromDump(string dumpFilePath, Timestamp bugCheckTime)
        {
            try
            {
                using var reader = new BinaryReader(File.OpenRead(dumpFilePath));
                if (Encoding.ASCII.GetString(reader.ReadBytes(8)) != "PAGEDU64")
                {
                    _log.Error($"{dumpFilePath} is not a 64-bit kernel dump");
                    return null;
                }

                reader.BaseStream.Position = BugCheckCodeOffset;
                var code = reader.ReadUInt32();
                reader.BaseStream.Position = BugCheckParametersOffset;
                return new BsodEvent
                {
                    BugCheckTime = bugCheckTime,
                    DumpFilePath = dumpFilePath,
                    BugCheckCode = code,
                    BugCheckDescription = BugCheckCodes.GetErrorString(code),
                    BugCheckParam1 = reader.ReadUInt64(),
                    BugCheckParam2 = reader.ReadUInt64(),
                    BugCheckParam3 = reader.ReadUInt64(),
                    BugCheckParam4 = reader.ReadUInt64(),
                };
            }
            catch (Exception ex)
            {
                _log.Error($"failed to read the dump {dumpFilePath}").Debug(ex);
                return null;
            }
        }
    }
}
