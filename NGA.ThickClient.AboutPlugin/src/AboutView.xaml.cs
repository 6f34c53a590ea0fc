/*
 * Hosts the About page and binds it to the view model from the plugin's shared container. When no
 * view model is resolved, DataContext is left unset.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Extensions.DependencyInjection;

using Torritix.Client.Framework.Interfaces;

namespace NGA.ThickClient.AboutPlugin;
/// <summary>
/// Interaction logic for AboutView.xaml
/// </summary>
[ExcludeFromCodeCoverage]
public partial class AboutView: UserControl
{
    private readonly IAboutViewModel _aboutViewModel;
    public AboutView()
    {
        InitializeComponent();
        _aboutViewModel = AboutPlugin.AboutPluginIoc?.GetService<IAboutViewModel>();
        if (_aboutViewModel != null)
        {
            DataContext = _aboutViewModel;
        }

    }
}
