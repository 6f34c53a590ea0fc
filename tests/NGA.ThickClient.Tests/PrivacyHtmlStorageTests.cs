using System.Text;
using NGA.ThickClient.PreferencesPlugin;
using Torritix.Client.Framework.Common.Exceptions;
using Xunit;

namespace NGA.ThickClient.Tests;

public sealed class PrivacyHtmlStorageTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("nga-privacy-").FullName;

    public void Dispose() => Directory.Delete(_root, true);

    [Fact]
    public void Write_StoresAndLocksThePrivacyNotice_CleanupRemovesIt()
    {
        string dataDirectory = Path.Combine(_root, "data");
        using var storage = new PrivacyHtmlStorage();

        string path = storage.Write(dataDirectory);

        Assert.Equal(Path.Combine(dataDirectory, "Privacy.html"), path);
        Assert.Equal(NGA.Resources.Resources.PrivacyHTML, File.ReadAllText(path, Encoding.UTF8));
        Assert.True(storage.Locked);
        storage.Cleanup();
        Assert.False(File.Exists(path));
    }

    [Fact]
    public void Write_RefusesADirectoryReachedThroughALink()
    {
        string target = Directory.CreateDirectory(Path.Combine(_root, "target")).FullName;
        string link = Path.Combine(_root, "link");
        Directory.CreateSymbolicLink(link, target);
        using var storage = new PrivacyHtmlStorage();

        Assert.Throws<RedirectionDetectionException>(() => storage.Write(link));
        Assert.False(storage.Locked);
        Assert.Empty(Directory.GetFiles(target));
    }
}
