using System.IO;
using System.Reflection;
using System.Windows;
using NGA.ThickClient.Interfaces;

namespace NGA.ThickClient.ConsoleApp
{
  /// <summary>
  /// The thick client console's start: the window with its gear menu, then the plugins found in
  /// this folder's NGA.ThickClient.*.dll and in this program.
  /// </summary>
  public static class Program
  {
    private const string PluginWildcard = "NGA.ThickClient.*.dll";

    [STAThread]
    public static void Main()
    {
      LocalizationManager.Instance = new LocalizationManager(NGA.Resources.Resources.ResourceManager);

      var application = new Application();
      var window = new ConsoleWindow();
      var console = new ThickClientConsole(window);

      IEnumerable<Assembly> assemblies = Directory.GetFiles(AppContext.BaseDirectory, PluginWildcard)
        .Select(Path.GetFileNameWithoutExtension)
        .Select(name => Assembly.Load(new AssemblyName(name)))
        .Distinct();

      window.Show();
      console.Start(assemblies);
      application.Exit += (sender, e) => console.Stop();
      application.Run(window);
    }
  }
}
