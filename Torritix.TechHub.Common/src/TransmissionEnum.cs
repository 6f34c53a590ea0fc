using System;

namespace Torritix.TechHub.Common;

/// <summary>
/// Helper methods for converting strings to TransmissionScheduleTime enum.
/// </summary>
public static class TransmissionEnum
{
	/// <summary>
	/// Converts a string to a TransmissionScheduleTime enum.
	/// </summary>
	/// <param name="transmissionScheduleTime">String to convert.</param>
	/// <returns>Converted enum.</returns>
	/// <exception cref="InvalidCastException">Could not convert string to TransmissionScheduleTime enum.</exception>
	public static TransmissionScheduleTime ToTransmissionScheduleTime(this string transmissionScheduleTime)
	{
		// Matching is exact and case-sensitive. "realtime" or null falls to the last arm and
		// throws InvalidCastException.
		return transmissionScheduleTime switch
		{
			"Realtime" => TransmissionScheduleTime.Realtime,
			"Midnight" => TransmissionScheduleTime.Midnight,
			"OnWorkflowDatasetReady" => TransmissionScheduleTime.OnWorkflowDatasetReady,
			"OnDemandOnly" => TransmissionScheduleTime.OnDemandOnly,
			_ => throw new InvalidCastException(transmissionScheduleTime + " is not a valid value of TransmissionSchedule"),
		};
	}
}
