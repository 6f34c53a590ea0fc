using System;
using System.Diagnostics.CodeAnalysis;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describes a logical device
	/// </summary>
	[SuppressMessage("Blah", "CA1711: Identifiers should not have incorrect suffix", Justification = "We like the term Profile")]
	public interface ILogicalDevice2 : ILogicalDevice
	{
		/// <summary>
		/// Gets a value indicating if collab key support for this device is present.
		/// </summary>
		bool IsCollabsKeysSupported { get; }

		/// <summary>
		/// Gets the total number of paired host available.
		/// </summary>
		int TotalNumberOfPaiedHostName { get; }

		/// <summary>
		/// Gets the paired host name.
		/// </summary>
		string PairedHostName1 { get; }

		/// <summary>
		/// Gets the paired host name.
		/// </summary>
		string PairedHostName2 { get; }

		/// <summary>
		/// Gets the paired host name.
		/// </summary>
		string PairedHostName3 { get; }

		/// <summary>
		/// Gets or sets the DPI level value.
		/// </summary>
		int DpiLevelValue { get; set; }

		/// <summary>
		/// Gets a Boolean value indicating whether DPI level is supported or not
		/// </summary>
		bool IsDPILevelSupported { get; }

		/// <summary>
		/// Fired whenever DPI Level changes for this device.
		/// </summary>
		event Action<ILogicalDevice2, int> DpiLevelChanged;

		/// <summary>
		/// Sets the DPI value.
		/// </summary>
		/// <param name="newDPIValue">The new dpi value.</param>
		void SetDPIValue(int newDPIValue);
	}
}
