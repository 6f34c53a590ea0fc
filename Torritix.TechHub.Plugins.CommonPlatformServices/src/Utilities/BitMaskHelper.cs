namespace Torritix.TechHub.Plugins.CommonPlatformServices.Utilities;

/// <summary>
/// Decodes bit masks of platform data through lookup tables.
/// </summary>
public static class BitMaskHelper
{
    /// <summary>
    /// The values whose bit (the table's key) is set in the mask, in the order of their bits; bits without an entry are
    /// skipped.
    /// </summary>
    public static List<T> GetValuesFromBitMaskData<T>(IReadOnlyDictionary<int, T> lookupTable, ushort bitMask) =>
        lookupTable.Where(entry => (bitMask & entry.Key) != 0).OrderBy(entry => entry.Key).Select(entry => entry.Value).ToList();
}
