using System.Text;
using Torritix.Client.Framework.Common.Logging;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery;
using Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery.Interfaces;
using Xunit;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Tests;

public class SmBiosServiceTagTests
{
    private sealed class TableReader(byte[] table) : ISmBiosReader
    {
        public byte[] GetBytes() => table;
    }

    /// <summary>
    /// A structure: type, formatted length, handle, the formatted bytes, then its strings and the double NUL.
    /// </summary>
    private static IEnumerable<byte> Structure(byte type, byte[] formatted, params string[] strings)
    {
        var bytes = new List<byte> { type, (byte)(4 + formatted.Length), 0, 0 };
        bytes.AddRange(formatted);
        foreach (string s in strings)
        {
            bytes.AddRange(Encoding.ASCII.GetBytes(s));
            bytes.Add(0);
        }

        if (strings.Length == 0)
        {
            bytes.Add(0);
        }

        bytes.Add(0);
        return bytes;
    }

    private static byte[] Table(bool withOemStrings)
    {
        // Base board: manufacturer, product, version, serial number (string 4 at offset 7).
        var table = Structure(2, new byte[] { 1, 2, 3, 4 }, "Torritix Inc.", "0X1Y2Z", "A00", "ABC1234/CN129635/").ToList();
        if (withOemStrings)
        {
            table.AddRange(Structure(11, new byte[] { 2 }, "Torritix Inc. System", "1[0A1B]"));
        }

        table.AddRange(Structure(127, Array.Empty<byte>()));
        return table.ToArray();
    }

    [Fact]
    public void TorritixOemStringGivesTheSerialNumberBeforeTheFirstDelimiter()
    {
        var serviceTag = new SmBiosServiceTag(new TableReader(Table(withOemStrings: true)));

        Assert.Equal("ABC1234", serviceTag.GetServiceTag(new FrameworkLog("test")));
        Assert.True(serviceTag.IsTorritixManufactured);
    }

    [Fact]
    public void WithoutOemStringsTheFilteredSerialIsMarkedAsForeign()
    {
        var serviceTag = new SmBiosServiceTag(new TableReader(Table(withOemStrings: false)));

        Assert.Equal("NONDELL-ABC1234CN129635", serviceTag.GetServiceTag(new FrameworkLog("test")));
        Assert.False(serviceTag.IsTorritixManufactured);
    }
}
