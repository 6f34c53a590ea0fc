using System.IO;

namespace ShareMouseUtility
{
    /// <summary>
    /// File and folder helpers that tolerate missing targets.
    /// </summary>
    public static class FileHelper
    {
        public static void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>Creates the folder that holds filePath when it does not exist.</summary>
        public static void CheckDirectoryOrCreate(string filePath)
        {
            var folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
        }

        public static void CreateIfNotExists(string folder)
        {
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>Moves source to dest when source exists; overwrite replaces an existing dest.</summary>
        public static void MoveFile(string source, string dest, bool overwrite)
        {
            if (File.Exists(source))
                File.Move(source, dest, overwrite);
        }

        public static FileStream OpenForWrite(string path)
        {
            CheckDirectoryOrCreate(path);
            return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
        }
    }
}
