/*
 * Bit flags named after SetupDiGetClassDevs options, combined with bitwise OR. Each named value is
 * a distinct power of two, and Null is the empty combination.
 */
using System;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// <see href="https://docs.microsoft.com/en-us/windows-hardware/drivers/ddi/setupapi/nf-setupapi-setupdigetclassdevsa#parameters"/>
    /// </summary>
    [Flags]
    public enum SetupDiGetClassDevsFlags
    {
        Null = 0,
        Default = 0x00000001,
        Present = 0x00000002,
        AllClasses = 0x00000004,
        Profile = 0x00000008,
        DeviceInterface = 0x00000010
    }
}
