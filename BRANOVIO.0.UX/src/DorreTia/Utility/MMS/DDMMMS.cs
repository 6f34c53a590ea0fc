using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DorreTia;
using DorreTia.Monitor;
using DorreTia.Utility;
using DDMExtension.Utility;

namespace BRANOVIO._0_UX.DorreTia.Utility.MMS
{
    /// <summary>
    /// The monitor side of the settings export and import: reads a monitor's 86 settings bytes
    /// over DDC/CI (through the SDK link) and writes the imported settings file of a model to each
    /// connected monitor of that model once (the core's imported list keeps the service tags).
    /// </summary>
    internal class DDMMMS
    {
        /// <summary>
        /// The settings bytes of the version-1 file.
        /// </summary>
        internal const int SETTINGS_LENGTH = 86;

        /// <summary>
        /// DDC/CI table read and write (MCCS) of the monitor's settings table.
        /// </summary>
        private const byte TABLE_READ = 0xE2;
        private const byte TABLE_WRITE = 0xE7;
        private const byte SETTINGS_TABLE = (byte)VcpTypes.StackingCommands;

        private static readonly HashSet<string> importingModels = new HashSet<string>();

        private CLI cli;

        internal void SetCli(CLI cli) => this.cli = cli;

        /// <summary>
        /// The settings level: how many bytes one DDC/CI block carries.
        /// </summary>
        internal int GetLevel() => MMSConfig.ACT_WITH_PRIVEVIO_DDCCI_BUFFER_20_BYTES ? 20 : 32;

        internal static bool IsModelImporting(string model)
        {
            lock (importingModels)
                return importingModels.Contains(model);
        }

        /// <summary>
        /// Reads the settings table block by block; an empty string on success, else the error.
        /// </summary>
        internal string ReadMMSFromMonitor(MonitorInfo info, ref List<byte> data)
        {
            data.Clear();
            int block = GetLevel();
            for (int offset = 0; offset < SETTINGS_LENGTH; offset += block)
            {
                int count = Math.Min(block, SETTINGS_LENGTH - offset);
                byte[] request = { TABLE_READ, SETTINGS_TABLE, (byte)(offset >> 8), (byte)offset };
                byte[] reply = new byte[count];
                if (ClassVcpEngine.SDKGetDDCCI(ref info, request, (byte)request.Length, reply, (byte)count) != 0)
                    return $"Table read at {offset} failed";
                data.AddRange(reply);
            }
            return "";
        }

        private bool WriteMMSToMonitor(MonitorInfo info, byte[] settings)
        {
            int block = GetLevel();
            for (int offset = 0; offset < settings.Length; offset += block)
            {
                int count = Math.Min(block, settings.Length - offset);
                byte[] request = new byte[4 + count];
                request[0] = TABLE_WRITE;
                request[1] = SETTINGS_TABLE;
                request[2] = (byte)(offset >> 8);
                request[3] = (byte)offset;
                Buffer.BlockCopy(settings, offset, request, 4, count);
                if (ClassVcpEngine.SDKSetDDCCI(ref info, request, (byte)request.Length) != 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The settings bytes of a model's imported file, upgraded to the version-1 layout; null
        /// when there is none or its checksum fails.
        /// </summary>
        internal static byte[] ReadImportedSettings(string model)
        {
            string path = DDMMMSUX.GetOSDCloneBinFilePath(model);
            if (string.IsNullOrEmpty(path) || !File.Exists(path) || MISCLibrary.IsSymbolic(path))
                return null;
            byte[] file = File.ReadAllBytes(path);
            if (!MMSConfig.EXPORTED_FILE_LENGTH.Contains(file.Length))
                return null;
            byte[] sum = MISCEX.GetSHA256(file.Take(file.Length - 32).ToArray());
            if (!sum.SequenceEqual(file.Skip(file.Length - 32)))
                return null;
            int version = MMSConfig.GetInputFileVersion(file);
            if (version < MMSConfig.EXPORTED_FILE_VERSION)
                MMSConfig.UpgradeInputFile(file, out file, version);
            return file.Skip(36).Take(SETTINGS_LENGTH).ToArray();
        }

        /// <summary>
        /// Writes each model's imported settings to its connected monitors that haven't had them.
        /// </summary>
        internal void TriggerLoopAllMonitors()
        {
            var infos = ClassMonitorInfo.GetInstance()?.monitorInfos;
            if (infos == null)
                return;
            foreach (var info in infos.Where(i => i != null && i.bLimitedSW == LimitedSWType.DDMMMS))
            {
                string model = info.name;
                string tag = new EDIDParser().GetServiceTag(info.edid);
                if (DDMSettings.isMonitorSetttingsImported(model, tag, true))
                    continue;
                byte[] settings = ReadImportedSettings(model);
                if (settings == null)
                    continue;
                lock (importingModels)
                {
                    if (!importingModels.Add(model))
                        continue;
                }
                try
                {
                    var target = info;
                    bool written = ClassVcpEngine.SDKConnect(ref target, true) && WriteMMSToMonitor(target, settings);
                    ClassVcpEngine.SDKDisconnect();
                    if (written)
                        DDMSettings.setMonitorSetttingsImported(model, tag, true);
                    cli?.ConsoleWriteLine($"ImportMMSSettings {model} {tag} = {(written ? "OK" : "Fail")}");
                }
                finally
                {
                    lock (importingModels)
                        importingModels.Remove(model);
                }
            }
        }
    }

    /// <summary>
    /// The one settings exporter and importer of the program.
    /// </summary>
    internal static class ClassDDMMMS
    {
        private static readonly DDMMMS instance = new DDMMMS();

        internal static DDMMMS GetInstance() => instance;
    }
}
