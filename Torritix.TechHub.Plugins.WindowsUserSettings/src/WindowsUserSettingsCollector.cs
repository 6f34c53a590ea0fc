/*
 * Exposes the retriever's snapshot as a collection plugin: each collection call gathers fresh
 * settings, checks a requested item ID against the user's SID-based ID, and returns the data as a
 * one-item list.
 */
using System.Runtime.Versioning;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common;
using Torritix.TechHub.Datatypes;
using Torritix.TechHub.Sdk.Common.Identifiers;
using Torritix.TechHub.Common.Attributes;
using Torritix.TechHub.Common.Utilities.BaseClasses;
using Torritix.TechHub.Common.Utilities.UserSession;
using Torritix.TechHub.Plugins;
using static Torritix.TechHub.Common.Utilities.UserSession.UserSessionAttribute;

namespace Torritix.TechHub.Plugins;

[SupportedOSPlatform("windows")]
[DtpPlugin(Id, Name, Description)]
public class WindowsUserSettingsCollector : BaseCollectorPlugin
{
    private const string Id = "{538c05a7-415a-4a52-aaf9-bcfe656af39f}";
    private const string Name = "Windows User Settings Collector";
    private const string Description = "Collects Windows settings";
    private const string LogId = "WinSettingCol";

    private readonly IUserSettingsRetriever _retriever;

    public WindowsUserSettingsCollector(IAgent agent)
        : base(LogId)
    {
        // The retriever logs through the inherited _log.
        _retriever = new UserSettingsRetriever(_log);
    }

    [CollectionMethod]
    [UserSession(UserIdentity.ArbitraryInteractive)]
    public List<CollectionDatatypeItem<WindowsUserSettingsInfo>> CollectUserSettings(ItemId itemId, CancellationToken cancellationToken)
    {
        // The snapshot is gathered before the ID check, so a mismatched request still does a full
        // read and can still throw from it.
        var windowsUserSettings = _retriever.GetUserSetting();

        // A non-specific ID accepts this user's item; a specific one must equal the SID-based ID,
        // or the call throws.
        if (itemId.IsSpecific && itemId != windowsUserSettings.ItemId)
        {
            throw new ArgumentOutOfRangeException($"the item '{itemId}' does not exist");
        }

        return [new(windowsUserSettings.Data, windowsUserSettings.ItemId, windowsUserSettings.CollectionTime)];
    }
}
