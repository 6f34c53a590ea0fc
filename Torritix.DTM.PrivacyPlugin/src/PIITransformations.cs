using System.Security.Cryptography;
using System.Text;

namespace Torritix.DTM.PrivacyPlugin
{
    /// <summary>
    /// The kinds of transformation applied to personal data.
    /// </summary>
    public enum PIITransformationType
    {
        /// <summary>
        /// A keyed hash: the same value always gives the same text, which can't be turned back.
        /// </summary>
        OneWay
    }

    /// <summary>
    /// Transforms personal data with a key derived from the agent's company and service names, so that values hashed
    /// by one agent can be correlated with each other but not with those of another product.
    /// </summary>
    public class PIITransformations
    {
        private readonly bool _enabled;
        private readonly byte[] _key;

        private PIITransformations(bool enabled, string companyName, string serviceName)
        {
            _enabled = enabled;
            _key = SHA256.HashData(Encoding.UTF8.GetBytes($"{companyName}|{serviceName}"));
        }

        /// <summary>
        /// Creates the transformations; when not enabled, every transformation returns an empty string.
        /// </summary>
        public static PIITransformations InitInstance(bool enabled, string companyName, string serviceName)
            => new PIITransformations(enabled, companyName ?? string.Empty, serviceName ?? string.Empty);

        public string ApplyTransformation(PIITransformationType transformationType, string data)
        {
            if (!_enabled || data == null)
            {
                return string.Empty;
            }

            return transformationType switch
            {
                PIITransformationType.OneWay => Convert.ToHexString(HMACSHA256.HashData(_key, Encoding.UTF8.GetBytes(data))).ToLowerInvariant(),
                _ => string.Empty
            };
        }
    }

    /// <summary>
    /// Name-based GUIDs (RFC 4122 version 5, SHA-1): the same namespace and name always give the same GUID.
    /// </summary>
    public static class DeterministicGuid
    {
        public static Guid Create(Guid namespaceId, string name)
        {
            byte[] namespaceBytes = namespaceId.ToByteArray(bigEndian: true);
            byte[] nameBytes = Encoding.UTF8.GetBytes(name ?? string.Empty);
            byte[] hash = SHA1.HashData([.. namespaceBytes, .. nameBytes]);
            byte[] guid = hash[..16];
            guid[6] = (byte)((guid[6] & 0x0F) | 0x50);
            guid[8] = (byte)((guid[8] & 0x3F) | 0x80);
            return new Guid(guid, bigEndian: true);
        }
    }
}
