/*
 * Storage interface kinds; the zero value's protobuf name differs from its C# member name.
 */
namespace Torritix.TechHub.AnalyticsDatatypes;

using Google.Protobuf.Reflection;

public enum DiskType
{
    [OriginalName("DisktypeUnknown")]
    Unknown =0,

    [OriginalName("Nvme")]
    Nvme = 1,

    [OriginalName("Sata")]
    Sata =2,
}
