using Torritix.TechHub.Sdk.Common.Utilities.Helpers;

namespace Torritix.TechHub.Common;

/// <summary>
/// The agent's own folders, under the data folder that holds the <see cref="PersistentStore"/>.
/// </summary>
public static class KnownFolders
{
    /// <summary>
    /// Where the plugins keep their caches and databases.
    /// </summary>
    public static string Database => Path.Combine(Path.GetDirectoryName(PersistentStore.DefaultPath), "Database");
}
