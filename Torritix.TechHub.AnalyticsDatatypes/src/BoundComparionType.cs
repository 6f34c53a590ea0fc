/*
 * Comparison operators for a bound, each tagged through OriginalName with the name protobuf
 * reflection uses for it.
 */
namespace Torritix.TechHub.AnalyticsDatatypes;

using Google.Protobuf.Reflection;

public enum BoundComparionType
{
  /// <summary>
  /// Zero is what an unset protobuf enum field reads as, so it means no operator chosen.
  /// </summary>
  [OriginalName("NotSpecified")]
  NotSpecified =0,

  [OriginalName("LessThan")]
  LessThan = 1,

  [OriginalName("LessThanOrEqualTo")]
  LessThanOrEqualTo = 2,

  [OriginalName("GreaterThan")]
  GreaterThan =3,

  [OriginalName("GreaterThanOrEqualTo")]
  GreaterThanOrEqualTo = 4,
  [OriginalName("EqualTo")]
  EqualTo = 5,    
}
