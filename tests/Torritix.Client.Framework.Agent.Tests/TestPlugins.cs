using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;

namespace Torritix.Client.Framework.Agent.Tests;

/// <summary>
/// Plugins of this test assembly, which the agent loads by its file name.
/// </summary>
public static class StartLog
{
    public static readonly List<string> Started = new();
}

[Plugin("{6E1F2B4C-0D0B-4C33-9A51-1F2A3B4C5D01}", "Needed")]
public class NeededPlugin : BaseAgentPlugin
{
    public NeededPlugin(IAgent agent) : base(agent, "Needed") { }

    protected override void OnPluginStarting() => StartLog.Started.Add(nameof(NeededPlugin));
}

[Plugin("{6E1F2B4C-0D0B-4C33-9A51-1F2A3B4C5D02}", "Dependent")]
[PluginRequires(Id = "{6E1F2B4C-0D0B-4C33-9A51-1F2A3B4C5D01}")]
public class DependentPlugin : BaseAgentPlugin
{
    public DependentPlugin(IAgent agent) : base(agent, "Dependent") { }

    protected override void OnPluginStarting() => StartLog.Started.Add(nameof(DependentPlugin));
}

[Plugin("{6E1F2B4C-0D0B-4C33-9A51-1F2A3B4C5D03}", "Orphan")]
[PluginRequires(Id = "{6E1F2B4C-0D0B-4C33-9A51-1F2A3B4C5DFF}", Version = "1.0")]
public class OrphanPlugin : BaseAgentPlugin
{
    public OrphanPlugin(IAgent agent) : base(agent, "Orphan") { }

    protected override void OnPluginStarting() => StartLog.Started.Add(nameof(OrphanPlugin));
}
