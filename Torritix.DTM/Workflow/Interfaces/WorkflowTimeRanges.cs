namespace Torritix.DTM.Workflow.Interfaces;

/// <summary>
/// The items of the last <see cref="Duration"/> before a transmission.
/// </summary>
public record RelativeTimeRange(TimeSpan Duration);

/// <summary>
/// The items stamped between <see cref="Start"/> and <see cref="End"/>.
/// </summary>
public record AbsoluteTimeRange(DateTimeOffset Start, DateTimeOffset End);
