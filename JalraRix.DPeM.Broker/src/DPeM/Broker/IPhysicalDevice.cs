using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describes a physical device
    /// </summary>
	[SuppressMessage("Blah", "CA1711: Identifiers should not have incorrect suffix", Justification = "We like the term Profile")]
	public interface IPhysicalDevice: IDevice
    {
        /// <summary>
        /// Fired whenever the device has discovered and added a new ILogicalDevice from physical device
        /// </summary>
		event Action<ILogicalDevice> DeviceAddedEvent;

        /// <summary>
        /// Fired whenever the device has removed (ie no longer attached or operational) an ILogicalDevice from physical device
        /// </summary>
		event Action<Guid> DeviceRemovedEvent;

        /// <summary>
        /// Gets this physical device's ILogicalDevice devices. Can be empty, null should never be returned
        /// </summary>
		IReadOnlyList<ILogicalDevice> Devices { get; }
	}
}
