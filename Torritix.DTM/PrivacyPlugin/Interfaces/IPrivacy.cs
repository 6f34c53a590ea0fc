using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;

namespace Torritix.DTM.PrivacyPlugin.Interfaces;

/// <summary>
/// Takes the personal data out of a transmission data unit before it leaves the machine.
/// </summary>
public interface IPrivacy : IAgentPlugin, IFrameworkPlugin
{
    /// <summary>
    /// Masks the user names and hashes the identifying fields.
    /// </summary>
    Task<TransmissionDataUnit> AnonymizeAsync(TransmissionDataUnit transmissionDataUnit);

    /// <summary>
    /// Masks the user names only.
    /// </summary>
    Task<TransmissionDataUnit> MaskAsync(TransmissionDataUnit tdu);
}
