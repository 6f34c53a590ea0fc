using Microsoft.Extensions.Logging;
using PelneVio.Common;
using Xunit;

namespace PelneVio.Common.Tests;

public class FileLoggerTests
{
    private static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "pelnevio-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void Provider_WritesEnabledLevelsToTheLogFile()
    {
        string dir = NewFolder();
        using (ILoggerFactory factory = LoggerFactory.Create(b => b.AddProvider(new FileLoggerProvider(Path.Combine(dir, "DPeMSDK.00.log")))))
        {
            ILogger logger = factory.CreateLogger("test");
            logger.LogWarning("disk {Name} low", "C");
            logger.LogTrace("not written");
        }
        string text = File.ReadAllText(Path.Combine(dir, "DPeMSDK.00.log"));
        Assert.Contains("disk C low", text);
        Assert.Contains("Warning", text);
        Assert.DoesNotContain("not written", text);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Logger_RotatesToTheNextFileWhenTheCurrentOneIsFull()
    {
        string dir = NewFolder();
        File.WriteAllBytes(Path.Combine(dir, "DPeMSDK.00.log"), new byte[4 * 1024 * 1024 + 1]);
        var logger = new FileLogger("test", Path.Combine(dir, "DPeMSDK.00.log"));
        logger.LogError("after rotation");
        Assert.Contains("after rotation", File.ReadAllText(Path.Combine(dir, "DPeMSDK.01.log")));
        Directory.Delete(dir, true);
    }
}
