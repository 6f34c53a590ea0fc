namespace Torritix.Client.Framework.Plugin.Communication.Interfaces;

/// <summary>
/// The server that a communication provider talks to.
/// </summary>
public interface IServerInfo
{
    string ServerUrl { get; }
}

/// <summary>
/// Talks to one server.
/// </summary>
public interface ICommunicationProvider
{
    IServerInfo ServerInfo { get; }

    /// <summary>
    /// Posts the JSON body to the path below the server and returns the response body.
    /// </summary>
    Task<string> PostAsync(string path, string jsonBody, System.Net.IWebProxy webProxy = null);
}

/// <summary>
/// A tenant of the server.
/// </summary>
public interface ITenantInfo
{
    string TenantId { get; }

    /// <summary>
    /// The tenant's part of the name under which its registration is kept.
    /// </summary>
    string GetRegistryKeyUUIDComponent();
}
