using System;
using System.Diagnostics.CodeAnalysis;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describe HOD Logical interface
	/// </summary>
	[SuppressMessage("Blah", "CA1711: Identifiers should not have incorrect suffix", Justification = "We like the term Profile")]
	public interface ILogicalDeviceHODSensor : ILogicalDevice3
	{
		/// <summary>
		/// Gets the hod data.
		/// </summary>
		/// <param name="distance">The distance.</param>
		/// <param name="confidance">The confidance.</param>
		/// <param name="presence">The presence.</param>
		void GetHODData(ref int distance, ref int confidance, ref int presence);

		/// <summary>
		/// Fired whenever any of the HOD data changes for this device.
		/// </summary>
		event Action<ILogicalDeviceHODSensor, int, int, bool> HodDataChanged;
	}
}
