/*
 * Extracts the vcp(...) section of a monitor capability string and turns it into a map from each
 * hex VCP code to its listed hex values. Brackets are matched by counting, then padded with spaces
 * and split into tokens. A small state loop then assigns each value to the last code read. Any
 * malformed nesting yields an empty map.
 */
using System.Text.RegularExpressions;

namespace DdmCommon.VCP;

public class CapabilityStringParser
{
    public Dictionary<int, List<int>> ParseVcp(string capabilityString)
    {
        Dictionary<int, List<int>> result = new Dictionary<int, List<int>>();
        Dictionary<int, List<int>> emptyList = new Dictionary<int, List<int>>();

        if (capabilityString == null)
            return emptyList;
        if (capabilityString.IndexOf("vcp(", StringComparison.Ordinal) < 0)
            return emptyList;

        var vcpIndex = capabilityString.IndexOf("vcp(", StringComparison.Ordinal);
        var vcpStart = vcpIndex + "vcp(".Length;
        var bracesCount = 1;
        var vcpEnd = vcpStart;
        // The counter starts at 1 for the opening bracket. For vcp(04(01 02)) it reaches 0 just
        // after the final closing bracket, which leaves vcpEnd one position past it.
        while (bracesCount > 0 && vcpEnd < capabilityString.Length)
        {
            if (capabilityString[vcpEnd] == '(')
            {
                bracesCount++;
            }
            else if (capabilityString[vcpEnd] == ')')
            {
                bracesCount--;
            }

            vcpEnd++;
        }

        if (bracesCount > 0)
            return emptyList;

        // The minus one drops the closing bracket, so vcp(04(01 02)) gives 04(01 02).
        var vcpCaps = capabilityString.Substring(vcpStart, vcpEnd - vcpStart - 1);

        vcpCaps = Regex.Replace(vcpCaps, @"\(", " ( ");
        vcpCaps = Regex.Replace(vcpCaps, @"\)", " ) ");

        var vcpCapsList = vcpCaps.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        int? _vcp = null;
        var vcpValues = new List<int>();
        var gettingValues = false;
        foreach (var item in vcpCapsList)
        {
            if (item == "(")
            {
                if (gettingValues)
                    return emptyList;
                gettingValues = true;
                continue;
            }

            if (item == ")")
            {
                if (!gettingValues)
                    return emptyList;
                if (_vcp == null)
                    return emptyList;
                gettingValues = false;

                continue;
            }

            // Tokens that are not hex, such as a stray name, are skipped rather than failing the
            // whole parse.
            var cap = 0;
            try
            {
                cap = Convert.ToInt32(item, 16);
            }
            catch (Exception)
            {
                continue;
            }

            if (gettingValues) // Get supportted value of current VCP code
            {
                if (_vcp != null)
                    result[_vcp.Value].Add(cap);
                else return emptyList;
            }
            else // Get new VCP code
            {
                _vcp = cap;
                // A repeated code resets its value list, so the later entry wins.
                result[_vcp.Value] = new List<int>();
            }
        }

        return result;
    }
}
