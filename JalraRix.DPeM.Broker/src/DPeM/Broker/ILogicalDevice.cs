using System;
using System.Diagnostics.CodeAnalysis;

using PelneVio.Common.Enums;

namespace JalraRix.DPeM.Broker
{
	/// <summary>
	/// Describes a logical device
    /// </summary>
	[SuppressMessage("Blah", "CA1711: Identifiers should not have incorrect suffix", Justification = "We like the term Profile")]
	public interface ILogicalDevice : IDevice
	{
		/// <summary>
		/// Gets the parent, physical, device of this logical device
		/// </summary>
		IPhysicalDevice ParentPhysicalDevice { get; }

        /// <summary>
        /// Gets a boolean value indicating whether battery level is supported or not
        /// </summary>
        bool IsBatteryLevelSupported { get; }

        /// <summary>
        /// Gets the battery level as a percentage value
        /// </summary>
        int BatteryLevel { get; }

        /// <summary>
        /// Battery Level Changed event
        /// </summary>
		event Action<ILogicalDevice, int> BatteryLevelChanged;

        /// <summary>
        /// Gets the battery status
        /// </summary>
        BatteryStatus BatteryStatus { get; }

        /// <summary>
        /// Battery Status Changed event
        /// </summary>
		event Action<ILogicalDevice, BatteryStatus> BatteryStatusChanged;

        /// <summary>
        /// Get the charging state in bit field, where first 2 bits denotes charging status and last 4 bits denotes charging state
        /// </summary>
        int ChargingStatusAndState { get; }

        /// <summary>
        /// When the charging state in bit field, where first 2 bits denotes charging status and last 4 bits denotes charging state
        /// </summary>
		event Action<ILogicalDevice, int> ChargingStatusAndStateChanged;

        /// <summary>
		/// Gets thumbnail image raw data for this device
		/// </summary>
        byte[] ThumbnailImageRawData { get; }

        /// <summary>
        /// Launches the UI pertaining to this logical device
        /// </summary>
		void LaunchUI();
	}
}
