using System.CodeDom;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Sdk.BaseClientSdk;
using Torritix.TechHub.Sdk.Common.Identifiers;

// Disabling the warning related to the CA1040 as we do not want to force the users to use empty interfaces.
#pragma warning disable CA1040
namespace Torritix.TechHub.Commodity;

/// <summary>
/// The base interface for the Commodity Client SDK.
/// </summary>
public interface ICommodityClientSdk : IBaseClientSdk<IClientRequestHandler>
{
    /// <summary>
    /// Gets the commodity asynchronous.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="ct">The ct.</param>
    /// <returns></returns>
    Task<T> GetCommodityAsync<T>(ItemId item, CancellationToken ct) where T : class, ICommodity;

    /// <summary>
    /// Gets all supported commodities that implement the given interface T
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="ct">The ct.</param>
    /// <returns></returns>
    Task<IEnumerable<T>> GetCommodityAsync<T>(CancellationToken ct) where T : class, ICommodity;
}
