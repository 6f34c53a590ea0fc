using SeamlessKVM.FileTransfer;
using Xunit;

namespace SeamlessKVM.Tests;

public class SshDownloadServerTests
{
    /// <summary>A new offer replaces the white list: a file offered before it can no longer be fetched.</summary>
    [Fact]
    public void A_new_offer_replaces_the_files_offered_before()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var first = Path.Combine(folder, "first.txt");
        var second = Path.Combine(folder, "second.txt");
        File.WriteAllText(first, "1");
        File.WriteAllText(second, "2");
        var server = new SshDownloadServer();

        server.SetWhiteListPaths(new List<FileItem> { FileItem.GetByPath(first) });
        server.SetWhiteListPaths(new List<FileItem> { FileItem.GetByPath(second) });

        Assert.True(server.IsInWhiteListPaths(second, out _));
        Assert.False(server.IsInWhiteListPaths(first, out _));
        Directory.Delete(folder, true);
    }
}
