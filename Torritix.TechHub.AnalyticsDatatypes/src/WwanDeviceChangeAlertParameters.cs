namespace Torritix.TechHub.AnalyticsDatatypes;

using Torritix.TechHub.Metadata.Interfaces;

/// <summary>
///  Parameters for WWAN device removed alert.
/// </summary>
public readonly record struct WwanDeviceChangeAlertParameters : IAlertParameters
{
}
