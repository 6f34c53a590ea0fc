/*
 * Holds the texts, product details and commands the About page binds to. The constructor loads
 * every text once: it tries the localization manager first, falls back to the compiled resources,
 * and puts in the application name where the text needs it. It then takes the product info from
 * the service, borrows the UI element of an optional log-collector plugin, and reads from the
 * registry whether the AI policy link is shown. LinkCommand maps a resource name to a URL and
 * opens it through the shell, and OkCommand returns to the home page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.UX.WPF;
using NGA.ThickClient.Interfaces;
using Microsoft;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torritix.Client.Framework.Interfaces;

namespace NGA.ThickClient.AboutPlugin;

using Resources = NGA.Resources.Resources;

public class AboutViewModel : ObservableObject, IAboutViewModel
{
    private readonly IRegistryLocalMachine _registryWrapper = RegistryWrapper.LocalMachine;
    private readonly IConsole _console;
    private readonly ILog _log;
    private string _copyrightText;
    private string _mainText;
    private string _licenseAgreementText;
    private string _privacyNoticeText;
    private string? _responsibleAIPolicyText;
    private string? _responsibleAIPolicyUrl;
    private string _disclaimerText;
    /// <summary>
    /// The link stays collapsed until the registry read at the end of the constructor.
    /// </summary>
    private Visibility _responsibleAIPolicyVisibility = Visibility.Collapsed;
    private FrameworkElement _aboutPluginLogCollectorUI;
    /// <summary>
    /// Unlike the other texts, this comes only from the compiled resources, not the localization
    /// manager.
    /// </summary>
    private string _okText = Resources.Done_Button;
    private ICommand _okCommand;
    private ICommand _linkCommand;

    private const string LicenseAgreementReName = "Url_LicenseAgreement";
    private const string PrivacyNoticeReName = "Url_PrivacyNotice";
    private const string ResponsibleAIPolicy = "Url_ResponsibleAIPolicy";
    private const string ResponsibleAIPolicyRegValue = "ResponsibleAIPolicyVisibility";

    public IProductInfo ProductInfo { get; }
    public string CopyrightText { get => _copyrightText; set => SetProperty(ref _copyrightText, value); }

    /// <summary>
    /// Returns an empty string rather than null.
    /// </summary>
    public string MainText { get => _mainText ?? string.Empty; set => SetProperty(ref _mainText, value); }
    public string LicenseAgreementText { get => _licenseAgreementText; set => SetProperty(ref _licenseAgreementText, value); }
    public string PrivacyNoticeText { get => _privacyNoticeText; set => SetProperty(ref _privacyNoticeText, value); }
    public string ResponsibleAIPolicyText { get => _responsibleAIPolicyText; set => SetProperty(ref _responsibleAIPolicyText, value); }
    public Visibility ResponsibleAIPolicyVisibility
    {
        get => _responsibleAIPolicyVisibility;
        // The constant's value is the same as this property's name, so the PropertyChanged name
        // matches what bindings expect. Renaming either one breaks the notification.
        set => SetProperty(ref _responsibleAIPolicyVisibility, value, ResponsibleAIPolicyRegValue);
    }

    public string DisclaimerText { get => _disclaimerText; set => SetProperty(ref _disclaimerText, value); }
    public string OkText { get => _okText; set => SetProperty(ref _okText, value); }
    public ICommand LinkCommand { get => _linkCommand; set => SetProperty(ref _linkCommand, value); }
    public ICommand OkCommand { get => _okCommand; set => SetProperty(ref _okCommand, value); }
    public FrameworkElement AboutPluginLogCollectorUI
    {
        get => _aboutPluginLogCollectorUI;
        private set => SetProperty(ref _aboutPluginLogCollectorUI, value);
    }

    public AboutViewModel(IConsole console, ILog log, IProductInfoService productInfoService)
    {
        // Requires.NotNull throws on a null argument, so construction fails early instead of on
        // first use.
        Requires.NotNull(console, nameof(console));
        Requires.NotNull(log, nameof(log));
        Requires.NotNull(productInfoService, nameof(productInfoService));

        _console = console;
        _log = log;
        var applicationName = LocalizationManager.Instance?.ResourceManager?.GetString("ApplicationName");
        _mainText = string.Format(LocalizationManager.Instance?.ResourceManager?.GetString("AboutView_Main_Text") ?? Resources.AboutView_Main_Text, applicationName);
        _licenseAgreementText = LocalizationManager.Instance?.ResourceManager?.GetString("AboutView_LicenseAgreement_Text") ?? Resources.AboutView_LicenseAgreement_Text;
        _privacyNoticeText = string.Format(LocalizationManager.Instance?.ResourceManager?.GetString("AboutView_PrivacyNotice_Text") ?? Resources.AboutView_PrivacyNotice_Text, applicationName);
        // It is formatted with no arguments, so the text may hold no format placeholders. A stray
        // brace throws FormatException.
        _responsibleAIPolicyText = string.Format(LocalizationManager.Instance?.ResourceManager?.GetString("AboutView_ResponsibleAIPolicy_Text") ?? Resources.AboutView_ResponsibleAIPolicy_Text);
        // The AI policy URL is read from the localized resources here. The other links come
        // straight from the compiled resources in OpenUrl.
        _responsibleAIPolicyUrl = string.Format(LocalizationManager.Instance?.ResourceManager?.GetString("AboutView_Url_ResponsibleAIPolicy") ?? Resources.AboutView_Url_ResponsibleAIPolicy);
        _disclaimerText = LocalizationManager.Instance?.ResourceManager?.GetString("AboutView_Disclaimer_Text") ?? Resources.AboutView_Disclaimer_Text;
        _copyrightText = LocalizationManager.Instance?.ResourceManager?.GetString("CopyRight_Text") ?? Resources.CopyRight_Text;
        ProductInfo = productInfoService.GetProductInfo();
        LinkCommand = new RelayCommand<string>(OpenUrl);
        OkCommand = new RelayCommand(OnOkCommand);

        // This is null when no plugin of that type is loaded, and bindings then see no
        // log-collector element.
        var aboutPluginLogCollectorUI = console.PluginManager.FindPluginByType<IAboutPluginLogCollector>()?.AboutPluginLogCollectorUI;
        AboutPluginLogCollectorUI = aboutPluginLogCollectorUI;
        ResponsibleAIPolicyVisibilityFromRegistry();
    }

    private void ResponsibleAIPolicyVisibilityFromRegistry()
    {
        // A missing registry value reads as false, which keeps the link collapsed.
        bool responsibleAIPolicyVisibility = _registryWrapper.GetRegKeyBoolean(_console.ProductRegKey, ResponsibleAIPolicyRegValue, false);
        ResponsibleAIPolicyVisibility = responsibleAIPolicyVisibility ? Visibility.Visible : Visibility.Collapsed;
    }

    private void OnOkCommand()
    {
        _log.Info("Navigating back to home page");
        _console.ShowHomePage();
    }

    private void OpenUrl(string urlResourceName)
    {

        // Any name not listed below, including null, opens this general URL.
        string url = Resources.Url_Torritix;
        // For example, "Url_PrivacyNotice" matches the second case and opens
        // AboutView_Url_PrivacyNotice.
        switch (urlResourceName)
        {
            case LicenseAgreementReName:
                url = Resources.AboutView_Url_LicenseAgreement;
                break;
            case PrivacyNoticeReName:
                url = Resources.AboutView_Url_PrivacyNotice;
                break;
            case ResponsibleAIPolicy:
                url = _responsibleAIPolicyUrl;
                break;
            default: break;
        }

        // UseShellExecute lets the OS open the URL in its default handler instead of treating it
        // as an executable.
        Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
    }

    public void UnloadAboutPluginLogCollectorUI()
    {
        // This does nothing when the log-collector plugin is not loaded.
        _console.PluginManager.FindPluginByType<IAboutPluginLogCollector>()?.OnAboutPluginLogCollectorUnloaded();
    }
}
