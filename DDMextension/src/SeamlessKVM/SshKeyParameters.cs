/*
 * Holds the settings for a key in a CryptoAPI key container (type name, bit size, container name
 * and store choice) and turns them into CspParameters for the CSP-based .NET crypto classes.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using DorreTia.Communication;
using SeamlessKVM;
using SeamlessKVM.Common.Proto;
namespace DDMextension.SeamlessKVM
{
    internal class SshKeyParameters
    {
        public string Type { get; }
        public int Bits { get; }
        public string ContainerName { get; }
        public bool MachineKeyStore { get; }

        /// <summary>
        /// MachineKeyStore defaults to false with this overload.
        /// </summary>
        public SshKeyParameters(string type, int bits, string containerName)
        {
            this.Type = type;
            this.Bits = bits;
            this.ContainerName = containerName;
            this.MachineKeyStore = false;
        }

        public SshKeyParameters(string type, int bits, string containerName, bool machineKeyStore)
        {
            this.Type = type;
            this.Bits = bits;
            this.ContainerName = containerName;
            this.MachineKeyStore = machineKeyStore;
        }

        /// <summary>
        /// The container name is always set; a type containing rsa in any letter case sets
        /// ProviderType to 1, and other types keep the CspParameters default. MachineKeyStore adds
        /// UseMachineKeyStore; without it the user key store is used.
        /// </summary>
        public CspParameters ToCspParameters() {
            CspParameters cp = new() { 
                KeyContainerName = ContainerName
            };

            if (Type.Contains("rsa", StringComparison.OrdinalIgnoreCase)) {
                cp.ProviderType = 1;
            }

            if (MachineKeyStore) {
                cp.Flags |= CspProviderFlags.UseMachineKeyStore;
            }

            return cp;
        }
    }
}
