using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.PluginSource;
using Torritix.Client.Framework.Interfaces;

namespace Torritix.Client.Framework.Agent;

/// <summary>
/// The assemblies in one folder that match a file pattern ("folder/Torritix.*.dll").
/// </summary>
internal sealed class WildcardPluginSource : PluginSource<IAgentPlugin>
{
    private readonly string _wildcard;

    public WildcardPluginSource(ILog log, string wildcard)
        : base(log, typeof(IAgentPlugin))
    {
        _wildcard = wildcard;
    }

    protected override IEnumerable<FileInfo> GetAssemblies()
    {
        var folder = new DirectoryInfo(Path.GetDirectoryName(_wildcard) ?? Directory.GetCurrentDirectory());
        return folder.Exists ? folder.GetFiles(Path.GetFileName(_wildcard)) : Enumerable.Empty<FileInfo>();
    }
}
