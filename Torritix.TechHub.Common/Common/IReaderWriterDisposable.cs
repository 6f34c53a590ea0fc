namespace Torritix.TechHub.Common;

/// <summary>
/// A held lock of a <see cref="KeyedReaderWriterLock{TKey}"/>; disposing it releases the lock.
/// </summary>
public interface IReaderWriterDisposable : IDisposable
{
    ValueTask UpgradeAsync(CancellationToken ct);

    ValueTask UpgradeAsync(TimeSpan timeout, CancellationToken ct);

    bool IsUpgradeable();
}
