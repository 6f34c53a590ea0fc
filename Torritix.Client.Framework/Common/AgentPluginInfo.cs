namespace Torritix.Client.Framework.Common;

/// <summary>
/// What a plugin tells the plugin manager about itself.
/// </summary>
public class AgentPluginInfo
{
    public string PluginName { get; set; }

    public Guid PluginGuid { get; set; }

    public string PluginVersion { get; set; }

    public string PluginApiVersion { get; set; }

    public string PluginDescription { get; set; }

    public string PluginState { get; set; }

    public bool PluginEnabled { get; set; }
}
