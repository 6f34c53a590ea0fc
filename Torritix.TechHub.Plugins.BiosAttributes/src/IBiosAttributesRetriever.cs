// file = "IBiosAttributesRetriever.cs"

using System;

using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Plugins;

/// <summary>   Interface for BIOS attributes Retriever. </summary>
public interface IBiosAttributesRetriever
{
  /// <summary>   Gets the bios attributes. </summary>
  /// <returns>   The bios attributes. </returns>
  BiosAttributesEx GetBiosAttributes();
}

/// <summary> Provides the collected item Id and time to the plugin consumers </summary>
public class BiosAttributesEx
{
  /// <summary> The item id of the collected data </summary>
  public required ItemId           ItemId         { get; init; }
  
  /// <summary> The time when the collection occurred </summary>
  public          DateTimeOffset   CollectionTime { get; init; }
  
  /// <summary> The Bios Attributes. </summary>
  public required BiosAttributes   Data           { get; init; }
}
