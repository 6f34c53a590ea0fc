namespace Torritix.Client.Framework.Security.Interfaces;

/// <summary>
/// The file system, behind an interface so that callers can be handed another.
/// </summary>
public interface IFilesystem
{
    bool DirectoryExists(string path);

    void DirectoryCreate(string path);

    bool FileExists(string path);

    void FileDelete(string path);

    IFileStream FileStreamCreate(string path, FileMode mode, FileAccess access, FileShare share);
}

/// <summary>
/// A stream opened through <see cref="IFilesystem"/>.
/// </summary>
public interface IFileStream : IDisposable
{
    Stream Stream { get; }

    void Write(byte[] buffer, int offset, int count);
}

/// <summary>
/// A file held open so that others can't change it while it is locked.
/// </summary>
public interface IFileLock : IDisposable
{
    string FilePath { get; }

    bool Locked { get; }

    /// <summary>
    /// The locked file, readable from the start.
    /// </summary>
    Stream Stream { get; }

    void Unlock();
}
