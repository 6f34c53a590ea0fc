namespace Torritix.Client.Framework.Security;

/// <summary>
/// Result of <see cref="PathHelper.ValidateDirectoryPath"/>.
/// </summary>
public enum PathCheckErrorCodes
{
    NO_ERROR = 0,
    EMPTY_PATH,
    INVALID_CHARACTERS,
    NOT_FULLY_QUALIFIED,
    NOT_A_DIRECTORY,
}

/// <summary>
/// Result of <see cref="PathHelper.CheckPathRedirection"/>.
/// </summary>
public enum PathRedirectionReturn
{
    /// <summary>The path exists and no part of it is a link.</summary>
    OK = 0,
    /// <summary>The file does not exist; no existing part of the path is a link.</summary>
    F_NONEXISTENT,
    /// <summary>A part of the path is a symbolic link, junction or other reparse point.</summary>
    REDIRECTED,
    INVALID_PATH,
}

/// <summary>
/// Checks of paths before files are written there.
/// </summary>
public static class PathHelper
{
    public static PathCheckErrorCodes ValidateDirectoryPath(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return PathCheckErrorCodes.EMPTY_PATH;
        }

        if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        {
            return PathCheckErrorCodes.INVALID_CHARACTERS;
        }

        if (!Path.IsPathFullyQualified(path))
        {
            return PathCheckErrorCodes.NOT_FULLY_QUALIFIED;
        }

        return File.Exists(path) ? PathCheckErrorCodes.NOT_A_DIRECTORY : PathCheckErrorCodes.NO_ERROR;
    }

    /// <summary>
    /// Walks the path from the file up to its root and reports the first part that redirects elsewhere.
    /// </summary>
    public static PathRedirectionReturn CheckPathRedirection(string path)
    {
        string fullPath;
        try
        {
            fullPath = Path.GetFullPath(path);
        }
        catch (Exception)
        {
            return PathRedirectionReturn.INVALID_PATH;
        }

        bool fileExists = File.Exists(fullPath) || Directory.Exists(fullPath);
        for (string current = fullPath; !string.IsNullOrEmpty(current); current = Path.GetDirectoryName(current))
        {
            FileSystemInfo info = Directory.Exists(current) ? new DirectoryInfo(current) : new FileInfo(current);
            if (info.Exists && (info.LinkTarget != null || info.Attributes.HasFlag(FileAttributes.ReparsePoint)))
            {
                return PathRedirectionReturn.REDIRECTED;
            }
        }

        return fileExists ? PathRedirectionReturn.OK : PathRedirectionReturn.F_NONEXISTENT;
    }
}
