using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common.Attributes;

namespace Torritix.DTM.Pipeline.Tests;

/// <summary>
/// The configuration manager as the agent creates it, with its two registry reads (the device manager's presence and
/// the flag overrides) answered as on a machine that has neither, since the registry can't be read here.
/// </summary>
[DtpPlugin("{5B615E53-F9E3-4357-B08B-3A68CFC705B2}", "Configuration Manager Plugin", "Plugin to handle configuration requests.")]
public class LinuxConfigurationManager(IAgent agent) : Torritix.DTM.ConfigurationManager.ConfigurationManager(agent, null, null)
{
    internal override bool RetrieveClientDeviceManagerEnabled() => false;

    internal override bool? CheckForRegistryOverride(string key) => null;
}
