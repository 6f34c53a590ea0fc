/*
 * Streams saved records to registered clients for two requests: alert data across a set of
 * datatype selectors, and analysis data for one datatype item over a time window. Both methods
 * take the same steps in order: check cancellation, wait on _notificationSupport to start,
 * validate the client's registration, then stream records read from DataManager through
 * ResultFilterAsync. Both are async iterators, so none of these steps runs until the caller starts
 * enumerating. Each record is passed on as it arrives rather than being collected first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.Exceptions;
using Torritix.TechHub.Analytics.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces;
using Torritix.TechHub.Common.PluginInterfaces.Analytics;
using Torritix.TechHub.Metadata.Interfaces;
using Torritix.TechHub.Sdk.Common.DataManager;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.ClientRequestHandler;
using Torritix.TechHub.Sdk.Common.PluginInterfaces.DataManager;
using Torritix.TechHub.Sdk.Common.Utilities.BaseClasses;
using Torritix.TechHub.Sdk.Exceptions;
using Torritix.TechHub.Sdk.Metadata;
using Newtonsoft.Json;
using StreamJsonRpc;
using DatatypeAlert     =   System.ValueTuple<Torritix.TechHub.Sdk.Common.Identifiers.DatatypeId, System.ValueTuple<Torritix.TechHub.Common.PluginInterfaces.Analytics.IAlertDatatypeItem, string>>;

namespace Torritix.TechHub.Analytics;

/// <summary>
/// <para>
/// Implements the Analytics Client Request Handler plugin.
/// </para>
/// </summary>
[DtpPlugin("{e42712de-b325-4513-961f-46d454d00e43}", "Analytics Client Request Handler Plugin", "Server-side client SDK for client registration, unregistration and other operations related to Analytics datatypes")]
[DtpPublisher]
[PluginRequires ( Id                    =   "{7655467a-8988-4e0b-879a-db79ca2d6c4a}",
                  Version               =   "3.6.7.9056",
                  AllowDynamicResolving =   false)]
[PluginRequires ( Id                    =   "{c7be32e6-670a-4e0d-8752-c895859bbe0b}",
                  Version               =   "3.6.7.9056",
                  AllowDynamicResolving =   false)]
[PluginRequires ( Id                    =   "{c073f24f-5935-4be4-a5ad-ae7233b8e554}",
                  Version               =   "3.6.7.9056",
                  AllowDynamicResolving =   true)]
[PublishedInterface    ( typeof ( IClientRequestHandler))]
[DependencyKnownTypes(typeof(IAnalysisManager), typeof(IAlertManager), typeof(IDataManager), typeof(ISecureFileStorePlugin))]
public partial class ClientRequestHandler : BaseClientRequestHandler<IDataManager>, IClientRequestHandler
{
    #region AlertClientRequestHandler Public Methods

    /// <summary>
    /// Each yielded value pairs the selector's datatype id with one alert item and its string from
    /// the data manager, so a caller can tell which datatype each alert belongs to.
    /// </summary>
    public async IAsyncEnumerable<DatatypeAlert> RetrieveAlertDataAsync(ClientAppId clientAppId,
                                                                        ISet<DatatypeItemSelector> datatypes,
                                                                        TimeRange range,
                                                                        [EnumeratorCancellation]
                                                                        CancellationToken ct)
    {
        // The token from LinkToken replaces the caller's token, so every later wait, validation
        // and data manager call in this method watches the linked token.
        ct = LinkToken(ct).Token;

        ct.ThrowIfCancellationRequested ();

        // Start waiting and client validation run before any selector is read, so an unregistered
        // client gets the exception on its first MoveNextAsync and receives no data.
        await _notificationSupport.WaitForStartAsync(ct).ConfigureAwait(false);

        await ValidateClientRegisteredAsync(clientAppId, ct).ConfigureAwait(false);

        // Selectors are handled one after another in the set's enumeration order. An empty set
        // ends the stream at once without error.
        await foreach (DatatypeItemSelector selector in datatypes.AsAsyncEnumerable())
        {
            // The data manager is queried with the id from the metadata vault, and that id is also
            // the one attached to each result.
            IAlertDatatypeMetadata metadata    =   DatatypeMetadataVault.Alert.GetMetadata (selector.Datatype);
            var                   isFaultAlert =   metadata.AlertType == Torritix.TechHub.Metadata.Interfaces.AlertType.FaultAlert;
            // Fault alerts call the overload that takes range.Start and range.End separately, and
            // other alert types pass the whole TimeRange. Either way, only the second and third
            // tuple elements are kept from each row.
            var                   dataItems    =   ResultFilterAsync (
                (isFaultAlert
                    ? DataManager.RetrieveSavedAlertDataWithIdsAsync ( metadata.DatatypeId, selector.ItemId, range.Start, range.End, ct)
                    : DataManager.RetrieveSavedAlertDataWithIdsAsync ( metadata.DatatypeId, selector.ItemId, range,              ct)).Select ( x => (x.Item2, x.Item3) ));

            // The rows for one selector are yielded in full before the next selector's query
            // starts.
            await foreach ((IAlertDatatypeItem, string) item in dataItems)
            {
                yield return new DatatypeAlert(metadata.DatatypeId, item);
            }
        }
    }

    #endregion

    #region AnalysisClientRequestHandler Public Methods
    /// <summary>
    /// Returns the bare analysis items for one datatype and item between fromTime and toTime,
    /// without tagging them with an id.
    /// </summary>
    public async IAsyncEnumerable<IAnalysisDatatypeItem> RetrieveAnalysisDataAsync(ClientAppId                      clientAppId,
                                                                                   DatatypeId                       datatypeId,
                                                                                   ItemId                           itemId,
                                                                                   DateTimeOffset                   fromTime,
                                                                                   DateTimeOffset                   toTime,
                                                                                   [EnumeratorCancellation] CancellationToken ct)
    {
        // Unlike the alert method, this one uses the caller's token as given for every later call.
        ct.ThrowIfCancellationRequested ();

        await _notificationSupport.WaitForStartAsync (ct).ConfigureAwait(false);

        await ValidateClientRegisteredAsync (clientAppId, ct).ConfigureAwait (false);

        // Only the second element of each row from the data manager is kept before the rows reach
        // ResultFilterAsync.
        var dataitems      =   ResultFilterAsync (
            DataManager.RetrieveSavedAnalysisDataWithIdsAsync ( datatypeId,
                                                                itemId,
                                                                fromTime,
                                                                toTime,
                                                                ct).Select (x => x.Item2));

        // Items are yielded one at a time as the filtered stream produces them, so the caller can
        // stop enumerating early without reading the rest.
        await foreach ( IAnalysisDatatypeItem item in dataitems)
        {
            yield return item;
        }
    }
    #endregion
}
