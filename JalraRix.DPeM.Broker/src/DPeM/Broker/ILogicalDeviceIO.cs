/*
 * Declares the contract for an IO logical device on top of ILogicalDevice3: one global profile and
 * a list of app-specific profiles with one selectable as current, each paired with its own event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describes a device for IO logical device
	/// </summary>
	[SuppressMessage("Blah", "CA1711: Identifiers should not have incorrect suffix", Justification = "We like the term Profile")]
	public interface ILogicalDeviceIO : ILogicalDevice3
    {
		IDeviceProfileIO GlobalProfile { get; }

		event Action<IDeviceProfileIO> GlobalProfileAdded;

        IList<IDeviceProfileIO> AppSpecificProfiles { get; }

        event Action<IDeviceProfileIO> AppSpecificProfileAdded;

		/// <summary>
		/// The only settable member of this interface; CurrentSelectedAppSpecificProfileChanged
		/// below is its matching event.
		/// </summary>
		IDeviceProfileIO CurrentSelectedAppSpecificProfile { get; set; }

        event Action<IDeviceProfileIO> CurrentSelectedAppSpecificProfileChanged;

	}
}
