/*
 * Builds a hardware fingerprint for the local Windows machine. WMI queries fill SpecDictionary
 * with ordered sections of property values, which are written out as compact JSON and hashed with
 * chained SHA-256 into a dashed hex identifier. Refresh drives the whole path: it gathers product,
 * computer-system, BIOS, baseboard and TPM data, classifies the machine as virtual or handheld
 * and, for those machines only, adds GPU and boot disk serials, then computes UniqueId. ToString
 * and InputCriteria run Refresh on first use and return the hash or the JSON that feeds it. A
 * static lock guards Refresh and serialization across all instances.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Helper.Extensions;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using Torritix.Client.Framework.Plugin.DeviceManager.Interfaces;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery
{
    /// <summary>
    /// Deterministic UID
    /// </summary>
    internal class DeterministicUniqueIdentifier : IUniqueIdentifier, IDurableUniqueIdentifier
    {
        #region Fields

        /// <summary>
        /// The sync object
        /// </summary>
        private static readonly object SyncObject = new object();

        /// <summary>
        /// A list of the known invalid UUIDs.
        /// </summary>
        private readonly string[] _InvalidUUIDs = new string[] { "FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF", "00000000-0000-0000-0000-000000000000" };

        /// <summary>
        /// The unique id
        /// </summary>
        private string UniqueId = string.Empty;

        /// <summary>
        /// Maps a section name (pcProduct, pc, bios, baseBoard, tpm, misc) to an OrderedDictionary
        /// of property name to string value. Insertion order is kept, and the serializer walks it
        /// in that order, so the order in which Refresh acquires sections fixes the JSON and
        /// therefore the hash. Nothing here clears it, so a later Refresh merges into the sections
        /// already present instead of starting fresh.
        /// </summary>
        private readonly OrderedDictionary SpecDictionary;

        /// <summary>
        /// Written as the first JSON member. Invariant formatting prints 2.0 as 2, giving
        /// {"version":2,... . Changing this value changes every fingerprint.
        /// </summary>
        private readonly double SpecVersion = 2.0;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DeterministicUniqueIdentifier"/> class.
        /// </summary>
        /// <param name="log">The log.</param>
        public DeterministicUniqueIdentifier(ILog log)
        {
            Log = log;
            // Starts empty; sections are added only through AddToInfoDictionary during Refresh.
            SpecDictionary = new OrderedDictionary();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets or sets the log.
        /// </summary>
        private ILog Log { get; set; }

        /// <summary>
        /// The PC system type
        /// </summary>
        private PCSystemType PcType;

        #endregion Properties

        #region Public Methods

        /// <summary>
        ///  Returns the input to SHA256 algorithm to create the UID
        /// </summary>
        /// <returns></returns>
        public string InputCriteria()
        {
            string jsonString = string.Empty;

            // The shared lock is held across both the lazy Refresh and the serialization, so
            // another thread cannot change SpecDictionary in between. The nested locks taken
            // inside Refresh and SerializeInputCriteria are re-entrant for the same thread and do
            // not deadlock.
            lock (SyncObject)
            {
                // If the value is not initialized yet, then we will refresh the value first
                if (String.IsNullOrWhiteSpace(UniqueId))
                {
                    // An empty UniqueId means no successful Refresh yet. A failed Refresh leaves
                    // it empty, so each later call retries the WMI collection.
                    Refresh();
                }

                // Returns the JSON for SpecDictionary as it now stands, which is the text
                // CalculateFingerprint hashes. This holds even when Refresh failed and left only
                // some sections.
                jsonString = SerializeInputCriteria();
            }
            return jsonString;
        }
        #endregion

        /// <summary>
        /// Serializes the input criteria to produce a JSON string.
        /// </summary>
        /// <returns>A JSON string representation of the dictionary.</returns>
        private string SerializeInputCriteria()
        {
            string jsonString = string.Empty;
            lock (SyncObject)
            {
                // Build Input JSON string
                StringBuilder sb = new StringBuilder("{");
                // The JSON is built by hand, so its format is fixed byte for byte: no spaces,
                // version first, then each section as a nested object. For example, a pcProduct
                // section holding Name=X gives {"version":2,"pcProduct":{"name":"X"}}.
                sb.AppendFormat(CultureInfo.InvariantCulture, "\"version\":{0}", SpecVersion);

                foreach (DictionaryEntry section in SpecDictionary)
                {
                    string sectionKey = section.Key as string;
                    OrderedDictionary sectionInfo = section.Value as OrderedDictionary;

                    // The doubled brace in the format string writes a literal {, producing
                    // ,"section":{ . The leading comma is always valid because version precedes
                    // every section.
                    sb.AppendFormat(CultureInfo.InvariantCulture, ",\"{0}\":{{", sectionKey);

                    // start records whether a property has already been written, so commas appear
                    // only between properties. A section whose values are all blank still emits an
                    // empty object, and that object is part of the hash.
                    bool start = false;
                    foreach (DictionaryEntry property in sectionInfo)
                    {
                        string key = property.Key as string;
                        string value = property.Value as string;

                        if (!String.IsNullOrWhiteSpace(key) && !String.IsNullOrWhiteSpace(value))
                        {
                            // Property keys are lowercased here, while section names and values
                            // are written as collected. DumpCollectedProperties keeps the keys'
                            // original case.
                            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}\"{1}\":\"{2}\"", start ? "," : "", key.ToLower(CultureInfo.CurrentCulture), value);
                            start = true;
                        }
                    }

                    sb.Append("}");
                }
                sb.Append("}");
                jsonString = sb.ToString();
            }

            return jsonString.ToString();
        }

        #region Public Methods

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            // Holds the static lock for the whole collection, so Refresh calls from any instance
            // run one at a time.
            lock (SyncObject)
            {
                try
                {
                    // These three calls fix the section order pcProduct, pc, bios, baseBoard, tpm
                    // in the JSON, and reordering them changes every fingerprint.
                    // AcquireComputerSystemInfo also sets PcType, which the handheld test below
                    // reads.
                    AcquireComputerSystemInfo();
                    AcquireBaseboardInfo();
                    AcquireTPMInfo();

                    // Relies on PcType set during AcquireComputerSystemInfo. If no parsable system
                    // type was found, PcType keeps its earlier value.
                    bool isHandheldOrMobileSys = IsHandheldOrMobileSystem(PcType);

                    VMType vmType = VMType.None;
                    // Must run after the sections are filled because it reads pcProduct and pc. It
                    // can also delete pcProduct Name, so it must run before the fingerprint is
                    // computed.
                    bool isVirtual = IsThisAVirtualSystem(out vmType);

                    if (isVirtual)   // attempt to gather GPU info on virtual systems
                    {
                        Log?.Debug("This system is a virtual system of type: {0}", vmType.ToString());
                    }
                    else
                    {
                        Log?.Debug("This system is of type {0}. Its considered as {1} system.",
                            PcType, isHandheldOrMobileSys ? "a CLOSED" : "an OPEN");
                    }

                    // Only virtual or handheld machines get the extra misc section. Their
                    // fingerprint therefore also depends on GPU and boot disk serials, while other
                    // machines' fingerprints do not.
                    if (isVirtual || isHandheldOrMobileSys)
                    {
                        IDictionary<string, string> gpuInfo = AcquireVideoControllerInfo();
                        // Returns empty on any failure. AddToInfoDictionary drops an empty serial,
                        // but the misc section is still created because the dictionary holds at
                        // least this one entry.
                        string hardDriveSerialNumber = GetBootableDiskSerialNumber();

                        // gpuInfo is null only when GetInstances returned null. In that case
                        // neither GPU nor boot disk data enters the hash.
                        if (gpuInfo != null)
                        {
                            // Plain Add is enough here: the dictionary's other keys all have the
                            // form GPU-SN<n>, so this key cannot already be present.
                            gpuInfo.Add("BootDiskSerialNumber", hardDriveSerialNumber);
                            AddToInfoDictionary("misc", gpuInfo);
                        }
                    }

                    // Logs the collected values for diagnosis only; it has no effect on the hash.
                    DumpCollectedProperties();
                    // CalculateFingerprint serializes SpecDictionary itself. UniqueId becomes the
                    // dashed hex digest, or empty if the JSON was blank.
                    UniqueId = CalculateFingerprint(SpecDictionary);


                }
                catch (Exception exception)
                {
                    // Any exception from the collection steps above lands here, including the
                    // InvalidOperationException thrown by the computer-system readers. UniqueId
                    // keeps its old value, which is empty on the first run, and any sections
                    // gathered before the failure stay in SpecDictionary.
                    Log?.Error("Failed to determine unique id. See exception info for details.");
                    Log?.Dump(exception.ToString());
                    return;
                }
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            //  if the value is not initialized then we will refresh the value first
            if (string.IsNullOrWhiteSpace(UniqueId))
            {
                // This check runs outside the lock. The first ToString triggers collection; a
                // failed Refresh leaves UniqueId empty, so the empty string is returned and the
                // next call tries again.
                Refresh();
            }

            return UniqueId;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Calculates the fingerprint.
        /// </summary>
        /// <param name="infoDictionary">The information dictionary.</param>
        /// <returns></returns>
        private string CalculateFingerprint(OrderedDictionary infoDictionary)
        {
            // The parameter is checked only for logging. The hashed text comes from
            // SerializeInputCriteria, which reads SpecDictionary, the same object Refresh passes
            // in.
            if (infoDictionary == null || infoDictionary.Count == 0)
            {
                Log.Debug("infoDictionary is null");
            }

            string hash = string.Empty;//as it will return empty string if an exception occurs or json string is null
            byte[] digest = null;
            string json = SerializeInputCriteria();
            // The number of chained SHA-256 rounds. The first round hashes the JSON bytes, and
            // each later round hashes the previous 32-byte digest. Changing this count changes
            // every identifier.
            int hashIteratoions = 9;
            // Encoding.ASCII below maps each non-ASCII character to '?'. Two collected values that
            // differ only in such characters therefore produce the same fingerprint.
            if (!string.IsNullOrWhiteSpace(json))
            {
                // length will always be 32 bytes after computing SHA256
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // Convert ascii to byte[]
                    byte[] jsonBytes = Encoding.ASCII.GetBytes(json);

                    // fill memory stream with the byteArray
                    memoryStream.Write(jsonBytes, 0, jsonBytes.Length);

                    // Convert stream back into byte[]
                    byte[] ba = memoryStream.ToArray();
                    // The stream round trip yields a copy of jsonBytes. Non-blank JSON always
                    // gives a non-empty array, so digest is set whenever hashing starts.
                    if (ba.Length > 0)
                    {
                        // create sha256 hash
                        using (HashAlgorithm sha = SHA256.Create())
                        {
                            // hash the hash iterations number of times
                            for (int i = 0; i < hashIteratoions; i++)
                            {
                                // Each round feeds the previous output back in: round 1 hashes the
                                // JSON, and rounds 2 to 9 hash 32-byte digests. The final ba is
                                // therefore always 32 bytes.
                                ba = sha.ComputeHash(ba);
                            }
                        }

                        digest = ba;
                    }
                }
            }

            if (digest != null)
            {
                try
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < digest.Length; i++)
                    {
                        sb.Append(String.Format(CultureInfo.InvariantCulture, "{0:X2}", digest[i]));
                        // Each byte becomes two uppercase hex digits, with a dash after every
                        // fourth byte except the last. The 32 bytes give 8 groups of 8 digits
                        // joined by 7 dashes, 71 characters in all. For example, i=3 adds the
                        // first dash and i=31 adds none.
                        if (i % 4 == 3 && (i + 1) != digest.Length)
                        {
                            sb.Append("-");
                        }
                    }

                    hash = sb.ToString();
                }
                catch (Exception exception)
                {
                    // Eating exception to hide nested exception information
                    Log?.Dump(exception.ToString());
                }
            }

            // Empty when the JSON was blank or formatting failed; Refresh stores it unchanged.
            return hash;
        }

        /// <summary>
        /// Acquires the computer system information.
        /// </summary>
        private void AcquireComputerSystemInfo()
        {
            // This call order puts pcProduct before pc and bios in SpecDictionary, which fixes
            // their order in the hashed JSON.
            GetSystemNameInfoFromWMI();
            GetSystemManufacturerInfoFromWMI();
            GetSystemSerialNumberFromWMI();
        }

        /// <summary>
        /// Retrieves the system serial number form the Win32_Bios object
        /// </summary>
        private void GetSystemSerialNumberFromWMI()
        {
            string[] classProperties = { "SerialNumber" };

            IDictionary<string, string> info = AcquireInfoUsingWMI("Win32_Bios", classProperties)
                                               ?? throw new InvalidOperationException("AcquireInfoUsingWMI returned null");
            AddToInfoDictionary("bios", info);
            // Clearing the local dictionary does not affect the section, because
            // AddToInfoDictionary has already copied each value into it. The same pattern follows
            // every AddToInfoDictionary call below.
            info.Clear();
        }

        /// <summary>
        /// Retrieves the System Maker information form the Win32_ComputerSystem object
        /// </summary>
        private void GetSystemManufacturerInfoFromWMI()
        {
            List<string> classProperties = new List<string> { "Manufacturer", "Model", "PCSystemType" };

            // PCSystemTypeEx is requested only on Windows 6.2 or later. Major version 6 passes
            // only with minor 2 or higher, and any higher major always passes. For example, 6.1
            // keeps three names and 10.0 adds the fourth.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                if (Environment.OSVersion.Version.Major != 6 || Environment.OSVersion.Version.Minor >= 2)
                {
                    classProperties.Add("PCSystemTypeEx");
                }
            }

            IDictionary<string, string> info = AcquireInfoUsingWMI("Win32_ComputerSystem", classProperties.ToArray())
                                               ?? throw new InvalidOperationException("AcquireInfoUsingWMI returned null");

            string propertyName = string.Empty;
            // PCSystemTypeEx takes precedence over PCSystemType when both are present.
            if (info.ContainsKey("PCSystemTypeEx"))
            {
                propertyName = "PCSystemTypeEx";
            }
            else if (info.ContainsKey("PCSystemType"))
            {
                propertyName = "PCSystemType";
            }

            if (!string.IsNullOrWhiteSpace(propertyName))
            {
                // PcType is set only when the value parses as an int that the PCSystemType enum
                // defines. Otherwise it keeps its previous value, which then drives the handheld
                // test in Refresh.
                if (int.TryParse(info[propertyName], out int systemType) && Enum.IsDefined(typeof(PCSystemType), systemType))
                {
                    PcType = (PCSystemType)systemType;
                }

                // Both type properties are removed, whichever one was used. The system type
                // therefore steers the misc decision but never enters the hashed JSON.
                info.Remove("PCSystemTypeEx");
                info.Remove("PCSystemType");
            }

            AddToInfoDictionary("pc", info);
            info.Clear();
        }

        /// <summary>
        /// Retrieves the computer name or name of the machine from the Win32_ComputerSystemProduct Object.
        /// </summary>
        private void GetSystemNameInfoFromWMI()
        {
            string[] classProperties = { "Name", "IdentifyingNumber", "UUID" };

            IDictionary<string, string> info = AcquireInfoUsingWMI("Win32_ComputerSystemProduct", classProperties);
            if (info == null)
            {
                throw new InvalidOperationException("info is null");
            }

            // The two values in _InvalidUUIDs carry no machine-specific data. Dropping them here
            // keeps them out of the hash and out of the virtual-machine check.
            if (info.ContainsKey("UUID") && !IsValidUUID(info["UUID"]))
            {
                info.Remove("UUID");
            }

            AddToInfoDictionary("pcProduct", info);
            info.Clear();
        }

        /// <summary>
        /// Acquires the baseboard information.
        /// </summary>
        private void AcquireBaseboardInfo()
        {
            string[] classProperty = { "PartNumber", "Manufacturer", "Model", "Product", "SerialNumber", "OtherIdentifyingInfo" };
            IDictionary<string, string> info = new Dictionary<string, string>();

            try
            {
                // Unlike the computer-system readers, this method catches its own failures. A
                // missing or failing baseboard query leaves the section out instead of aborting
                // Refresh.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                    @"root\CIMV2", "SELECT * FROM Win32_BaseBoard"))
                {
                    foreach (ManagementObject baseBoard in searcher.Get().Cast<ManagementObject>())
                    {
                        // Only boards that are neither hot-swappable nor removable contribute. If
                        // either property is null, the unboxing cast throws; the outer catch logs
                        // it, and the properties read so far are still added.
                        bool isHotSwappable = (bool)baseBoard.GetPropertyValue("HotSwappable");
                        bool isRemovable = (bool)baseBoard.GetPropertyValue("Removable");

                        if (!isHotSwappable && !isRemovable)
                        {
                            foreach (var property in classProperty)
                            {
                                // Each property read is isolated, so a property that throws is
                                // skipped while the others are still read.
                                try
                                {
                                    if (baseBoard.GetPropertyValue(property) != null)
                                    {
                                        var propVal = baseBoard.GetPropertyValue(property).ToString();
                                        info.AddOrUpdate(property, propVal);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                 Log?.Debug(e.Message);
                Log?.Dump(e.ToString());
            }

            // An empty info, from no qualifying board or a failed query, is skipped by
            // AddToInfoDictionary, so no baseBoard section appears.
            AddToInfoDictionary("baseBoard", info);
            info.Clear();
        }
        /// <summary>
        /// Acquire the tpm information
        /// </summary>
        private void AcquireTPMInfo()
        {
            string[] classProperty = { "SpecVersion", "ManufacturerVersion", "ManufacturerVersionInfo", "ManufacturerId" };
            IDictionary<string, string> info = new Dictionary<string, string>();

            try
            {
                // Access-denied results are logged at debug level rather than as errors. Any
                // failure simply leaves the tpm section absent or partial, and Refresh continues.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                            @"Root\CIMV2\Security\MicrosoftTpm", "SELECT * FROM Win32_Tpm"))
                {
                    foreach (ManagementObject tpm in searcher.Get().Cast<ManagementObject>())
                    {
                        // Reads each of the four names from each TPM instance; a property that
                        // throws is skipped.
                        foreach (var property in classProperty)
                        {
                            try
                            {
                                if (tpm.GetPropertyValue(property) != null)
                                {
                                    var propVal = tpm.GetPropertyValue(property).ToString();
                                    info.AddOrUpdate(property, propVal);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (AccessViolationException)
            {
                Log?.Debug("Access denied to query tpm information");
            }
            catch (ManagementException e)
            {
                if (e.ErrorCode == ManagementStatus.AccessDenied) // -2147217405
                {
                    Log?.Debug("Access denied to query tpm information");
                }
                else
                {
                    Log?.Dump(e.ToString());
                }
            }
            catch (Exception e)
            {
                Log?.Dump(e.ToString());
            }

            AddToInfoDictionary("tpm", info);
            info.Clear();
        }

        /// <summary>
        /// Acquires the video controller information
        /// </summary>
        /// <value>
        /// The video controller information.
        /// </value>
        private IDictionary<string, string> AcquireVideoControllerInfo()
        {
            IDictionary<string, string> info = null;
            // Returns null only if GetInstances returned null. Otherwise it returns a dictionary,
            // possibly empty, keyed GPU-SN0, GPU-SN1 and so on in enumeration order. Exceptions
            // other than ManagementException propagate to Refresh.
            using (ManagementClass videoController = new ManagementClass("Win32_VideoController"))
            {
                ManagementObjectCollection vidController = videoController.GetInstances();

                if (vidController != null)
                {
                    info = new Dictionary<string, string>();
                    string[] props = { "PNPDeviceID" };

                    int gpuCount = 0;
                    foreach (ManagementBaseObject mbo in vidController)
                    {
                        foreach (string propertyName in props)
                        {
                            string propVal = string.Empty;
                            try
                            {
                                propVal = mbo.Properties?[propertyName]?.Value?.ToString();

                                if (!string.IsNullOrEmpty(propVal))
                                {
                                    // Only one instance part of the PNP device ID is kept, so
                                    // vendor and device IDs do not enter the hash. An ID that does
                                    // not have three backslash-separated parts yields an empty
                                    // string and is skipped.
                                    string serialNum = PNPDeviceIdToSerialNumber(propVal);
                                    if (!string.IsNullOrEmpty(serialNum))
                                    {
                                        // gpuCount rises only for controllers that yielded a
                                        // serial, so the key numbers stay contiguous.
                                        string gpu = string.Format(CultureInfo.InvariantCulture, "GPU-SN{0}", gpuCount++);
                                        info.AddOrUpdate(gpu, serialNum);
                                    }
                                }
                            }
                            catch (ManagementException e)
                            {
                                Log?.Error("Exception - Could not extract the property name {0} - {1}", propertyName, e.Message);
                                Log?.Dump(e.ToString());
                            }
                        }
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Pnps the device identifier to serial number.
        /// </summary>
        /// <param name="propVal">The property value.</param>
        /// <returns></returns>
        private static string PNPDeviceIdToSerialNumber(string propVal)
        {
            string serialNum = string.Empty;

            if (propVal == null)
            {
                throw new ArgumentNullException(nameof(propVal));
            }

            if (string.IsNullOrWhiteSpace(propVal))
            {
                throw new ArgumentException("empty property value");
            }

            // PCI\VEN_1414&DEV_008E&SUBSYS_00000000&REV_00\3&33FFE7B1&1&48
            // PCI\VEN_1002&DEV_15DD&REV_83\3&61AAA01&1&17

            string[] gpuTokens = propVal.Split('\\');
            // Using the second sample: PCI\VEN_1002&DEV_15DD&REV_83\3&61AAA01&1&17 splits on
            // backslash into 3 tokens. The third token, 3&61AAA01&1&17, splits on & and element 1,
            // 61AAA01, is returned. Any other token count, or fewer than two & parts, returns
            // empty.
            if (gpuTokens.Length == 3)
            {
                string[] uniqueParts = gpuTokens[2].Split('&');

                if (uniqueParts.Length >= 2)
                {
                    serialNum = uniqueParts[1];
                }
            }

            return serialNum;
        }

        /// <summary>
        /// Adds information to Info Dictionary.
        /// Info Dictionary mustn't contain duplicates
        /// Any given property(key) qualifies only once
        /// Exceptions are eaten and discarded
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="info"></param>
        private void AddToInfoDictionary(string section, IDictionary<string, string> info)
        {
            // A null info gives -1 and an empty one gives 0, so both are skipped without creating
            // a section.
            if ((info?.Count ?? -1) > 0)    // skip if null or empty
            {
                OrderedDictionary sectionInfo;

                // An existing section is reused, so a later call with the same name merges into it
                // and keeps the section's original position in the JSON.
                if (SpecDictionary.Contains(section))
                {
                    sectionInfo = SpecDictionary[section] as OrderedDictionary;
                }
                else
                {
                    sectionInfo = new OrderedDictionary();
                    // The section is created before the values are checked. An info whose values
                    // are all blank still yields an empty section, which is serialized as
                    // "name":{} and hashed.
                    SpecDictionary.Add(section, sectionInfo);
                }

                foreach (KeyValuePair<string, string> property in info ?? new Dictionary<string, string>())
                {
                    // Blank keys and blank values are dropped here, so they never reach the JSON.
                    if (!String.IsNullOrWhiteSpace(property.Key) &&
                        !String.IsNullOrWhiteSpace(property.Value))
                    {
                        try
                        {
                            sectionInfo.AddOrUpdate(property.Key, property.Value);
                        }
                        catch (Exception e)  //exception handling is controlled here
                        {
                            Log?.Dump(e.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether UUID is valid or not based on _InvalidUUIDs list
        /// </summary>
        /// <param name="value">UUID value to test</param>
        /// <returns>bool</returns>
        private bool IsValidUUID(string value)
        {
            // The comparison ignores case, so lowercase forms of the listed values are rejected
            // too. A null value matches neither entry and counts as valid.
            foreach (string invalidUUID in _InvalidUUIDs)
            {
                if (string.Compare(invalidUUID, value, true, CultureInfo.InvariantCulture) == 0)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Check if system is a Handheld/Mobile device.
        /// A Handheld device is treated differently for Unique ID
        /// </summary>
        /// <param name="pcType"></param>
        /// <returns></returns>
        private static bool IsHandheldOrMobileSystem(PCSystemType pcType)
        {
            // These three types are logged as closed systems. They are the non-virtual machines
            // that get the misc section of GPU and boot disk serials.
            if (pcType == PCSystemType.Slate ||
                pcType == PCSystemType.Mobile ||
                pcType == PCSystemType.AppliancePC)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Acquires the system information via WMI.
        /// </summary>
        /// <param name="mgmtClass">The MGMT class.</param>
        /// <param name="csproductProp">The csproduct property.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">mgmtClass</exception>
        /// <exception cref="ArgumentException">Empty Management class</exception>
        private IDictionary<string, string> AcquireInfoUsingWMI(string mgmtClass, string[] csproductProp)
        {
            // A null class name throws ArgumentNullException, and a blank one throws
            // ArgumentException, before any WMI work starts.
            if (String.IsNullOrWhiteSpace(mgmtClass ?? throw new ArgumentNullException(nameof(mgmtClass))))
            {
                throw new ArgumentException("Empty Management class");
            }

            IDictionary<string, string> info = new Dictionary<string, string>();

            // A ManagementClass built from a class name alone binds to the default WMI namespace.
            // Query errors are not caught here and reach the caller.
            using (ManagementClass managementClass = new ManagementClass(mgmtClass))
            {
                ManagementObjectCollection instances;

                instances = managementClass.GetInstances();
                if (instances != null)
                {
                    foreach (ManagementBaseObject item in instances)
                    {
                        // All instances write into the same info, so when there are several
                        // instances their values are combined under the same keys.
                        AddPropertiesToInfo(csproductProp, info, item);
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Adds the properties information dictionary.
        /// </summary>
        /// <param name="csproductProp">The csproduct property.</param>
        /// <param name="propCollection">The property collection.</param>
        /// <param name="item">The item.</param>
        private void AddPropertiesToInfo(string[] csproductProp, IDictionary<string, string> propCollection, ManagementBaseObject item)
        {
            string property = csproductProp?.FirstOrDefault();

            if (property != null)
            {
                try
                {
                    // Null-conditional access turns a missing Properties collection or a null
                    // value into null, which the emptiness check then drops. A
                    // ManagementException, such as one for an unknown property name, is logged
                    // below.
                    string value = item?.Properties?[property]?.Value?.ToString();

                    if (!String.IsNullOrEmpty(value) &&
                        propCollection != null)
                    {
                        propCollection.AddOrUpdate(property, value);
                    }
                }
                catch (ManagementException e)
                {
                    Log?.Error("Exception - Could not extract the property name {0} - {1}", property, e.Message);
                    Log?.Dump(e.ToString());
                }
            }
        }

        /// <summary>
        /// Gets the bootable disk serial number.
        /// </summary>
        /// <returns></returns>
        private string GetBootableDiskSerialNumber()
        {
            string serialNumber = string.Empty;

            try
            {
                string[] classProperty = { "name" };

                // The OS Name property ends with the boot device path, such as
                // ...\Device\Harddisk0\Partition2, and the disk index is taken from that path.
                IDictionary<string, string> info = AcquireInfoUsingWMI("Win32_OperatingSystem", classProperty);

                if (info != null && info.ContainsKey("name"))
                {
                    string osEntry = info["name"].ToLower(CultureInfo.CurrentCulture);

                    // Adding 8, the length of "harddisk", points just past the word. One character
                    // there is read as the disk index, so \device\harddisk0\partition2 gives index
                    // 0.
                    int indexPhysicalDriveNumber = osEntry.IndexOf("harddisk", StringComparison.InvariantCultureIgnoreCase) + 8;
                    int index = Convert.ToInt16(osEntry.Substring(indexPhysicalDriveNumber, 1), CultureInfo.InvariantCulture);

                    // Finds the Win32_DiskDrive with that Index and reads its related
                    // Win32_PhysicalMedia. If several media are related, the last SerialNumber
                    // read wins.
                    using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE Index=" + index))
                    {
                        foreach (var hdd in searcher.Get().Cast<ManagementObject>())
                        {
                            foreach (var diskDrive in hdd.GetRelated("Win32_PhysicalMedia").Cast<ManagementObject>())
                            {
                                serialNumber = diskDrive["SerialNumber"].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, such as a missing path or a non-digit index, returns the empty
                // string instead of aborting Refresh.
                Log?.Dump(exception.ToString());
            }

            return serialNumber;
        }

        /// <summary>
        /// Dumps the collected properties to the log.
        /// </summary>
        private void DumpCollectedProperties()
        {
            // Dump collected hardware info
            if (SpecDictionary != null)
            {
                bool sectionStart = false;

                // Follows SerializeInputCriteria's layout but omits the version, keeps the
                // original key case and puts a newline between sections. It is only logged, never
                // hashed.
                StringBuilder sb = new StringBuilder("\n");
                foreach (DictionaryEntry section in SpecDictionary)
                {
                    string sectionKey = section.Key as string;
                    OrderedDictionary sectionPropertyValues = section.Value as OrderedDictionary;

                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}\"{1}\":{{", sectionStart ? ",\n" : "", sectionKey);

                    bool propStart = false;
                    foreach (DictionaryEntry property in sectionPropertyValues)
                    {
                        string key = property.Key as string;
                        string value = property.Value as string;
                        if (!String.IsNullOrWhiteSpace(key) && !String.IsNullOrWhiteSpace(value))
                        {
                            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}\"{1}\":\"{2}\"", propStart ? "," : "", key, value);
                            propStart = true;
                        }
                    }
                    sb.Append("}");

                    sectionStart = true;
                }

                Log?.Dump(sb.ToString());
            }
        }

        /// <summary>
        /// Determines this instance is virtual machine.
        /// </summary>
        /// <param name="vmType">type of the virtual machine.</param>
        /// <returns></returns>
        private bool IsThisAVirtualSystem(out VMType vmType)
        {
            bool bIsVirtual = false;
            vmType = VMType.None;

            if (SpecDictionary != null)
            {
                string name = string.Empty;
                string manufacturer = string.Empty;
                string model = string.Empty;

                // The machine is marked virtual if the pcProduct Name, the pcProduct UUID or the
                // pc Model contains "virtual" in any case.
                OrderedDictionary pcProductSection = SpecDictionary.Contains("pcProduct") ? SpecDictionary["pcProduct"] as OrderedDictionary : null;
                if (pcProductSection != null)
                {
                    if (pcProductSection.Contains("Name"))
                    {
                        name = pcProductSection["Name"] as string;
                        if (name.ToLower(CultureInfo.CurrentCulture).IndexOf("virtual", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            bIsVirtual = true;
                        }
                    }

                    if (pcProductSection.Contains("UUID"))
                    {
                        if ((pcProductSection["UUID"] as string).ToLower(CultureInfo.CurrentCulture).IndexOf("virtual", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            bIsVirtual = true;
                        }
                    }
                }

                OrderedDictionary pcSection = SpecDictionary.Contains("pc") ? SpecDictionary["pc"] as OrderedDictionary : null;
                if (pcSection != null)
                {
                    if (pcSection.Contains("Model"))
                    {
                        model = pcSection["Model"] as string;
                        if (model.ToLower(CultureInfo.CurrentCulture).IndexOf("virtual", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            bIsVirtual = true;
                        }
                    }

                    if (pcSection.Contains("Manufacturer"))
                    {
                        manufacturer = pcSection["Manufacturer"] as string;
                    }
                }

                // The VM type comes from the manufacturer when one was collected, tested in the
                // order microsoft, vmware (also checked in Name), innotek or oracle, else Other.
                // Because microsoft is tested first, it gives HyperV even if Name mentions vmware.
                // Without a manufacturer, only Name is inspected and the type can stay None.
                if (bIsVirtual && pcSection != null)
                {
                    if (!String.IsNullOrWhiteSpace(manufacturer))
                    {
                        if (manufacturer.ToLower(CultureInfo.CurrentCulture).IndexOf("microsoft", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            vmType = VMType.HyperV;
                        }
                        else if ((manufacturer.ToLower(CultureInfo.CurrentCulture).IndexOf("vmware", StringComparison.InvariantCultureIgnoreCase) >= 0)
                                || (name.ToLower(CultureInfo.CurrentCulture).IndexOf("vmware", StringComparison.InvariantCultureIgnoreCase) >= 0))
                        {
                            vmType = VMType.VMWare;
                        }
                        else if ((manufacturer.ToLower(CultureInfo.CurrentCulture).IndexOf("innotek", StringComparison.InvariantCultureIgnoreCase) >= 0)
                             || (manufacturer.ToLower(CultureInfo.CurrentCulture).IndexOf("oracle", StringComparison.InvariantCultureIgnoreCase) >= 0))
                        {
                            vmType = VMType.VBox;
                        }
                        else
                        {
                            vmType = VMType.Other;
                        }
                    }
                    else
                    {
                        string lcName = name.ToLower(CultureInfo.CurrentCulture);
                        if (lcName.IndexOf("vmware", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            vmType = VMType.VMWare;
                        }
                        else if (lcName.IndexOf("virtualbox", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            vmType = VMType.VBox;
                        }
                        else if (lcName.IndexOf("virtual machine", StringComparison.InvariantCultureIgnoreCase) >= 0
                             || lcName.IndexOf("virtual pc", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            // Product = "Virtual Machine" for hypervisor instances and
                            // Product = "Virtual Machine with RemoteFX" when Remote FX is used
                            vmType = VMType.HyperV;
                        }
                    }
                }

                // This changes the hashed input: when the pcProduct Name equals the pc Model
                // ignoring case, Name is removed, so only the Model copy remains in the JSON. It
                // runs for every machine, virtual or not.
                if (0 == string.Compare(name, model, true, CultureInfo.InvariantCulture))
                {
                    pcProductSection?.Remove("Name");
                }
            }

            return bIsVirtual;
        }

        #endregion Methods
    }
}
