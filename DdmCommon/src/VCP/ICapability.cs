/*
 * Contract for checking supported codes and values and listing a code's values.
 */
using System.Collections.Generic;

namespace DdmCommon.VCP
{
    public interface ICapability
    {
        bool IsSupportedCode(int code);
        bool IsSupportedValue(int code, int value);
        List<int> GetSupportedValues(int code);
    }
}
