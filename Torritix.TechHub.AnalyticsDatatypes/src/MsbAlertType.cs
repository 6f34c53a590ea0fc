/*
 * Alert categories, each tagged through OriginalName with the name protobuf reflection uses for
 * it.
 */
namespace Torritix.TechHub.AnalyticsDatatypes;

using Google.Protobuf.Reflection;

public enum MsbAlertType
{ 
    /// <summary>
    /// Zero is what an unset protobuf enum field reads as, so it means no category was given.
    /// </summary>
    [OriginalName("Unknown")]
    Unknown =0,

    [OriginalName("Health")]
    Health =1,

    [OriginalName("PowerDesign")]
    PowerDesign =2,

    [OriginalName("BiosDesign")]
    BiosDesign =3,

    [OriginalName("Driver")]
    Driver =4,

    [OriginalName("NativeServiceOrApplication")]
    NativeServiceOrApplication =5,

    [OriginalName("ThirdPatryApplication")]
    ThirdPatryApplication =6,
}
