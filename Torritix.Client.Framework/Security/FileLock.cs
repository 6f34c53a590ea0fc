using Torritix.Client.Framework.Common.Exceptions;
using Torritix.Client.Framework.Security.Interfaces;

namespace Torritix.Client.Framework.Security;

/// <summary>
/// How a path is checked before it is locked.
/// </summary>
public enum PathCheckOption
{
    /// <summary>Refuse a path that a link redirects.</summary>
    Default = 0,
    /// <summary>Lock without checking.</summary>
    None,
}

/// <summary>
/// Access and sharing of a locked file; the default shares reading only.
/// </summary>
public class FileLockOptions
{
    public FileLockOptions(FileAccess access, FileShare share)
    {
        Access = access;
        Share = share;
    }

    public FileAccess Access { get; }

    public FileShare Share { get; }
}

/// <summary>
/// Holds a file open, so that no other process can write, replace or delete it until it is unlocked.
/// </summary>
public class FileLock : IFileLock
{
    private FileStream _stream;

    public FileLock(string filePath)
        : this(filePath, PathCheckOption.Default, true, new FileLockOptions(FileAccess.Read, FileShare.Read))
    {
    }

    /// <param name="mustExist">true: the file must exist; false: it is created when absent.</param>
    public FileLock(string filePath, PathCheckOption pathCheckOption, bool mustExist, FileLockOptions options)
    {
        ArgumentNullException.ThrowIfNull(filePath);
        options ??= new FileLockOptions(FileAccess.Read, FileShare.Read);
        if (pathCheckOption == PathCheckOption.Default)
        {
            PathRedirectionReturn redirection = PathHelper.CheckPathRedirection(filePath);
            if (redirection != PathRedirectionReturn.OK && redirection != PathRedirectionReturn.F_NONEXISTENT)
            {
                throw new RedirectionDetectionException($"Redirection detected along the path {filePath}: {redirection}");
            }
        }

        FilePath = filePath;
        _stream = new FileStream(filePath, mustExist ? FileMode.Open : FileMode.OpenOrCreate, options.Access, options.Share);
    }

    public string FilePath { get; }

    public bool Locked => _stream != null;

    public Stream Stream
    {
        get
        {
            ObjectDisposedException.ThrowIf(_stream == null, this);
            _stream.Position = 0;
            return _stream;
        }
    }

    public void Unlock()
    {
        _stream?.Dispose();
        _stream = null;
    }

    public void Dispose()
    {
        Unlock();
        GC.SuppressFinalize(this);
    }
}
