/*
 * Hands out typed commodity proxies on top of the base client SDK. One method wraps a single item.
 * The other asks the request handler for every commodity interface, gathers the items of each, and
 * wraps all of them as T. Both first link the caller's token to an SDK-wide source and wait in
 * EnsureReadinessAsync, so RequestHandler and ClientAppId are only used after that returns.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.PluginInterfaces.Commodity;
using Torritix.TechHub.Sdk.BaseClientSdk;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Sdk.Common.Utilities.Extensions;

namespace Torritix.TechHub.Commodity;

/// <summary>
/// The SDK for Commodity Client
/// </summary>
[DtpPlugin(Id,
    Name,
    Description)]
[DtpPublisher]
[PluginRequires(Id = "{b958ae4e-12bd-4135-afe3-6c4843a093c7}", Version = "3.6.7.9056", AllowDynamicResolving = true)]
[DependencyKnownTypes(typeof(IClientRequestHandler))]
[Obsolete("Please use the ICommodityClientSdk interface instead of the CommodityClientSdk class")]
public sealed class CommodityClientSdk : BaseClientSdk<IClientRequestHandler>, ICommodityClientSdk
{
    // Plugin Ids, Name and Description
    private const string Id = "{bbfe4df2-0231-47a6-afa1-c18603eac5aa}";
    private const string Name = "DTP Commodity Client SDK";
    private const string Description =
        "DTP Commodity Client Software Development Kit";

    /// <summary>The logger identifier.</summary>
    private static readonly string s_logId = $"{LogMessages.SdkPrefix}Commodity";
    /// <summary>
    /// Shared source that every request token is linked to, so the tokens given to proxies also
    /// follow this SDK's own cancellation.
    /// </summary>
    readonly CancellationTokenSource _cts = new();


    /// <summary>
    /// Initializes a new instance of the <see cref="CommodityClientSdk" /> class.
    /// </summary>
    /// <param name="agent">The plugin agent process instance.</param>
    public CommodityClientSdk(IAgent agent) : base(agent, s_logId)
    {
    }

    /// <summary>
    /// Returns a Commodity interface id as the typed object
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="ct"></param>
    /// <returns></returns>
    public async Task<T> GetCommodityAsync<T>(ItemId item, CancellationToken cancellationToken) where T : class, ICommodity
    {
        // The linked source lets either the caller's token or _cts cancel, and it is disposed in
        // the finally block even when readiness or Wrap throws.
        var cts = _cts.LinkToken(cancellationToken);
        try
        {
            var ct = cts.Token;
            await EnsureReadinessAsync(ct);
            // Wrap rejects an item id whose IsAll is set with an ArgumentException, and the proxy
            // keeps ct for all its later get, set and subscribe requests.
            return CommodityClientProxy<T>.Wrap(Log, RequestHandler, item, ClientAppId, ct);
        }
        finally { cts.Dispose(); }
    }

    /// <summary>
    /// Returns a Commodity interface id as the typed object
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="ct"></param>
    /// <returns></returns>
    public async Task<IEnumerable<T>> GetCommodityAsync<T>(CancellationToken cancellationToken) where T : class, ICommodity
    {
        var cts = _cts.LinkToken(cancellationToken);
        try
        {
            var ct = cts.Token;
            await EnsureReadinessAsync(ct);
            var commodityInterfaceIds = await GetCommodityInterfaceIdsAsync(ct);
            // All GetItemsAsync calls run concurrently and SelectMany flattens their results in
            // interface order; with two interface ids returning three and two items, the result
            // holds five items.
            var items = (await Task.WhenAll(commodityInterfaceIds.Select(async c => await RequestHandler.GetItemsAsync(ClientAppId, c, ct)))).SelectMany(item => item);
            // Select is lazy, so each enumeration of the result wraps the items again into new
            // proxies.
            return items.Select(item => CommodityClientProxy<T>.Wrap(Log, RequestHandler, item, ClientAppId, ct));
        }
        finally { cts.Dispose(); }
    }

    /// <inheritdoc />
    public override async Task InitializeAsync(ClientAppId appId, TimeSpan timeout, CancellationToken ct)
    {
        Log.Info(string.Format(LogMessages.InitializationStartedFormat, GetType().Name));

        try
        {
            await base.InitializeAsync(appId, timeout, ct);

            Log.Info(string.Format(LogMessages.InitializationCompleteFormat, GetType().Name));
        }
        catch (Exception ex)
        {
            Log.Error(ex, string.Format(LogMessages.InitializationFailedFormat, GetType().Name));
            // The failure is logged here and the original exception is rethrown with its stack
            // intact.
            throw;
        }
    }

    async Task<IEnumerable<CommodityInterfaceId>> GetCommodityInterfaceIdsAsync(CancellationToken ct) =>
        await RequestHandler.GetCommodityInterfacesAsync(ClientAppId, ct);
}
