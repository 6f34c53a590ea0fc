/*
 * Wraps a map from each VCP code to the list of values a monitor reports for it. The map is built
 * by parsing a capability string or by copying another map, and it answers whether a code, or a
 * code and value pair, is supported.
 */
namespace DdmCommon.VCP;

public class Capability : ICapability
{
    private readonly Dictionary<int, List<int>> _capsDataMap;

    public Capability()
    {
        _capsDataMap = new Dictionary<int, List<int>>();
    }

    public Capability(string capabilityString)
    {
        var parser = new CapabilityStringParser();
        _capsDataMap = parser.ParseVcp(capabilityString);
    }

    public Capability(Dictionary<int, List<int>> capsDataMap)
    {
        if (capsDataMap == null || !(capsDataMap.Count > 0))
        {
            _capsDataMap = new Dictionary<int, List<int>>();
        }
        else
        {
            // Each list is copied, so later changes to the caller's map do not reach this object.
            // A null list becomes an empty one.
            _capsDataMap = new(capsDataMap.Count);
            foreach (var cap in capsDataMap) 
                _capsDataMap.Add(cap.Key, cap.Value?.ToList() ?? new());
        }
    }

    public Capability(Capability capability)
        :this(capability?._capsDataMap)
    {
    }

    /// <summary>
    /// Whether the VCP code is in the supported code.
    /// </summary>
    /// <param name="code">The VCP code.</param>
    /// <returns>Whether the code is supported.</returns>
    public bool IsSupportedCode(int code)
    {
        return _capsDataMap.ContainsKey(code);
    }

    public bool IsSupportedValue(int code, int value)
    {
        if (!_capsDataMap.ContainsKey(code))
        {
            return false;
        }

        // A code listed with no values, such as 02 in vcp(02 04(01)), counts as supported by
        // IsSupportedCode but supports no value here.
        if (_capsDataMap[code] == null || !(_capsDataMap[code].Count > 0))
        {
            return false;
        }

        return _capsDataMap[code].Contains(value);
    }

    public List<int> GetSupportedValues(int code)
    {
        if (!_capsDataMap.ContainsKey(code))
        {
            return new List<int>();
        }

        if (_capsDataMap[code] == null || !(_capsDataMap[code].Count > 0))
        {
            return new List<int>();
        }

        // Returns a copy, so callers cannot change the stored list.
        return _capsDataMap[code].ToList();
    }
}
