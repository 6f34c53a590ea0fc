/*
 * Adds a user-guide item to the gear menu when the plugin is constructed. When the item is
 * invoked, it raises a console event and opens a guide URL through the shell. The log is created
 * before the item is added, because the menu-building step writes to it. The item's menu position
 * comes from a machine registry value under the product key.
 */
using CommunityToolkit.Mvvm.Input;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.UX.WPF;
using NGA.ThickClient.Interfaces;
using System.Diagnostics;
using nga = NGA.Resources;

namespace NGA.ThickClient.UserGuidesPlugin
{
    [Plugin("{A49769CA-4FCC-46FD-A94C-1AA3B3DB2C97}",
         "User Guides page plugin",
         Version = "1.0",
         Category = Category.Framework)]
    [Descriptor(
         Description = "MyTorritix User Guides page")]
    [Publisher(
         Name = "MyTorritix",
         Support = "Contact DCF Team")]
    public class UserGuidesPlugin : IThickClientPlugin
    {
        private const string PluginId = "{A49769CA-4FCC-46FD-A94C-1AA3B3DB2C97}";
        private const string PluginName = "User Guides page plugin";
        private const string PluginVersion = "1.0";
        private const string TileDetailText = "MyTorritix User Guides page";
        private const string AutomationId = "UserGuideMenuItemId";
        private const string UserGuidePosition = "UserGuidePosition";
        /// <summary>
        /// Default value passed to the registry lookup for the menu position.
        /// </summary>
        private const int UserGuidePositionValue = 1;
        private const string UserGuidesPageButtonClickedEventId = "0D0C3378-0DE8-43A4-97A0-7DA3D7381519";

        private readonly IConsole _console;
        private readonly ILog _log;
        private readonly IRegistryLocalMachine _registryWrapper = RegistryWrapper.LocalMachine;

        public UserGuidesPlugin(IConsole console, IGearMenu gearMenu)
        {
            _console = console;
            _log = console.CreateLog("UserGuides");
            _log.Info("UserGuidesPlugin - Constructed");
            AddUserGuideMenuItem(gearMenu);
        }

        private void AddUserGuideMenuItem(IGearMenu gearMenu)
        {
            _log.Trace("UserGuidesPlugin - Creating Gear Menu Item");
            // The returned integer decides where the item is inserted when it is added to the gear
            // menu.
            var userGuidePosition = ((IRegistryWrapper)_registryWrapper).GetRegKeyInt(_console.ProductRegKey, UserGuidePosition, UserGuidePositionValue);

            var mainContent_grd_menuitemUG = new GearMenuItem(nga.Resources.UserGuide_GearMenuItem, new RelayCommand(OpenUrl), AutomationId);
            _log.Trace("UserGuidesPlugin Gear Item Created - " + mainContent_grd_menuitemUG.Header);

            gearMenu.AddGearMenuItem(mainContent_grd_menuitemUG, userGuidePosition);
        }

        private void OpenUrl()
        {
            _log.Trace("UserGuidesPlugin OpenUrl triggered.");
            // Raised before the URL is opened, so the event fires even if starting the process
            // fails.
            _console.RaiseEvent(UserGuidesPageButtonClickedEventId, this, EventManagerArgs.Empty);

            // If there is no LocalizationManager instance, no ResourceManager, or a null lookup
            // result, the URL falls back to the compiled resource string.
            var urlValue = LocalizationManager.Instance?.ResourceManager?.GetString("UserGuideUrl") ?? nga.Resources.UserGuideUrl;
            // UseShellExecute hands the URL to the shell's default handler instead of trying to
            // run it as an executable.
            Process.Start(new ProcessStartInfo { FileName = urlValue, UseShellExecute = true });
        }
    }
}
