using Torritix.Client.Framework.Security.Interfaces;

namespace Torritix.Client.Framework.Security;

/// <summary>
/// The machine's file system.
/// </summary>
public class Filesystem : IFilesystem
{
    public static readonly Filesystem Instance = new Filesystem();

    public bool DirectoryExists(string path) => Directory.Exists(path);

    public void DirectoryCreate(string path) => Directory.CreateDirectory(path);

    public bool FileExists(string path) => File.Exists(path);

    public void FileDelete(string path) => File.Delete(path);

    public IFileStream FileStreamCreate(string path, FileMode mode, FileAccess access, FileShare share)
        => new FileStreamWrapper(new FileStream(path, mode, access, share));

    private sealed class FileStreamWrapper : IFileStream
    {
        public FileStreamWrapper(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; }

        public void Write(byte[] buffer, int offset, int count) => Stream.Write(buffer, offset, count);

        public void Dispose() => Stream.Dispose();
    }
}
