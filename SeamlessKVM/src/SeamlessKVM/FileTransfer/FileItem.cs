/*
 * Builds a FileItem for an existing file or directory path, or logs and returns null when the path
 * is neither.
 */
using System.IO;
using App.Kvm;

namespace SeamlessKVM.FileTransfer
{
    public class FileItem
    {
        public string Name = string.Empty;
        public string Path = string.Empty;
        public bool isDirectory = false;

        public static FileItem GetByPath(string path)
        {
            FileItem item = new FileItem();
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                SKvmLogger.Error("Unable to access file when create drag info, path=" + path);
                return null;
            }

            // GetFileName takes the last path component, so a path ending in a separator yields an
            // empty Name.
            item.Name = System.IO.Path.GetFileName(path);
            item.Path = path;
            item.isDirectory = Directory.Exists(path);
            return item;
        }
    }
}
