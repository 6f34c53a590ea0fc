namespace Torritix.TechHub.AnalyticsDatatypes;

using Torritix.TechHub.Metadata.Interfaces;

/// <summary>
///  Parameters for WER alert config - Blue Screen.
/// </summary>
public readonly record struct WERBsodAlertParameters : IAlertParameters
{
}
