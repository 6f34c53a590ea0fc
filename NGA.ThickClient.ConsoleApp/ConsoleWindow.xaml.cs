using System.Collections.ObjectModel;
using System.Windows;
using Torritix.Client.Framework.UX.WPF;

namespace NGA.ThickClient.ConsoleApp
{
  /// <summary>
  /// The console window: the gear menu, the header of the page shown, and the page.
  /// </summary>
  public partial class ConsoleWindow : Window
  {
    public ConsoleWindow()
    {
      InitializeComponent();
    }

    public ObservableCollection<GearMenuItem> GearMenuItems { get; } = new ObservableCollection<GearMenuItem>();

    public void ShowPage(string header, object page)
    {
      Header.Text = header;
      PageHost.Content = page;
    }
  }
}
