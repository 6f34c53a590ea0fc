using System;
using System.Diagnostics.CodeAnalysis;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describes the overlay manager, which notifies about volatile settings changes.
	/// </summary>
	[SuppressMessage("Blah", "CA1008: Enums should have zero value", Justification = "We are ok with not setting zero value for the enum")]
	public interface IOverlayManager
	{
		/// <summary>
		/// Handlers receive a flag and two strings. This event is the interface's only member, so
		/// subscribing is its only use.
		/// </summary>
		event Action<bool, string, string> VolatileSettingsChanged;
	}
}
