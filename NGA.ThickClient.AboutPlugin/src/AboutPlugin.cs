/*
 * Adds an About entry to the gear menu when constructed. Clicking it raises a gear-clicked event
 * and asks the console to show this same plugin by its ID. On the first OnShown the plugin fills a
 * static service container, and AboutView takes its view model from that container. OnDeactivated
 * takes the view model back out of the container so the log-collector plugin can be told the page
 * has unloaded.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;

using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.Client.Framework.UX.WPF;
using NGA.ThickClient.Interfaces;
using System;

namespace NGA.ThickClient.AboutPlugin;

using Resources = NGA.Resources.Resources;

[Plugin(
    PluginIdString,
    PluginName,
    Version = PluginVersion,
    Category = Category.Popup
)]
[Descriptor(Description = TileDetailText)]
[Publisher(
    Name = "MyTorritix AboutPlugin",
    Support = "Contact DCF Team"
)]
[ExcludeFromCodeCoverage]
public class AboutPlugin : IConsoleTakeoverPagePlugin, IConsolePluginSupportsActivations, IThickClientPlugin
{

    /// <summary>
    /// The same ID is used in the Plugin attribute and in ShowPluginById, so the menu item always
    /// opens this plugin.
    /// </summary>
    private const string PluginIdString = "{0368DF6B-3C30-49F7-B601-001044C3218D}";
    private const string PluginName = "About View plugin";
    private const string PluginVersion = "1.0";
    private const string TileDetailText = "Display About page";
    private const string AutomationId = "AboutMenuItemId";
    private const string AboutPosition = "AboutPosition";
    /// <summary>
    /// Default menu position, used when the product registry key has no AboutPosition value.
    /// </summary>
    private const int AboutPositionValue = 3;
    private const string AboutViewGearText = "AboutView_Gear_Text";
    private const string ApplicationNameText = "ApplicationName";
    private const string GearClickedEventId = "BBF3B651-AB97-4AC3-8054-5E8E72500433";

    private readonly ILog _log;
    private readonly IConsole _console;
    private readonly string _applicationName;

    /// <summary>
    /// The flag is static, so the container is filled once per process, using the console and log
    /// of the first instance that is shown.
    /// </summary>
    private static bool _isConfigured = false;
    public string HeaderText { get; }

    public Type PageType { get { return typeof(AboutView); } }
    private readonly IRegistryLocalMachine _registryWrapper = RegistryWrapper.LocalMachine;

    public AboutPlugin(IConsole console, IGearMenu gearMenu)
    {
        _console = console;
        _log = console.CreateLog("ABOUT");
        _log.Info("AboutView - Constructed");
        _applicationName = LocalizationManager.Instance?.ResourceManager?.GetString(ApplicationNameText);
        // The localized format string, or the resource fallback, gets the application name at {0}.
        // If the name lookup returns null, string.Format puts an empty string there.
        HeaderText = string.Format(LocalizationManager.Instance?.ResourceManager?.GetString(AboutViewGearText) ?? Resources.AboutView_Gear_Text, _applicationName);
        AddAboutMenuItem(gearMenu, HeaderText);

    }

    private void AddAboutMenuItem(IGearMenu gearMenu, String headerText)
    {
        _log.Trace($"AddAboutMenuItem - Creating Gear Menu Item");
        // Reads the menu order from the AboutPosition value under the product registry key,
        // falling back to 3.
        var AboutOrder = _registryWrapper.GetRegKeyInt(_console.ProductRegKey, AboutPosition, AboutPositionValue);
        var about = new GearMenuItem(headerText, new RelayCommand(ShowAboutView), AutomationId);
        gearMenu.AddGearMenuItem(about, AboutOrder);
    }

    private void ShowAboutView()
    {
        _log.Info($"ShowAboutView - shown");
        // The event is raised before the page is shown, so listeners are notified even if showing
        // fails.
        _console.RaiseEvent(GearClickedEventId, this, EventManagerArgs.Empty);
        _console.ShowPluginById(PluginIdString);
    }

    /// <summary>
    /// This is a private container, separate from Ioc.Default. AboutView resolves its data context
    /// from it.
    /// </summary>
    internal static readonly Ioc AboutPluginIoc = new();
    private void ConfigureServices()
    {
        if (_isConfigured)
        {
            return;
        }
        // Every registration is a singleton, so one AboutViewModel lives on across showings. Its
        // constructor, and the text and registry loading in it, run only on first resolve.
        AboutPluginIoc.ConfigureServices(
            new ServiceCollection()
            .AddSingleton<IConsole>(_console)
            .AddSingleton<ILog>(_log)
            .AddSingleton<IAboutViewModel, AboutViewModel>()
            .AddSingleton<IProductInfoService, ProductInfoService>()
            .AddSingleton<IProductInfo, ProductInfo>()
            .BuildServiceProvider());

        _isConfigured = true;
    }

    public void OnActivated()
    {
    }

    public void OnDeactivated()
    {
        // The cast to the concrete type makes this a no-op if the resolved view model is some
        // other IAboutViewModel.
        var aboutViewModel = AboutPluginIoc.GetService<IAboutViewModel>() as AboutViewModel;
        aboutViewModel?.UnloadAboutPluginLogCollectorUI();
    }

    public void OnShown()
    {
        // The view takes its data context from the container, so this needs to have run before
        // AboutView is created.
        ConfigureServices();
    }
}
