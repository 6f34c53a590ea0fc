using System.IO;
using System.Reflection;
using System.Windows;
using Torritix.Client.Framework.Agent;
using Torritix.TechHub.Commodity;
using Torritix.TechHub.Common;
using Torritix.UnifiedAgent.Common;

namespace SOLTARIX.UI.App
{
    /// <summary>
    /// The peripheral manager's start: the service side's settings manager (026, the device
    /// manager the pages read) with the commodity client SDK (083) and the commodity plugins, through
    /// which the pages write to the devices, in an agent of this process; the console window with the
    /// theme, then the page plugins found in this folder's SOLTARIX.UI.Plugin.*.dll.
    /// </summary>
    public static class Program
    {
        private const string PluginWildcard = "SOLTARIX.UI.Plugin.*.dll";

        [STAThread]
        public static void Main()
        {
            using Agent serviceAgent = StartServiceAgent();
            var application = new Application();
            application.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/SOLTARIX.UI.Common;component/Themes/Theme.xaml") });
            var window = new ConsoleWindow();
            var console = new PeripheralConsole(window, serviceAgent.PluginManager);

            IEnumerable<Assembly> assemblies = Directory.GetFiles(AppContext.BaseDirectory, PluginWildcard)
                .Select(Path.GetFileNameWithoutExtension)
                .Select(name => Assembly.Load(new AssemblyName(name)));

            window.Show();
            console.Start(assemblies);
            application.Exit += (sender, e) =>
            {
                console.Stop();
                serviceAgent.StopAgent();
            };
            application.Run(window);
        }

        /// <summary>
        /// Runs the settings manager plugin, the commodity client SDK and the commodity plugins in an
        /// agent of this process, in place of reaching the service agent's across processes; waits up
        /// to 30 seconds for them to start, then binds the SDK to this application.
        /// </summary>
        private static Agent StartServiceAgent()
        {
            var config = new UnifiedAgentConfig(new Guid("{7B3E5D12-8C4F-4A69-9E21-3F6A0B8D4C57}"), new Guid("{E41C7A95-2B6D-4F38-A0C3-9D5B7E1F2A64}"))
            {
                CompanyName = "Torritix",
                ProductName = "SOLTARIX",
                ServiceName = "SOLTARIX",
                PluginWildcards = new[] { "Torritix.SOLTARIX.SA.Plugins.SettingsManager.dll", "Torritix.TechHub.Commodity.dll", "Torritix.TechHub.Plugins.*Commodity.dll" },
                AllowUnelevatedExecution = true,
                MultiSessionAgent = true,
                PluginsToPublish = new List<Guid>(),
                LogPrefixName = "SOLTARIX",
            };
            var agent = new Agent(config);
            var started = new ManualResetEventSlim();
            agent.PluginsStarted += (sender, e) => started.Set();
            new Thread(agent.RunAndBlock) { IsBackground = true }.Start();
            started.Wait(TimeSpan.FromSeconds(30));
            agent.FindPlugin<ICommodityClientSdk>()?.InitializeAsync(ApplicationContracts.ApplicationGuid("SOLTARIX"), TimeSpan.FromSeconds(30), CancellationToken.None).Wait();
            return agent;
        }
    }
}
