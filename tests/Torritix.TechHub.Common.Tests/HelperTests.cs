using Torritix.TechHub.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Helpers;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;
using Xunit;

namespace Torritix.TechHub.Common.Tests;

public class HelperTests
{
    private static readonly IDtpLog Log = DtpLog.Create("tests");

    [Fact]
    public async Task A_writer_waits_while_a_reader_holds_its_key()
    {
        using var locks = new KeyedReaderWriterLock<string>(Log);
        var reader = await locks.AcquireReaderAsync("a", CancellationToken.None);

        var writer = locks.AcquireWriterAsync("a", CancellationToken.None).AsTask();
        using (await locks.AcquireWriterAsync("b", CancellationToken.None))
        {
            await Task.Delay(100);
            Assert.False(writer.IsCompleted);
        }

        reader.Dispose();
        (await writer.WaitAsync(TimeSpan.FromSeconds(5))).Dispose();
    }

    [Fact]
    public void A_stored_time_older_than_the_window_is_clamped_to_its_start()
    {
        var path = Path.Combine(Path.GetTempPath(), $"store-{Guid.NewGuid()}.json");
        try
        {
            var store = new DateTimePersistentStore(Log, new PersistentStore(Log, path));
            var recent = DateTime.UtcNow.AddDays(-2);
            store.SetTimeInfo("old", DateTime.UtcNow.AddDays(-10));
            store.SetTimeInfo("recent", recent);

            var clamped = store.GetTimeInfoAndNormalizeDate("old");

            Assert.InRange(clamped, DateTime.UtcNow.AddDays(-7).AddMinutes(-1), DateTime.UtcNow.AddDays(-7).AddMinutes(1));
            Assert.Equal(recent, store.GetTimeInfoAndNormalizeDate("recent").ToUniversalTime());
            Assert.Equal(DateTime.MinValue, store.GetTimeInfo("missing"));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
