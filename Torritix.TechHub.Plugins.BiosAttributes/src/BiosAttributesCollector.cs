using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Plugins.CommonPlatformServices.Interfaces;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Torritix.TechHub.Sdk.Exceptions;

namespace Torritix.TechHub.Plugins;
#pragma warning disable CS8618

/// <summary>   Bios Attributes collection. </summary>
[DtpPlugin("{c1021f83-367d-4d99-b926-7a96587d7adb}", "Bios Attributes Collector", "Collects Bios attributes")]
[PluginRequires(Id = "{e61d6670-ae2c-4219-b2e8-d7aca45a8efe}", Version = "1.0.0.0")]
public class BiosAttributesCollector : BaseCollectorPlugin
{
  /// <summary>   Identifier for the DATA type collected by this plugin. </summary>
  private const string                       Id          = "{c1021f83-367d-4d99-b926-7a96587d7adb}";

  /// <summary>  The plugin's name - "Bios Attributes Collector".  </summary>
  private const string                       Name        = "Bios Attributes Collector";

  /// <summary>  The plugin's description.  </summary>
  private const string                       Description = "Collects Bios attributes";

  /// <summary>   The log id. </summary>
  private const string                       LogId       = "BiosAttrCollec";

  /// <summary>
  /// Resolved on first use of Value, not in the constructor, and shared by every later collection
  /// call.
  /// </summary>
  private readonly Lazy<IBiosAttributesRetriever> _retriever;

  /// <summary>   Constructor. </summary>
  /// <param name="agent">    The agent. </param>

  public BiosAttributesCollector(IAgent agent) : base(LogId)
  {
    // Create a lazy singleton instance of 'IBiosAttributesRetriever' so that plugin
    // initialization doesn't block on resolving dependencies that are available at runtime
    _retriever = new Lazy<IBiosAttributesRetriever>(() =>
    {
      // SingleOrDefault gives null when no platform services plugin is registered, and throws if
      // more than one is.
      ICommonPlatformServices cps = agent.PluginManager.FindPluginsByType<ICommonPlatformServices>().SingleOrDefault();

      if (cps == null)
      {
        // Lazy does not cache this exception, so a later access retries the resolution.
        throw new UnavailablePluginDependencyException("CollectData is not ready - the CPS cannot be resolved.");
      }
      return new BiosAttributesRetriever(_log, cps);
    }, LazyThreadSafetyMode.PublicationOnly);
  }

  /// <summary>   Bios Attributes collection. </summary>
  /// <param name="itemId">           Not used. </param>
  /// <param name="cancellationToken">    Not used. </param>
  /// <returns>   A List of <see cref="CollectionDatatypeItem{BiosAttributes}"/> </returns>
  [CollectionMethod]
  public List<CollectionDatatypeItem<BiosAttributes>> CollectBiosAttributes(ItemId itemId, CancellationToken cancellationToken)
  {
    // Any exception from resolving the retriever or reading attributes reaches the caller
    // unhandled; only a null result is turned into an empty list.
    BiosAttributesEx biosAttributes = _retriever.Value.GetBiosAttributes();

    if (biosAttributes == null) // Softly fail
    {
      // An empty list tells the caller that no data is available this time.
      return new List<CollectionDatatypeItem<BiosAttributes>>();
    }

    // BiosAttributes never has multiple elements
    return [new CollectionDatatypeItem<BiosAttributes>(biosAttributes.Data, biosAttributes.ItemId, biosAttributes.CollectionTime.DateTime)];
  }
}
#pragma warning restore CS8618
