using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using NGA.ThickClient.PreferencesPlugin.Interfaces;

namespace NGA.ThickClient.PreferencesPlugin
{
  /// <summary>
  /// The preferences page; its view model comes from the preferences plugin's container.
  /// </summary>
  public partial class NGAPreferencesPage : UserControl
  {
    public NGAPreferencesPage()
    {
      InitializeComponent();
      DataContext = NgaPreferencesPlugin.PreferencesPluginIoc.GetService<IPreferencesViewModel>();
    }
  }
}
