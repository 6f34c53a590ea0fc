namespace Torritix.TechHub.Common.PluginInterfaces;

/// <summary>
/// The plugin that keeps files of collected items in secure storage.
/// </summary>
public interface ISecureFileStorePlugin
{
}
