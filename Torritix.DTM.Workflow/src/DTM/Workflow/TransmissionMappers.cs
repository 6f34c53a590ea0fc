using Torritix.DTM.Common;
using Torritix.TechHub.Common;

namespace Torritix.DTM.Workflow;

/// <summary>
/// Reads a workflow schedule's priority and transmission option, as the definition names them.
/// </summary>
public static class TransmissionEnumMapper
{
    public static Priority ToPriority(this string priority) =>
        Enum.TryParse<Priority>(priority, true, out var value) ? value : Priority.Normal;

    public static TransmissionOptions ToTransmissionOptions(this string transmissionOption) =>
        Enum.TryParse<TransmissionOptions>(transmissionOption, true, out var value) ? value : TransmissionOptions.None;
}
