using System;
using System.IO;
using System.Text;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Exceptions;
using Torritix.Client.Framework.Security;
using Torritix.Client.Framework.Security.Interfaces;
using NGA.ThickClient.Interfaces;

namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// Manages the privacy HTML storage.
  /// </summary>
  public class PrivacyHtmlStorage : IPrivacyHtmlStorage
  {
    /// <summary>
    /// The privacy file name.
    /// </summary>
    private const string FileName = "Privacy.html";

    /// <summary>
    /// Privacy Html name.
    /// </summary>
    private const string PrivacyHtmlName = "PrivacyHTML";

    /// <summary>
    /// Indicates whether or not we are disposable.
    /// </summary>
    private bool _disposedValue;

    /// <summary>
    /// The file lock instance
    /// </summary>
    private IFileLock _fileLock;

    /// <summary>
    /// The filesystem instance
    /// </summary>
    private readonly IFilesystem _filesystem;

    /// <summary>
    /// Constructor
    /// </summary>
    public PrivacyHtmlStorage(IFilesystem filesystem = null)
    {
      // An injected filesystem lets tests replace file access. The delete and exists calls in
      // Write still go straight to System.IO.File.
      _filesystem = filesystem ?? Filesystem.Instance;
    }

    /// <summary>
    /// The location of the file after writing.
    /// </summary>
    public string FilePath { get; private set; }

    /// <summary>
    /// Returns <tt>true</tt> if the file is locked.
    /// </summary>
    public bool Locked => _fileLock != null && _fileLock.Locked;

    /// <summary>
    /// Writes the privacy HTML to the directory and locks the file.
    /// </summary>
    /// <param name="desiredPath">
    /// The directory in which to write the file.
    /// </param>
    /// <returns>
    /// The <see cref="FilePath"/>.
    /// </returns>
    /// <remarks>
    /// This also assigns the <see cref="FilePath"/> property.
    /// </remarks>
    public string Write(string desiredPath)
    {
      // Repeated calls while locked return the existing path and ignore desiredPath, even if it
      // differs.
      if (Locked && !string.IsNullOrWhiteSpace(FilePath))
      {
        return FilePath;
      }

      Microsoft.Requires.NotNullOrWhiteSpace(desiredPath, nameof(desiredPath));

      PathCheckErrorCodes dirValidationResult = PathHelper.ValidateDirectoryPath(desiredPath);
      if (dirValidationResult != PathCheckErrorCodes.NO_ERROR)
      {
        throw new ArgumentException($"{nameof(desiredPath)} is not a valid path. Received the following " +
                                    $"error code while validating: {dirValidationResult}",
          nameof(desiredPath));
      }

      if (!_filesystem.DirectoryExists(desiredPath))
      {
        _filesystem.DirectoryCreate(desiredPath);
      }

      // FilePath is assigned before the redirection check, so it holds the new path even when
      // Write throws below.
      FilePath = Path.Combine(desiredPath, FileName);

      // A link or junction on the path is refused before writing. A file that does not exist yet
      // is accepted, since the first write creates it.
      PathRedirectionReturn redirection = PathHelper.CheckPathRedirection(FilePath);
      switch (redirection)
      {
        case PathRedirectionReturn.OK:
        case PathRedirectionReturn.F_NONEXISTENT:
          {
            try
            {
              // An old file is removed first. FileShare.Read then lets other readers open the file
              // while it is being written, but not writers.
              if (File.Exists(FilePath))
              {
                File.Delete(FilePath);
              }

              using (IFileStream stream = _filesystem.FileStreamCreate(FilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
              {
                // The localized resource is preferred, with the built-in resource as fallback when
                // no localization manager or key exists. The text is written as UTF-8 with no byte
                // order mark.
                var content = NGA.ThickClient.Interfaces.LocalizationManager.Instance?.ResourceManager?.GetString(PrivacyHtmlName) ?? NGA.Resources.Resources.PrivacyHTML;
                byte[] fileData = Encoding.UTF8.GetBytes(content);
                stream.Write(fileData, 0, fileData.Length);
              }

              // The lock is taken only after the stream is closed, so the file is complete before
              // it becomes locked.
              _fileLock = new FileLock(FilePath);
            }
            catch (Exception ex)
            {
              // Every failure, including a failed write, is reported as a lock failure wrapped in
              // an IOException.
              throw new IOException($"Failed to lock file: '{FilePath}'", ex);
            }

            return FilePath;
          }
        default:
          {
            throw new RedirectionDetectionException($"Redirection detected along the path {FilePath}. " +
                                                    $"Received the following return code: {redirection}. Redirection is a potential security" + " risk. You will not be able to write anything until the redirection is mitigated and you restart your process.");
          }
      }
    }

    /// <summary>
    /// Cleans up the file lock and privacy HTML stored in the directory.
    /// </summary>
    public void Cleanup()
    {
      try
      {
        // If Write never succeeded, nothing is unlocked or deleted.
        if (_fileLock == null || string.IsNullOrWhiteSpace(FilePath))
        {
          return;
        }

        // The file is unlocked before deletion, since the lock would keep it from being deleted.
        _fileLock.Unlock();

        if (_filesystem.FileExists(FilePath))
        {
          _filesystem.FileDelete(FilePath);
        }
      }
      catch (Exception ex)
      {
        throw new IOException($"Failed to unlock file: '{FilePath}'", ex);
      }
    }

    /// <summary>
    /// Dispose.
    /// </summary>
    /// <param name="disposing">Indicates whether or not we should be disposing.</param>
    protected virtual void Dispose(bool disposing)
    {
      if (_disposedValue)
      {
        return;
      }

      if (disposing)
      {
        Cleanup();
        // Cleanup unlocks the file but does not release the lock object, so it is disposed here.
        _fileLock?.Dispose();
        _fileLock = null;
      }

      _disposedValue = true;
    }

    /// <summary>
    /// Implements <see cref="IDisposable"/>.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
