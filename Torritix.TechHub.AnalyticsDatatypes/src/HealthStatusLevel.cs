/*
 * Health levels from Green to Red, with Default at zero for a level never set.
 */
namespace Torritix.TechHub.AnalyticsDatatypes;

using Google.Protobuf.Reflection;

public enum HealthStatusLevel
{
    [OriginalName("Default")]
    Default =0,

    [OriginalName("Green")]
    Green=1,
    
    [OriginalName("Yellow")]
    Yellow =2,

    [OriginalName("Red")]
    Red =3
}
