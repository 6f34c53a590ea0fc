/*
 * Adds a gear-menu item that opens the product registration web page. The constructor gets the
 * console and gear menu, creates a log, then registers the item at a position read from the
 * registry under the console's product key. Clicking the item runs OpenUrl, which prefers a
 * localized URL and otherwise uses the built-in resource string.
 */
using System;
using System.Diagnostics;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.UX.WPF;
using CommunityToolkit.Mvvm.Input;
using NGA.ThickClient.Interfaces;
using NGA.Resources;

namespace NGA.ThickClient.ProductRegistrationPlugin
{
    [Plugin(PluginId, PluginName, Version = PluginVersion, Category = Category.UX)]
    [Descriptor(Description = TileDetailText)]
    [Publisher(Name = "MyTorritix Product Registration", Support = "Contact DCF Team")]
    public class ProductRegistrationPlugin : IThickClientPlugin, IConsolePlugin
    {
        // --- Constants ---
        private const string PluginId = "{223910c4-71ca-4dec-6d73-bee8bd1b2279}";
        private const string PluginName = "Product Registration page plugin";
        private const string PluginVersion = "1.0";
        private const string TileDetailText = "MyTorritix Product Registration page";
        private const string AutomationId = "ProductRegistrationMenuItemId";
        private const string ProductRegistrationPosition = "ProductRegistrationPosition";
        private const int ProductRegistrationPositionValue = 2;

        private readonly ILog _log;
        private readonly IConsole _console;
        /// <summary>
        /// Local-machine registry access, used only to look up the menu position.
        /// </summary>
        private readonly IRegistryLocalMachine _registryWrapper = RegistryWrapper.LocalMachine;

        public ProductRegistrationPlugin(IConsole console, IGearMenu gearMenu)
        {
            this._console = console;
            // The log must be created before AddProductRegistrationMenuItem runs, because that
            // method traces through it.
            _log = _console.CreateLog("PRODUCTREG");

            _log.Info("ProductRegistrationPlugin - Constructed");

            AddProductRegistrationMenuItem(gearMenu);
        }

        private void AddProductRegistrationMenuItem(IGearMenu gearMenu)
        {
            _log.Trace("AddProductRegistrationMenuItem - Creating Gear Menu Item");

            // ProductRegistrationPositionValue (2) is passed as the default, so a registry value
            // can move the item without a rebuild.
            int productRegistrationItemPosition = _registryWrapper.GetRegKeyInt(_console.ProductRegKey, ProductRegistrationPosition, ProductRegistrationPositionValue);


            var productRegistrationItem = new GearMenuItem(
                NGA.Resources.Resources.ProductRegistration_GearMenuItem,
                new RelayCommand(OpenUrl),
                AutomationId);

            _log.Trace($"ProductRegistrationPlugin Gear Item Created - {productRegistrationItem.Header}");

            gearMenu.AddGearMenuItem(productRegistrationItem, productRegistrationItemPosition);
        }

        private void OpenUrl()
        {
            _log.Trace("ProductRegistrationPlugin OpenUrl triggered.");
            // If the localization manager, its resource manager or the key is missing, the null
            // checks fall through to the built-in resource URL.
            string url = LocalizationManager.Instance?.ResourceManager?.GetString("Url_TorritixProductRegistration")
                         ?? NGA.Resources.Resources.Url_TorritixProductRegistration;
            // UseShellExecute lets a URL open in its registered handler, such as the default
            // browser, instead of being run as an executable.
            Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
        }
    }
}
