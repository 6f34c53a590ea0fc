/*
 * Carries the settings the remote handlers read: target endpoint, setup type, and resume cluster
 * id and timestamp; the constructor leaves EndPoint null and Setup Invalid until a caller assigns
 * them.
 */
using System.Net;

namespace SeamlessKVM.Net.Connect;

public class RemoteConnectorOptions
{
    public IPEndPoint EndPoint {get; set;}
    public string ResumeClusterId { get; set; } = string.Empty;
    public bool IsResume { get; set; } = false;
    public Common.Proto.SetupType Setup  {get; set;}
    public bool KnownHostOnly { get; set; }
    public long ResumeClusterTimestamp { get; set; } = 0;

    public RemoteConnectorOptions()
    {
        EndPoint = null;
        Setup = Common.Proto.SetupType.Invalid;
        KnownHostOnly = false;
        ResumeClusterId = string.Empty;
    }
}
