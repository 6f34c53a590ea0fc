/*
 * Contract for a code paired with a settable value and validity flag.
 */
using System;

namespace DdmCommon.VCP
{
    public interface IVcpCodeValue
    {
        Enums.VcpCode Code { get; }
        int Value { get; set; }
        bool Valid { get; }
        String ToString();
    }
}
