using System.Security.Cryptography;

namespace ClusterHost
{
    /// <summary>
    /// Names one machine-level key: its SSH key type, its size and the key container that holds it.
    /// </summary>
    internal class KeyDescriptor
    {
        public string Type { get; }
        public int Bits { get; }
        public string ContainerName { get; }

        public KeyDescriptor(string type, int bits, string containerName)
        {
            Type = type;
            Bits = bits;
            ContainerName = containerName;
        }

        /// <summary>
        /// The machine key store container of this key; opening it creates the key when it does not exist.
        /// </summary>
        public CspParameters GetCspParameters()
        {
            return new CspParameters
            {
                KeyContainerName = ContainerName,
                Flags = CspProviderFlags.UseMachineKeyStore,
            };
        }

        /// <summary>
        /// Where the keys are files rather than key containers: where there is no machine key store
        /// (CSP is Windows-only), the machine's application data; a test sets a folder of its own.
        /// Each file is named after its container and holds the key as a CSP blob.
        /// </summary>
        public static string FileFolder { get; set; } = OperatingSystem.IsWindows() ? null : Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SeamlessKVM", "MachineKeys");

        private string ContainerFile => Path.Combine(FileFolder, ContainerName);

        /// <summary>Opens the container, creating the key when it does not exist.</summary>
        public RSACryptoServiceProvider Open()
        {
            if (FileFolder == null) return new RSACryptoServiceProvider(Bits, GetCspParameters());

            var rsa = new RSACryptoServiceProvider(Bits);
            if (File.Exists(ContainerFile))
            {
                rsa.ImportCspBlob(File.ReadAllBytes(ContainerFile));
            }
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ContainerFile));
                File.WriteAllBytes(ContainerFile, rsa.ExportCspBlob(true));
            }

            return rsa;
        }

        /// <summary>Removes the container and its key.</summary>
        public void Delete()
        {
            if (FileFolder != null)
            {
                File.Delete(ContainerFile);
                return;
            }

            // With PersistKeyInCsp false, Clear() removes the container from the CSP instead of only
            // releasing the handle.
            using (var rsa = new RSACryptoServiceProvider(Bits, GetCspParameters()) { PersistKeyInCsp = false })
            {
                rsa.Clear();
            }
        }
    }
}
