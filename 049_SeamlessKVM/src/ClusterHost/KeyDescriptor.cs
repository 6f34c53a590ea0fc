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
        public CspParameters A()
        {
            return new CspParameters
            {
                KeyContainerName = ContainerName,
                Flags = CspProviderFlags.UseMachineKeyStore,
            };
        }
    }
}
