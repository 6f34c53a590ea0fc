using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery
{
    /// <summary>
    /// Implementation of SmBios Service Tag retrieval
    /// </summary>
    public class SmBiosServiceTag
    {
        #region Dependencies

        private readonly ISmBiosReader _reader;

        #endregion Dependencies

        #region Constructor

        /// <summary>
        /// Creates a new instance of SmBiosServiceTag
        /// </summary>
        /// <param name="reader"><see cref="ISmBiosReader"/> object</param>
        /// <exception cref="ArgumentNullException">
        /// Input parameter is null
        /// </exception>
        public SmBiosServiceTag(ISmBiosReader reader)
        {
            _reader = reader ?? throw new ArgumentNullException(nameof(reader));
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets if the system is a torritix system based on the Service Tag
        /// </summary>
        public bool? IsTorritixManufactured { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Get the service tag by reading SmBios raw data
        /// </summary>
        /// <param name="log"><see cref="ILog"/> object</param>
        /// <returns>SmBios Service Tag</returns>
        /// <exception cref="ArgumentNullException">
        /// Input parameter is null
        /// </exception>
        public string GetServiceTag(ILog log)
        {
            if (log == null)
                throw new ArgumentNullException(nameof(log));

            try
            {
                byte[] buffer = _reader.GetBytes();
                int pos = 0;
                int bbsnIndex = -1;
                List<string> table = new List<string>();
                List<string> oemStrings = new List<string>();
                bool oemStringsPresent = false;

                log.Debug("Read SMBIOS data: " + Convert.ToBase64String(buffer));

                while (true)
                {
                    // The offsets are relative to each structure header: type at +0, formatted
                    // length at +1.
                    byte smBiosTableType = buffer[pos + SmBiosTableTypeOffset];
                    byte length = buffer[pos + SmBiosTableLengthOffset];

                    // SMBIOS spec defines a special table of this type which signifies the end of table
                    // No processing required beyond this point
                    if (smBiosTableType == SmBiosTableEndOfTableType)
                        break;

                    // This offset defines the index of the base board serial number
                    // as defined by the SMBIOS specification
                    if (smBiosTableType == SmBiosBaseBoardType)
                        bbsnIndex = buffer[pos + SmBiosBaseBoardSerialNumberOffset] - 1;

                    // This is type 11 OEM Strings, with this table type we can determine if BIOS vendor
                    // was Torritix and if BIOS was customized for Torritix OEM Strings are typically something like:
                    //  Torritix Inc.
                    //  System.0.0
                    //  LEN231W10
                    // Note: Many Non-Torritix systems still have Torritix Inc. here, Cyberel Systems as well and some Non-Torritix
                    //       have other useful information such as SKU starting at element 1
                    if (smBiosTableType == SmBiosOemStringsType)
                        oemStringsPresent = true;

                    // Skips the formatted area. The unformatted string set begins right after it
                    // and ends with a double NUL.
                    pos += length;
                    if (pos + 2 > buffer.Length)
                    {
                        log.Error("Failed to retrieve SMBIOS service tag due to string processing that would exceed structure length");
                        return String.Empty;
                    }

                    // So far so good, register string table
                    // For each string, count up the byte and increment the position to the next string
                    if (buffer[pos] != 0)
                    {
                        while (true)
                        {
                            // Starts searching at pos, so a zero right at pos means an empty
                            // string, which ends the set.
                            int nextStringEndPos = Array.IndexOf(buffer, (byte)0, pos);

                            // If not found nextStringEndPos is negative 1
                            // In which case, we aren't going to find the proper terminator
                            if (nextStringEndPos == buffer.GetLowerBound(0) - 1)
                            {
                                log.Error("Failed to retrieve SMBIOS service tag due to end of string not found");
                                return String.Empty;
                            }

                            int currentStringStart = pos;
                            // Advancing before the empty-string check means a break leaves pos
                            // just past the terminating NUL, at the next structure's header.
                            pos = nextStringEndPos + 1;

                            // An empty string marks the end of the string set
                            if (nextStringEndPos == currentStringStart)
                                break;

                            int currentStringSize = nextStringEndPos - currentStringStart;
                            if (smBiosTableType == SmBiosBaseBoardType)
                                table.Add(Encoding.ASCII.GetString(buffer.Skip(currentStringStart).Take(currentStringSize).ToArray()));
                            if (smBiosTableType == SmBiosOemStringsType)
                                oemStrings.Add(Encoding.ASCII.GetString(buffer.Skip(currentStringStart).Take(currentStringSize).ToArray()));
                        }


                        // We only need both of these if they are present on the system
                        if (table.Any() && oemStringsPresent)
                            break;

                        continue;
                    }

                    // Found 2 bytes of nothing, end of structure not parallel with valid data?
                    // Very NON-Torritix, and this is bad.
                    if (buffer[pos + 1] != 0)
                    {
                        log.Error("Failed to retrieve SMBIOS service tag due to corrupt structure terminator");
                        return String.Empty;
                    }

                    pos += 2;
                }

                // This stays false when no OEM strings are found, so it is null only if the parse
                // threw or returned early.
                IsTorritixManufactured = false;
                if (oemStrings.Any())
                {
                    // If first index of OEM Strings references Torritix or Cyberel - the system is Torritix manufactured
                    var vendor = oemStrings.FirstOrDefault();
                    // Only the first OEM string is checked, and the match is ordinal, so it is
                    // case-sensitive.
                    if (vendor != null && (vendor.IndexOf("Torritix", StringComparison.Ordinal) >= 0 || vendor.IndexOf("Cyberel", StringComparison.Ordinal) >= 0))
                    {
                        log.Info("Device is Torritix manufactured (" + vendor + ")");
                        IsTorritixManufactured = true;
                    }
                    else
                    {
                        log.Info("Device is not Torritix manufactured (" + vendor + ")");
                        IsTorritixManufactured = false;
                    }
                }
                else
                {
                    log.Info("Device is not Torritix manufactured (no Torritix System ID)");
                }

                // Retrieve the Base Board Serial Number
                if (bbsnIndex >= 0 && table.Count > bbsnIndex)
                {
                    char[] delimiters = { '/', '.', '!', '$', '@' };
                    string sn = table[bbsnIndex];

                    // Torritix Serial Number is in the form of [SN]/chn/
                    // Non-Torritix can be in various forms, some match Torritix and is directly usable, some have overrun values (ie 24 char max) exceeding that value
                    // So we massage Non-Torritix systems to strip non-alpha numeric as well to limit exceeding 24 characters.
                    // If we match the new Torritix model, we do not otherwise alter it.
                    if ((IsTorritixManufactured ?? false))
                    {
                        string[] serialNum = sn.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                        // Keeps the part before the first delimiter. With only one part, for
                        // example a serial with no "/chn/" suffix, the result is empty and counted
                        // as not found.
                        sn = serialNum.Length > 1 ? serialNum[0] : string.Empty;
                    }
                    else
                    {
                        // Verify Non-Torritix but supporting OEM Strings, serialized to max of 24 chars - All are non-Torritix Model/SerialNumbers and not usable
                        // Filter the serial number to isolate things only alpha/numeric and limit exceeding 24 characters
                        string filteredSn = new string(sn.Where(c => char.IsDigit(c) || char.IsLetter(c)).ToArray());
                        // Only letters and digits are kept, capped at 24. For example "AB-12 34/x"
                        // becomes "AB1234x".
                        filteredSn = filteredSn.Length > 24 ? filteredSn.Substring(0, 24) : filteredSn;

                        // Use the filtered serial number
                        log.Debug("Filtering the Non-Torritix Serial Number to {0} from {1}", filteredSn, sn);
                        sn = filteredSn;
                        // This branch never gives an empty result: at least the prefix is
                        // returned.
                        sn = "NONDELL" + (string.IsNullOrWhiteSpace(sn) ? "" : "-" + sn);       // NONDELL or NONDELL-<ModelNumber>
                    }


                    if (!String.IsNullOrEmpty(sn))
                    {
                        log.Trace("Located SMBIOS service tag: " + sn);
                        return sn;
                    }
                    else
                        log.Error("Failed to locate service tag in SMBIOS data: " + table[bbsnIndex]);
                }
                else
                {
                    log.Error("Failed to locate the SMBIOS service tag");
                }
            }
            catch (Exception ex)
            {
                log.Error($"Failed to retrieve SMBIOS service tag due to exception: {ex}");
            }

            return String.Empty;
        }

        #endregion Methods

        #region Constants
        /// <summary>
        /// SMBIOS Table Type = 0 (0x00)
        /// </summary>
        const int SmBiosTableTypeOffset = 0;

        /// <summary>
        /// SMBIOS Table Lengh = 1 (0x01)
        /// </summary>
        const int SmBiosTableLengthOffset = 1;

        /// <summary>
        /// SMBIOS Base Board Serial number = 2 (0x02)
        /// </summary>
        const int SmBiosBaseBoardType = 2;

        /// <summary>
        /// SMBIOS OEM Strings = 11 (0x0B)
        /// </summary>
        const int SmBiosOemStringsType = 11;

        /// <summary>
        /// SMBIOS End of Table Marker = 127 (0x7F)
        /// </summary>
        const int SmBiosTableEndOfTableType = 127;

        /// <summary>
        /// Offset within SMBIOS structure to the serial number
        /// </summary>
        const int SmBiosBaseBoardSerialNumberOffset = 7;

        #endregion Constants
    }
}
