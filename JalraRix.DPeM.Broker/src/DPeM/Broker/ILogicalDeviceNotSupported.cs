using System.Diagnostics.CodeAnalysis;

using PelneVio.Common.Enums;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describes a Logical Device that is not supported by our solution
	/// </summary>
	[SuppressMessage("Blah", "CA1711: Identifiers should not have incorrect suffix", Justification = "We like the term Profile")]
	public interface ILogicalDeviceNotSupported : ILogicalDevice3
	{
        /// <summary>
        /// Gets the attached device type.
        /// </summary>
        NotSupportedAttachedDeviceType AttachedDeviceType { get; }
    }
}
