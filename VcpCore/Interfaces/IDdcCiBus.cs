using System.Collections.Generic;

namespace VcpCore.Interfaces
{
    /// <summary>
    /// The DDC/CI channel to the monitors: where the VCP core's reads and writes end.
    /// </summary>
    public interface IDdcCiBus
    {
        /// <summary>
        /// The connected monitors: display name and EDID block of each.
        /// </summary>
        IReadOnlyList<(string DisplayName, byte[] Edid)> EnumerateMonitors();

        string GetCapabilities(string displayName);

        bool GetVcpFeature(string displayName, byte code, out uint current, out uint maximum);

        bool SetVcpFeature(string displayName, byte code, uint value);
    }
}
