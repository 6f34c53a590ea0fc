namespace Torritix.Client.Framework.Common;

/// <summary>
/// A plugin that must be loaded before this one starts. Without AllowDynamicResolving the agent
/// refuses this plugin when the required one is absent; with it, the plugin starts anyway and
/// finds the other later (PluginsStarted).
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public class PluginRequiresAttribute : Attribute
{
    public string Id { get; set; }

    public string Version { get; set; }

    public bool AllowDynamicResolving { get; set; }
}
