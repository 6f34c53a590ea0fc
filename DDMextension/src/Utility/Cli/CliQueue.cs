/*
 * Keeps an ordered list of CLI commands, matched by their composed name without parameters, and
 * saves it to disk as indented JSON followed by a four-byte checksum, with the whole buffer
 * encrypted. CliQueue holds the list and merges or removes entries. CliQueueHandlerBase owns one
 * CliQueue, turns argument arrays into commands, and stores or restores the queue at a path chosen
 * by the admin, user or user-executed subclass. A new handler starts with an empty queue, so
 * Restore has to run before Add or Get if saved entries should be kept. Store writes whatever is
 * in memory at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using DorreTia;
using DorreTia.Utility;

using Newtonsoft.Json;
using FortifyUtils.BrokenAccess;
using DalroVan;

namespace DDMextension.Utility.Cli
{
    /// <summary>
    /// Commands and Version are the only public properties, so they are what the JSON file carries.
    /// </summary>
    public class CliQueue
    {
        /// <summary>
        /// Converts the name first, then compares the converted command with each stored entry,
        /// ignoring case. On a match the entry is updated through Replace and keeps its slot.
        /// Otherwise the command is appended, and an OrderNumber of 0 becomes 1, so Add(cmd) stores
        /// 1 and Add(cmd, 5) stores 5. Both paths set the log path again from the registry.
        /// </summary>
        internal void Add(CliCmd cmdIn, UInt32 OrderNumber = 0)
        {
            CliCmd cmd;

            cmdIn.ConvertNormalCmdName2AnotherName(out cmd);

            int ret = Commands.FindIndex(x => x.GetConsoleOutputComposeAllWithoutParams().Equals(cmd.GetConsoleOutputComposeAllWithoutParams(), StringComparison.OrdinalIgnoreCase));

            if (ret >= 0)
            {
                CliCmd x = Commands[ret];
                x.Replace(cmd, OrderNumber);
                x.LogPath = CLI.GetCLILogPathFromRegistry();
                Commands[ret] = x;
            }
            else
            {
                cmd.OrderNumber = OrderNumber>0? OrderNumber:1;
                cmd.LogPath = CLI.GetCLILogPathFromRegistry();
                Commands.Add(cmd);
            }
        }

        /// <summary>
        /// Each entry whose RevertAnotherCmdName2NormalName returns true is overwritten through
        /// Replace, using the returned command and its own OrderNumber. Entries that return false
        /// stay unchanged. A null list is skipped.
        /// </summary>
        internal void RevertAnotherCmdName2NormalName()
        {
            if (Commands != null)
            {
                foreach (CliCmd cmd in Commands)
                {
                    CliCmd cmdOut;

                    if(cmd.RevertAnotherCmdName2NormalName(out cmdOut))
                    {
                        // Only the elements change, not the list's structure, so the foreach
                        // enumeration stays valid.
                        cmd.Replace(cmdOut, cmdOut.OrderNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps every entry whose composed name differs from cmd's, ignoring case, so every match
        /// is dropped. Unlike Add, cmd is not converted first. Commands is swapped for a new list,
        /// so a list obtained earlier through Get no longer reflects the queue.
        /// </summary>
        internal void Remove(CliCmd cmd)
        {
            List<CliCmd> cmds = new List<CliCmd>();

            foreach (CliCmd cmdInList in Commands)
            {
                if (!cmd.GetConsoleOutputComposeAllWithoutParams().Equals(cmdInList.GetConsoleOutputComposeAllWithoutParams(), StringComparison.OrdinalIgnoreCase))
                {
                    cmds.Add(cmdInList);
                }
            }

            Commands = cmds;
        }

        /// <summary>
        /// Sorts ascending by Ticks. List.Sort is not stable, so entries with equal Ticks may end
        /// up in any relative order.
        /// </summary>
        internal void SortByTicks()
        {
            if (Commands != null && Commands.Count > 0)
            {
                Commands.Sort(delegate (CliCmd x, CliCmd y)
               {
                   if (x.Ticks > y.Ticks) return 1;
                   else if (x.Ticks < y.Ticks) return -1;
                   else return 0;
               });
            }
        }

        public List<CliCmd> Commands { get; set; } = new List<CliCmd>();
        /// <summary>
        /// Defaults to 2 for a new queue; a restored file can overwrite it during deserialization.
        /// </summary>
        public UInt32 Version { get; set; } = 2;
    }


    public class CliQueueHandlerAdmin : CliQueueHandlerBase
    {
        static readonly string FILE_PATH = CliConfig.CLI_QUEUE_FILE_PATH_ADMIN;

        public bool Restore()
        {
            return Restore(FILE_PATH);
        }

        /// <summary>
        /// If the file is missing, creates an empty one and grants users read-only access. If that
        /// grant fails or creation throws, nothing is written and false is returned. An existing
        /// file goes straight to the base Store, and its permissions are left as they are.
        /// </summary>
        public bool Store()
        {
            bool ret = false;

            if (!File.Exists(FILE_PATH))
            {
                try
                {
                    // Disposing the handle right away releases the file before the access change
                    // and the later write.
                    File.Create(FILE_PATH)?.Dispose();
                    ret = MISCLibrary.GrantUserReadonlyAccess(FILE_PATH);

                    if (!ret)
                    {
                        Logger.LogLine(LogLevel.WARNING, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} UserReadonlyAccess failed. {FILE_PATH}");
                    }
                }
                catch (Exception e)
                {
                    Logger.LogLine(LogLevel.WARNING, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} exception, e = {e.Message}");
                }
            }
            else
            {
                ret = true;
            }

            if (ret)
            { 
                ret = Store(FILE_PATH);

                if (!ret)
                {
                    Logger.LogLine(LogLevel.WARNING, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} store failed. {FILE_PATH}");
                }
            }

            return ret;
        }
    }

    public class CliQueueHandlerBase
    {
        /// <summary>
        /// Restore replaces this object. Deserializing the JSON literal null leaves it null, a case
        /// the members using ?. tolerate.
        /// </summary>
        protected CliQueue cq { get; set; } = new CliQueue();

        #region API

        /// <summary>
        /// Needs an existing file that is not a symbolic link and has at least four bytes. It first
        /// decrypts with the key from the key container and accepts that result only if its
        /// trailing four bytes match the checksum of the rest. On any exception or mismatch it
        /// falls back to the one-argument Decrypt. The checksum is then verified again before
        /// deserializing. Every failure is logged and returns false, leaving cq unchanged.
        /// </summary>
        protected bool Restore(string filePath)
        {
            bool ret = false;

            filePath = Validator.PathFilter(filePath); // FCC Path validation prior to File Open.

            try
            {
                if (File.Exists(filePath) && !MISCLibrary.IsSymbolic(filePath))
                {
                    int length = (int)new FileInfo(filePath).Length;

                    if (length >= sizeof(UInt32))
                    {
                        byte[] byteA = File.ReadAllBytes(filePath);
                        UInt32 checksum;
                        bool bNoNeedDecode = false;

                        // The empty catch also absorbs a plaintext shorter than four bytes, where
                        // the negative offset makes BitConverter throw.
                        try // test whether bNoNeedDecode
                        {
                            byte[] aesKey = TryCacheLogger.GetAESKeyFromKeyContainer(); // 讀取AES Key
                            byte[] plainArray = TryCacheLogger.Decrypt(byteA, aesKey);

                            if (DDMSettings.calCheckSum(plainArray, plainArray.Length - 4).Equals(BitConverter.ToUInt32(plainArray, plainArray.Length - 4)))
                            { 
                                bNoNeedDecode = true;
                                byteA = plainArray;
                            }
                        }
                        catch
                        { 
                        }

                        if (!bNoNeedDecode)
                        {
                            // If this decryption throws, the outer catch logs it and Restore
                            // returns false.
                            byteA = TryCacheLogger.Decrypt(byteA);
                        }

                        // The trailing four bytes are read in machine byte order, which matches
                        // BitConverter.GetBytes in Store.
                        checksum = DDMSettings.calCheckSum(byteA, byteA.Length - 4);
                        if (checksum.Equals(BitConverter.ToUInt32(byteA, byteA.Length - 4)))
                        { // checksum valid
                            // For a 100-byte plaintext, bytes 0 to 95 are parsed as JSON and bytes
                            // 96 to 99 are the checksum.
                            cq = JsonConvert.DeserializeObject<CliQueue>(System.Text.Encoding.UTF8.GetString(byteA, 0, byteA.Length - 4));
                            // Sorting right after loading puts callers of Get in Ticks order.
                            cq?.SortByTicks();
                            ret = true;
                        }
                        else
                        {
                            Logger.LogLine(LogLevel.WARNING, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} checksum error");
                        }
                    }
                    else
                    {
                        Logger.LogLine(LogLevel.WARNING, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} file length error");
                    }
                }
                else
                {
                    Logger.LogLine(LogLevel.WARNING, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} file not exit");
                    Logger.LogLine(LogLevel.INFORMATION, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} file({filePath}) not exit");
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.WARNING, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} exception, e = {e.Message}");
            }
            return ret;
        }

        /// <summary>
        /// Serializes cq as indented JSON, appends its checksum, and encrypts the whole buffer with
        /// the one-argument Encrypt, so 200 bytes of JSON become a 204-byte buffer before
        /// encryption. A symbolic-link path returns false without any log line.
        /// </summary>
        protected bool Store(string filePath)
        {
            bool ret = false;

            filePath = Validator.PathFilter(filePath); // FCC Path validation prior to File Open.

            try
            {
                if (!MISCLibrary.IsSymbolic(filePath))
                { 
                    byte[] byteA = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(cq, Formatting.Indented));
                    UInt32 checksum = DDMSettings.calCheckSum(byteA, byteA.Length);
                    byte[] byteChecksum = BitConverter.GetBytes(checksum);
                    Logger.LogLine(LogLevel.INFORMATION, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} byteChecksum.Length = {byteChecksum.Length}");
                    byte[] byteWhole = new byte[byteA.Length + byteChecksum.Length];

                    System.Buffer.BlockCopy(byteA, 0, byteWhole, 0, byteA.Length);
                    System.Buffer.BlockCopy(byteChecksum, 0, byteWhole, byteA.Length, byteChecksum.Length);

                    byteWhole = TryCacheLogger.Encrypt(byteWhole);

                    if (!File.Exists(filePath))
                    {
                        File.Create(filePath).Dispose();
                    }

                    File.WriteAllBytes(filePath, byteWhole);
                    ret = true;            
                }
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.WARNING, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} exception, e = {e.Message}");
            }
            return ret;
        }

        /// <summary>
        /// A null command is ignored. The return value is the queue size after merging, so
        /// re-adding a known command does not increase it.
        /// </summary>
        public int Add(CliCmd cmd)
        {
            if (cmd != null)
            {
                cq.Add(cmd);
            }

            return cq.Commands.Count;
        }

        /// <summary>
        /// Each item goes through CliQueue.Add with OrderNumber 0, so newly added items get 1 and
        /// matched ones are updated in place.
        /// </summary>
        public int Add(List<CliCmd> cmds)
        {
            if (cmds != null)
            {
                foreach (CliCmd cmd in cmds)
                {
                    cq.Add(cmd);
                }
            }

            return cq.Commands.Count;
        }

        /// <summary>
        /// Returns the live list, not a copy. Changes to it alter the queue and what the next Store
        /// writes.
        /// </summary>
        public List<CliCmd> Get()
        {
            return cq.Commands;
        }

        /// <summary>
        /// Flattens the queue in order, each Cmd followed by its Params: A with p1 and p2, then B,
        /// gives [A, p1, p2, B].
        /// </summary>
        public List<string> ConvertAllCommands2List()
        {
            List<string> stringList = new List<string>();

            foreach (CliCmd cmd in cq.Commands)
            {
                stringList.Add(cmd.Cmd);

                foreach (string param in cmd.Params)
                {
                    stringList.Add(param);
                }
            }

            return stringList;
        }

        /// <summary>
        /// Builds a command with only Cmd set and removes every entry whose composed name matches.
        /// It works only in memory; Store must be called to persist the removal.
        /// </summary>
        public void RemoveCliQueueFile(String cmdOriginalWithBackSlash)
        {
            CliCmd cmd = new CliCmd();
            cmd.Cmd = cmdOriginalWithBackSlash;
            cq?.Remove(cmd);
        }

        public void Remove(CliCmd cmd)
        {
            cq?.Remove(cmd);
        }

        /// <summary>
        /// Any argument containing '/' starts a new command after every slash is stripped. In a
        /// name:value form, the part after the first colon becomes Cmd and any later
        /// colon-separated parts are dropped. Arguments without a slash become Params of the latest
        /// command. For ["/7:Reset","a","/X1_ABC:Get"] the result is Reset with PreIndex 7 and
        /// Params [a], then Get with ModelName X1 and ServiceTag ABC.
        /// </summary>
        public static List<CliCmd> ConvertArrayToList(String[] args)
        {
            List<CliCmd> cmds = new List<CliCmd>();
            // The negative sentinel makes parameters that appear before any command get discarded.
            int indexParam = Int32.MinValue;

            foreach (string arg in args)
            {
                if (arg.Contains('/'))
                {
                    string argWithoutBackSlash = arg.Replace("/", "").Trim();
                    CliCmd cmd = new CliCmd();

                    if (argWithoutBackSlash.Contains(':'))
                    {
                        string[] args2 = argWithoutBackSlash.Split(':');

                        cmd.Cmd = args2[1].Trim();

                        // process PreIndex and Snowflake
                        bool isPreIndex = false;
                        if (Int32.TryParse(args2[0].Trim(), out int preIndex))
                        {
                            // Only integers below 30, including negatives, count as PreIndex. A
                            // prefix such as 123 falls through and becomes ServiceTag "123".
                            if (preIndex < 30)
                            {
                                cmd.PreIndex = preIndex;
                                isPreIndex = true;
                            }
                        }

                        if (!isPreIndex)
                        {
                            string snowflake = args2[0].Trim();

                            // The split uses the untrimmed prefix and trims each piece. Pieces
                            // after the second underscore are ignored.
                            if (args2[0].Contains('_'))
                            {
                                string[] splits = args2[0].Split('_');
                                cmd.ModelName = splits[0].Trim();
                                cmd.ServiceTag = splits[1].Trim();
                            }
                            else
                            {
                                cmd.ServiceTag = snowflake;
                            }
                        }
                    }
                    else
                    {
                        cmd.Cmd = argWithoutBackSlash;
                    }
                    cmds.Add(cmd);
                    indexParam = cmds.Count - 1;
                }
                else
                {
                    if (indexParam >= 0)
                    {
                        CliCmd cmd = cmds[indexParam];
                        cmd.Params.Add(arg);
                    }
                }
            }

            return cmds;
        }

        /// <summary>
        /// Returns 0 when nothing matches. New entries inserted by CliQueue.Add get at least 1.
        /// </summary>
        public uint GetOrderNumber(CliCmd cmd)
        {
            UInt32 orderNumber = 0;
            int ret = cq.Commands.FindIndex(x => x.GetConsoleOutputComposeAllWithoutParams().Equals(cmd.GetConsoleOutputComposeAllWithoutParams(), StringComparison.OrdinalIgnoreCase));

            if (ret >= 0)
            {
                orderNumber = cq.Commands[ret].OrderNumber;
            }

            return orderNumber;
        }

        #endregion API
    }

    /// <summary>
    /// Unlike the admin handler, Store here creates no file first and changes no access.
    /// </summary>
    public class CliQueueHandlerUser : CliQueueHandlerBase
    {
        static readonly string FILE_PATH = CliConfig.CLI_QUEUE_FILE_PATH_USER;

        public bool Restore()
        {
            return Restore(FILE_PATH);
        }

        public bool Store()
        {
            return Store(FILE_PATH);
        }
    }

    public class UserExecutedHandler : CliQueueHandlerBase
    {
        static readonly string FILE_PATH = CliConfig.USER_EXECUTED_FILE;

        /// <summary>
        /// Creates the folder and grants access to it. A failure is only logged, so construction
        /// still succeeds.
        /// </summary>
        public UserExecutedHandler()
        { 
            try
            {
                Directory.CreateDirectory(CliConfig.USER_EXECUTED_FOLDER);
                MISCLibrary.GrantAccess(CliConfig.USER_EXECUTED_FOLDER);
            }
            catch (Exception e)
            {
                Logger.LogLine(LogLevel.WARNING, $"{GetType().Name} {MethodBase.GetCurrentMethod().Name} exception, e = {e.Message}");
            }
        }

        public bool Restore()
        {
            return Restore(FILE_PATH);
        }

        public bool Store()
        {
            return Store(FILE_PATH);
        }

        /// <summary>
        /// Passes one OrderNumber to every command in the list. The return value is the queue size
        /// afterwards.
        /// </summary>
        public int Add(List<CliCmd> cmds, UInt32 OrderNumber = 0)
        {
            if (cmds != null)
            {
                foreach (CliCmd cmd in cmds)
                {
                    cq.Add(cmd, OrderNumber);
                }
            }

            return cq.Commands.Count;
        }

        /// <summary>
        /// Returns 1 whatever the queue size is. Calling Add(cmd) through a UserExecutedHandler
        /// reference picks this overload, because C# prefers members declared in the derived class.
        /// Through a base reference the base Add is used instead.
        /// </summary>
        public int Add(CliCmd cmd, UInt32 OrderNumber = 0)
        {
            cq?.Add(cmd, OrderNumber);

            return 1;
        }

        /// <summary>
        /// True when the stored OrderNumber is at least cmd's. A stored 3 against cmd's 2 gives
        /// true. An unknown command reads as 0, so the result is true only if cmd.OrderNumber is
        /// also 0.
        /// </summary>
        public bool IsOrderNumberLargeThanQueue(CliCmd cmd)
        {
            var x = GetOrderNumber(cmd);

            return (x >= cmd.OrderNumber);
        }
    }

}
