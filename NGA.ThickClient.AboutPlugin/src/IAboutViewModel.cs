/*
 * The surface the About view binds to: display texts, product info, the Done and link commands,
 * the optional log-collector element and the AI policy visibility. UnloadAboutPluginLogCollectorUI
 * lets the plugin notify the log collector when the page is deactivated.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NGA.ThickClient.AboutPlugin;

public interface IAboutViewModel
{
    string CopyrightText { get; set; }
    IProductInfo ProductInfo { get; }
    string MainText { get; set; }
    string LicenseAgreementText { get; set; }
    string PrivacyNoticeText { get; set; }
    string DisclaimerText { get; set; }

    string OkText { get; set; }
    ICommand OkCommand { get; set; }
    ICommand LinkCommand { get; set; }
    FrameworkElement AboutPluginLogCollectorUI { get; }
    string ResponsibleAIPolicyText { get; set; }
    Visibility ResponsibleAIPolicyVisibility { get; set; }
    void UnloadAboutPluginLogCollectorUI();
}
