using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.Common;

/// <summary>
/// The client applications by name: each name stands for one application id. The orchestrator's id is the one the
/// transmission manager knows it by; every other name gets an id derived from the name, the same on every machine.
/// </summary>
public static class ApplicationContracts
{
    private static readonly ConcurrentDictionary<string, ClientAppId> ByName = new(StringComparer.OrdinalIgnoreCase)
    {
        ["DTMOrchestrator"] = new ClientAppId("{5f540a60-11bb-4db9-9246-14bb346f1ad2}"),
    };

    public static ClientAppId ApplicationGuid(string applicationName)
    {
        ArgumentNullException.ThrowIfNull(applicationName);
        return ByName.GetOrAdd(applicationName, name =>
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes("ClientApplication:" + name.ToUpperInvariant()));
            return new ClientAppId(new Guid(hash.AsSpan(0, 16)).ToString("B"));
        });
    }

    /// <summary>
    /// The name of an application id that <see cref="ApplicationGuid"/> has handed out, else null.
    /// </summary>
    public static string ApplicationName(ClientAppId appId) => ByName.FirstOrDefault(e => e.Value == appId).Key;
}
