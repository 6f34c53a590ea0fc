namespace Torritix.UnifiedAgent.Common;

/// <summary>
/// What an agent program tells the agent: who it is, which plugins it loads and how it runs.
/// </summary>
public class UnifiedAgentConfig
{
    public UnifiedAgentConfig(Guid uniqueAgentGuid, Guid userProcessMutexGuid)
    {
        UniqueAgentGuid = uniqueAgentGuid;
        UserProcessMutexGuid = userProcessMutexGuid;
    }

    public Guid UniqueAgentGuid { get; }

    /// <summary>
    /// Names the mutex that keeps a second agent of this kind from running at once.
    /// </summary>
    public Guid UserProcessMutexGuid { get; set; }

    public string CompanyName { get; set; }

    public string ProductName { get; set; }

    public string ProductVersion { get; set; }

    public string ServiceName { get; set; }

    /// <summary>
    /// File patterns of the plugin assemblies, relative to the agent's folder (for example "Torritix.*.dll").
    /// </summary>
    public string[] PluginWildcards { get; set; }

    /// <summary>
    /// SHA-1 thumbprints of the certificates that plugin assemblies must be signed with. Where
    /// set, an assembly signed otherwise, or not at all, is not loaded.
    /// </summary>
    public byte[][] ValidCertificateHashes { get; set; }

    /// <summary>
    /// Whether the agent may run without administrator rights.
    /// </summary>
    public bool AllowUnelevatedExecution { get; set; }

    /// <summary>
    /// Whether one agent of this kind may run in each session; otherwise one on the machine.
    /// </summary>
    public bool MultiSessionAgent { get; set; }

    /// <summary>
    /// GUIDs of the plugins whose published interfaces the agent offers to other processes.
    /// </summary>
    public List<Guid> PluginsToPublish { get; set; }

    /// <summary>
    /// Prefix of the agent's log names.
    /// </summary>
    public string LogPrefixName { get; set; }
}
