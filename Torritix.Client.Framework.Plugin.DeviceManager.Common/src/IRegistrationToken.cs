using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Torritix.Client.Framework.Plugin.DeviceManager.Common
{
    /// <summary>
    /// Registration token: tenant, agent and service tag identity, a lifetime, and signer details
    /// used by Create, Validate and GetAuthHeader.
    /// </summary>
    public interface IRegistrationToken
    {
        string TenantId { get; set; }

        string AgentId { get; set; }

        string ServiceTag { get; set; }

        int DeviceValidations { get; set; }

        TimeSpan LifeTime { get; set; }

        /// <summary>
        /// Signer, chain and algorithm are nullable, so they may be unset on a token that has not
        /// been signed.
        /// </summary>
        X509Certificate2? Signer { get; set; }

        IEnumerable<string>? SignerChain { get; set; }

        string? SignatureAlgorithm { get; set; }

        string? AuthenticationSource { get; set; }

        /// <summary>
        /// Checks whether the  token is still valid
        /// </summary>
        /// <param name="range">optional time range for expiration</param>
        /// <returns>true if valid</returns>
        bool IsValid(TimeSpan? range = null);

        /// <summary>
        /// Create and Validate both take a useEnhanced flag.
        /// </summary>
        void Create(bool useEnhanced, TimeSpan timeOffset);

        /// <summary>
        /// Gets the authentication header string for verification
        /// </summary>
        /// <returns>the authenticaion header for use when talking to a cloud service</returns>
        string GetAuthHeader();

        // Validate the token
        bool Validate(X509Certificate2? signerPublic, bool useEnhanced);
    }
}
