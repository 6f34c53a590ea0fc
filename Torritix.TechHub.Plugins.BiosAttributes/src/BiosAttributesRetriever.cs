/*
 * Builds a snapshot of the BIOS attributes reported by the common platform services, which the
 * collector reaches through its lazily created retriever. GetBiosAttributes queries three
 * attribute kinds in turn: enumeration, integer and string. It copies each kind into its datatype
 * counterpart. It then wraps the three lists in a BiosAttributesEx stamped with ItemId.System and
 * the local time.
 */
using System;
using System.Collections.Generic;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Plugins.CommonPlatformServices.Utilities;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins;
#pragma warning disable CS8618

/// <summary>   Bios attributes retriever. </summary>
public class BiosAttributesRetriever : DebugExProperty, IBiosAttributesRetriever
{
  private readonly IDtpLog _log;
  private readonly ICommonPlatformServices _cps;

  /// <summary>   Constructor. </summary>
  /// <param name="log">    The log. </param>
  /// <param name="cps">    The CPS. </param>
  public BiosAttributesRetriever(IDtpLog log, ICommonPlatformServices cps) : base(log)
  {
    _log = log;
    _cps = cps;
  }
  
  /// <summary>
  /// Retrieve the Bios Attributes that are actually supported on the client machine and return them in a list of BiosAttributeItems.
  /// </summary>
  /// <returns>   List of BiosAttributeItems that has BIOS attributes.</returns>
  public BiosAttributesEx GetBiosAttributes()
  {
    // Current and default values become text through ToString, and null stays null because of the
    // ?. operator. Possible values are joined into one comma-separated string, so "Enabled" and
    // "Disabled" become "Enabled,Disabled".
    List<Torritix.TechHub.Datatypes.EnumerationAttribute> enumerationAttributes = _cps.EnumerateAttributes<PossibleValuesEnumerationAttribute>().ConvertAll(a =>
            new Torritix.TechHub.Datatypes.EnumerationAttribute
            {
              Name = a.Name,
              DisplayName = a.DisplayName,
              CurrentValue = a.CurrentValue?.ToString(),
              DefaultValue = a.DefaultValue?.ToString(),
              PossibleValues = string.Join(",", a.PossibleValues)
            });

    // The current value is cast to uint, while the default value is carried as text. Min, Max and
    // Step are copied across unchanged.
    List<Torritix.TechHub.Datatypes.IntegerAttribute> integerAttributes = _cps.EnumerateAttributes<PossibleValuesIntegerAttribute>().ConvertAll(a =>
            new Torritix.TechHub.Datatypes.IntegerAttribute
            {
              Name = a.Name,
              DisplayName = a.DisplayName,
              CurrentValue = (uint)a.CurrentValue,
              DefaultValue = a.DefaultValue?.ToString(),
              MinimumValue = a.Min,
              MaximumValue = a.Max,
              StepValue = a.Step
            });

    // String attributes keep their minimum and maximum length limits, and their values become text
    // as above.
    List<Torritix.TechHub.Datatypes.StringAttribute> stringAttributes = _cps.EnumerateAttributes<PossibleValuesStringAttribute>().ConvertAll(a =>
            new Torritix.TechHub.Datatypes.StringAttribute
            {
              Name = a.Name,
              DisplayName = a.DisplayName,
              CurrentValue = a.CurrentValue?.ToString(),
              DefaultValue = a.DefaultValue?.ToString(),
              MinimumLength = a.MinLength,
              MaximumLength = a.MaxLength
            });

     // Each collection initializer calls Add on the existing BiosAttributes collection with the
     // whole list. The collection time is taken only after all three queries have finished.
     return new BiosAttributesEx
    {
      ItemId = ItemId.System,
      CollectionTime = DateTimeOffset.Now,
      Data = new BiosAttributes()
      {
        EnumerationAttributes = { enumerationAttributes },
        IntegerAttributes = { integerAttributes },
        StringAttributes = { stringAttributes }
      }
    };
  }

}
#pragma warning restore CS8618
