namespace Torritix.TechHub.AnalyticsDatatypes;

using Torritix.TechHub.Metadata.Interfaces;

/// <summary>
///  Parameters for WLAN MAC change alert.
/// </summary>
public readonly record struct WlanMacChangeAlertParameters : IAlertParameters
{
}
