/*
 * Reads and writes BIOS attributes through WMI in the root\dcim\sysman\biosattributes namespace.
 * Reads query the enumeration, integer and string attribute classes through DoManagementQuery,
 * which builds each search under _wmiLock and wraps the results in a DisposableEnumerable. The
 * ParseAs* helpers then turn each ManagementObject into a typed attribute, using GetPropertyOrNull
 * so absent properties become null or a default. Lookup by name tries the three classes in a fixed
 * order. Writes invoke SetAttribute on the first BIOSAttributeInterface instance and turn any
 * non-success status into a DtpException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.Versioning;
using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Plugins.CommonPlatformServices.Utilities;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.TechHub.Plugins.CommonPlatformServices
{
    /// <summary>
    /// This class supports get/set of Bios attributes
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class BiosConfigAPI : IBiosConfigAPI
    {
        /// <summary>
        /// Serializes WMI work in this instance: building queries in DoManagementQuery and the
        /// whole of SetBiosAttribute. C# lock is reentrant, so a nested lock on the same thread
        /// does not block.
        /// </summary>
        private readonly object _wmiLock = new object();

        private const string BiosAttributesNamespace = @"root\dcim\sysman\biosattributes";
        private const string SystemClassPath = @"Win32_ComputerSystem";
        private const string CollectionClassPath = @"CollectionAttribute";
        private const string EnumerationClassPath = @"EnumerationAttribute";
        private const string IntegerClassPath = @"IntegerAttribute";
        private const string StringClassPath = @"StringAttribute";
        private const string InterfaceClassPath = @"BIOSAttributeInterface";

        /// <summary>
        /// Returns null only when mObj is null. A missing string property stays null, and each list
        /// stays null when WMI does not supply a string array, because the null-forgiving operators
        /// only silence warnings.
        /// </summary>
        private EnumerationAttribute? ParseAsEnumAttribute(ManagementObject? mObj)
        {
            if (mObj is null)
            {
                return null;
            }

            return new EnumerationAttribute(
                    mObj.GetPropertyOrNull("AttributeName")?.ToString()!,               // 0
                    mObj.GetPropertyOrNull("DisplayName")?.ToString()!,                 // 1
                    mObj.GetPropertyOrNull("Modifiers")?.ToString()!,                   // 2

                    (mObj.GetPropertyOrNull("ValueModifiers") as string[])?.ToList()!,  // 3
                    ConvertAttributeToBoolean(mObj.GetPropertyOrNull("ReadOnly")),      // 4
                    GetAttributeHelpString(mObj.GetPropertyOrNull("AttributeName")?.ToString()!), // 5
                    mObj.GetPropertyOrNull("DefaultValue")?.ToString()!,                // 6
                    mObj.GetPropertyOrNull("CurrentValue")?.ToString()!,                // 7
                    (mObj.GetPropertyOrNull("PossibleValue") as string[])?.ToList()!,   // 8
                    mObj.GetPropertyOrNull("InstanceName")?.ToString()!                 // 9
                );
        }

        /// <summary>
        /// Missing bounds and values default to "0" and ScalarIncrement to "1" before parsing. Text
        /// that is not a valid number for its type, such as a negative value passed to uint.Parse,
        /// makes Parse throw instead of returning null.
        /// </summary>
        private IntegerAttribute? ParseAsIntegerAttribute(ManagementObject? mObj)
        {
            if (mObj is null)
            {
                return null;
            }

            return new IntegerAttribute(
                mObj.GetPropertyOrNull("AttributeName")?.ToString()!,                   // 0
                mObj.GetPropertyOrNull("DisplayName")?.ToString()!,                     // 1
                mObj.GetPropertyOrNull("Modifiers")?.ToString()!,                       // 2
                ConvertAttributeToBoolean(mObj.GetPropertyOrNull("ReadOnly")),          // 3
                GetAttributeHelpString(mObj.GetPropertyOrNull("AttributeName")?.ToString()!), // 4
                uint.Parse(mObj.GetPropertyOrNull("DefaultValue")?.ToString() ?? "0"),  // 5
                uint.Parse(mObj.GetPropertyOrNull("CurrentValue")?.ToString() ?? "0"),  // 6
                uint.Parse(mObj.GetPropertyOrNull("LowerBound")?.ToString() ?? "0"),    // 7
                uint.Parse(mObj.GetPropertyOrNull("UpperBound")?.ToString() ?? "0"),    // 8
                 int.Parse(mObj.GetPropertyOrNull("ScalarIncrement")?.ToString() ?? "1")   // 9
                );
        }

        /// <summary>
        /// Follows the same pattern as the other parsers. MinLength and MaxLength default to 0 when
        /// absent, while DefaultValue and CurrentValue stay null.
        /// </summary>
        private StringAttribute? ParseAsStringAttribute(ManagementObject? mObj)
        {
            if (mObj is null)
            {
                return null;
            }

            return new StringAttribute(
                mObj.GetPropertyOrNull("AttributeName")?.ToString()!,                   // 0
                mObj.GetPropertyOrNull("DisplayName")?.ToString()!,                     // 1
                mObj.GetPropertyOrNull("Modifiers")?.ToString()!,                       // 2
                ConvertAttributeToBoolean(mObj.GetPropertyOrNull("ReadOnly")),          // 3
                GetAttributeHelpString(mObj.GetPropertyOrNull("AttributeName")?.ToString()!), // 4

                mObj.GetPropertyOrNull("DefaultValue")?.ToString()!,                    // 5
                mObj.GetPropertyOrNull("CurrentValue")?.ToString()!,                    // 6
                 int.Parse(mObj.GetPropertyOrNull("MinLength")?.ToString() ?? "0"),        // 7
                 int.Parse(mObj.GetPropertyOrNull("MaxLength")?.ToString() ?? "0")         // 8
             );
        }

        /// <summary>
        /// Runs all three queries up front and disposes them when the method returns. AddRange
        /// enumerates each lazy Select at once, so parsing finishes while the results are still
        /// alive. The final filter drops any null parse, and attributes come back grouped as
        /// enumeration, then integer, then string.
        /// </summary>
        public List<IBiosAttribute> GetAllBiosAttributes()
        {
            using var enumerationAttributes = DoManagementQuery($"SELECT * FROM {EnumerationClassPath}");
            using var integerAttributes = DoManagementQuery($"SELECT * FROM {IntegerClassPath}");
            using var stringAttributes = DoManagementQuery($"SELECT * FROM {StringClassPath}");

            List<IBiosAttribute> attributes = new();

            if (enumerationAttributes is not null)
            {
                attributes.AddRange(enumerationAttributes.Select(ParseAsEnumAttribute));
            }

            if (integerAttributes is not null)
            {
                attributes.AddRange(integerAttributes.Select(ParseAsIntegerAttribute));
            }

            if (stringAttributes is not null)
            {
                attributes.AddRange(stringAttributes.Select(ParseAsStringAttribute));
            }

            return attributes.Where(x => x is not null).ToList();
        }

        public List<string> GetBiosAttributeNames()
        {
            using var enumerationAttributes = DoManagementQuery($"SELECT AttributeName FROM {EnumerationClassPath}");
            using var integerAttributes = DoManagementQuery($"SELECT AttributeName FROM {IntegerClassPath}");
            using var stringAttributes = DoManagementQuery($"SELECT AttributeName FROM {StringClassPath}");

            IEnumerable<ManagementObject> allAttributes =
                new List<ManagementObject>() // Note: need to have initial IEnumerable be concrete otherwise we weaken the disposable
                .Union(enumerationAttributes)
                .Union(integerAttributes)
                .Union(stringAttributes);

            List<string> names = new();
            // The indexer is used directly here, so an object lacking AttributeName throws rather
            // than giving null as GetPropertyOrNull would. Union also drops items that its default
            // equality treats as duplicates.
            foreach (var attribute in allAttributes)
            {
                names.Add(attribute["AttributeName"].ToString()!);
            }
            return names;
        }

        /// <summary>
        /// Tries enumeration, then integer, then string, each with its own filtered query. A name
        /// present in more than one class therefore resolves to the first match, and an unknown
        /// name costs three queries before null is returned.
        /// </summary>
        public IBiosAttribute? GetBiosAttribute(string attributeName)
        {
            if (GetEnumerationAttribute(attributeName, out EnumerationAttribute? enumAttribute))
            {
                return enumAttribute;
            }

            if (GetIntegerAttribute(attributeName, out IntegerAttribute? integerAttribute))
            {
                return integerAttribute;
            }

            if (GetStringAttribute(attributeName, out StringAttribute? stringAttribute))
            {
                return stringAttribute;
            }

            return null;
        }

        /// <summary>
        /// The whole call runs under _wmiLock. The value is sent as its ToString() text, and the
        /// security fields go out as type 0, count 0 and a null handle. Only ManagementException is
        /// wrapped in DtpException. Others, such as First() finding no interface instance,
        /// propagate unchanged, and a non-success status ends in HandleBiosAttributeSetFailure,
        /// which always throws.
        /// </summary>
        public void SetBiosAttribute(string attributeName, object value)
        {
            lock (_wmiLock)
            {
                try
                {
                    int securityType = 0;
                    int securityHandlingCount = 0;
                    byte[]? securityHandle = null;

                    using var queryResults = new SmarterWmiHelper(BiosAttributesNamespace, InterfaceClassPath).Get();

                    var queryResult = queryResults.First();
                    using var biosAttributeSetter = queryResult.GetMethodParameters("SetAttribute");
                    biosAttributeSetter["SecType"] = securityType;
                    biosAttributeSetter["SecHndCount"] = securityHandlingCount;
                    biosAttributeSetter["SecHandle"] = securityHandle;
                    biosAttributeSetter["AttributeName"] = attributeName;
                    biosAttributeSetter["AttributeValue"] = value.ToString();
                    using var returnObject = queryResult.InvokeMethod("SetAttribute", biosAttributeSetter, null);

                    // A missing status, or one that is not boxed as int or uint, becomes null and is
                    // reported as "no status provided".
                    int? statusCode = returnObject?.Properties["Status"]?.Value switch
                    {
                        uint uintStatus => unchecked((int)uintStatus),
                        int intStatus => intStatus,
                        _ => (int?)null
                    };

                    // A uint status is reinterpreted bit for bit, so 0xFFFFFFFF is compared as -1
                    // against SuccessStatus.Success.
                    if (statusCode == (int)SuccessStatus.Success)
                    {
                        return;
                    }

                    HandleBiosAttributeSetFailure(attributeName, value, statusCode);
                }
                catch (ManagementException e)
                {
                    throw new DtpException("WMI exception encountered", e);
                }
            }
        }

        /// <summary>
        /// Returns false when the filtered query yields nothing. A supplied mObj replaces the first
        /// query result for parsing, but the query must still find a match for the name. The string
        /// and integer variants below follow the same steps.
        /// </summary>
        private bool GetEnumerationAttribute(string attributeName, out EnumerationAttribute? attribute, ManagementObject? mObj = null)
        {
            attribute = null;
            using var enumerationAttributes = DoManagementQuery($"SELECT * FROM {EnumerationClassPath} WHERE AttributeName='{EscapeWqlString(attributeName)}'");
            if (enumerationAttributes?.Any() != true)
            {
                return false;
            }

            mObj ??= enumerationAttributes?.First();

            if (mObj is null)
            {
                return false;
            }

            attribute = ParseAsEnumAttribute(mObj);

            return true;
        }

        private bool GetStringAttribute(string attributeName, out StringAttribute? attribute, ManagementObject? mObj = null)
        {

            attribute = null;
            using var stringAttributes = DoManagementQuery($"SELECT * FROM {StringClassPath} WHERE AttributeName='{EscapeWqlString(attributeName)}'");
            if (stringAttributes?.Any() != true)
            {
                return false;
            }

            mObj ??= stringAttributes?.First();

            if (mObj is null)
            {
                return false;
            }

            attribute = ParseAsStringAttribute(mObj);

            return true;
        }

        private bool GetIntegerAttribute(string attributeName, out IntegerAttribute? attribute, ManagementObject? mObj = null)
        {
            attribute = null;
            using var integerAttributes = DoManagementQuery($"SELECT * FROM {IntegerClassPath} WHERE AttributeName='{EscapeWqlString(attributeName)}'");
            if (integerAttributes?.Any() != true)
            {
                return false;
            }

            mObj ??= integerAttributes?.First();

            if (mObj is null)
            {
                return false;
            }

            attribute = ParseAsIntegerAttribute(mObj);

            return true;
        }

        /// <summary>
        /// Doubles backslashes before escaping quotes, because the reverse order would double the
        /// backslash just added before each quote. For example, a'b\c becomes a\'b\\c, which keeps
        /// the name inside the single-quoted WQL literal. Null stays null.
        /// </summary>
        private static string? EscapeWqlString(string? value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// The searcher is disposed when the using block ends. The lock covers building and issuing
        /// the query, and callers enumerate the wrapped results afterwards, outside the lock.
        /// </summary>
        private DisposableEnumerable<ManagementObject>? DoManagementQuery(string query)
        {
            lock(_wmiLock)
            {
                using ManagementObjectSearcher searcher = new(new ManagementScope(BiosAttributesNamespace), new SelectQuery(query));
                return new DisposableEnumerable<ManagementObject>(searcher.Get()?.OfType<ManagementObject>());
            }
        }

        private static string GetAttributeHelpString(string attributeName)
        {
            return "";
        }

        /// <summary>
        /// A bool passes through, and a UInt32 is true when nonzero. Any other type, including null
        /// and signed integers, gives false.
        /// </summary>
        private static bool ConvertAttributeToBoolean(object? attributeValue)
        {
            // NOTE: WMI query seems to provide native types that align with underlying data
            return attributeValue switch
            {
                bool boolValue => boolValue,
                UInt32 uint32Value => uint32Value != 0,
                _ => false
            };
        }

        /// <summary>
        /// Always throws. A known status code gets its text from the table, for example "... with
        /// status: &lt;code&gt; - Access Denied.". A code outside the table is reported as unknown,
        /// and a null status as having no status provided.
        /// </summary>
        private void HandleBiosAttributeSetFailure(string attributeName, object value, int? status)
        {
            Dictionary<int, string> statusMessages = new()
            {
                { (int)SuccessStatus.Success, "Success" },
                { (int)SuccessStatus.Failed, "Failed" },
                { (int)SuccessStatus.InvalidParameter, "Invalid Parameter" },
                { (int)SuccessStatus.AccessDenied, "Access Denied" },
                { (int)SuccessStatus.NotSupported, "Not Supported" },
                { (int)SuccessStatus.MemoryError, "Memory Error" },
                { (int)SuccessStatus.ProtocolError, "Protocol Error" }
            };

            var failureMsg = $"Failed to set BIOS attribute '{attributeName}' to '{value}'";
            if (status.HasValue)
            {
                if (statusMessages.TryGetValue(status.Value, out string? statusMessage ))
                {

                    throw new DtpException($"{failureMsg} with status: {status} - {statusMessage}.");
                }

                throw new DtpException($"{failureMsg} with unknown status: {status}.");
            }
            throw new DtpException(failureMsg + " with no status provided.");
        }
    }
}
