using Torritix.Client.Framework.Plugin.Communication.Interfaces;

namespace Torritix.Client.Framework.Plugin.Communication;

public class ServerInfo : IServerInfo
{
    public string ServerUrl { get; set; }
}
