using System.Collections.Generic;

namespace SeamlessKVM.FileTransfer;

public class DownloadRequest
{
    // default direction: source in host and destination in client
    
    public uint Id { get; set; }
    /// <summary>
    /// The address used to open the SSH connection.
    /// </summary>
    public string Host { get; set; }      // IP of source in start points
    // Paths: Host => Client
    public List<(string, string)> CopyPaths { get; set; }
    
    public DownloadRequest(uint id, string host)
    {
        Id = id;
        Host = host;
        CopyPaths = new List<(string, string)>();
    }
}
