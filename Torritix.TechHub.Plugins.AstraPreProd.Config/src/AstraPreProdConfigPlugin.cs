/*
 * Supplies a fixed pair of pre-production server URIs through GetServerUri and describes itself to
 * the plugin manager by reading its own Plugin attribute. The host builds it with an agent, then
 * calls the start and stop hooks, which only write log lines. Each URI is a UriExtensions, so
 * turning it into text gives back exactly the string it was created from.
 */
using System;
using System.Reflection;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.TechHub.Common.PluginInterfaces.Transmission.Interfaces;

namespace Torritix.TechHub.Plugins.AstraPreProd.Config
{
    [Plugin("c35a641a-00d6-4829-a3ca-224eb2e904ae", "AstraPreProdConfigPlugin", Version = "1.0.0")]
    [Descriptor(Description = "Astra PreProd Config Plugin")]
    [Publisher(Name = "Torritix", Support = "Contact Astra or DTP team", Website = "http://www.publisher.example/astra")]

    public class AstraPreProdConfigPlugin : BaseAgentPlugin, IAstraServerConfig, IFrameworkPlugin
    {
        #region Private variables

        private ILog _log;
        private static AstraPreProdConfigPlugin _this;
        private string _apiVersion = "1.0";

        /// <summary>
        /// Both URIs are created once per instance. The second is written without a trailing slash
        /// and prints without one, where plain Uri.ToString would add it.
        /// </summary>
        UriExtensions AstraServerPreProd = new UriExtensions("https://agent.astra-stage.example/");
        UriExtensions DMFServerPreProd = new UriExtensions("https://core-services.example");

        private static string LogId = "AstraPreProdConfigPlugin";

        #endregion

        /// <summary>
        /// Plugin constructor - do not put any code in it
        /// Put all initialization code in OnStartPlugin()
        /// </summary>
        public AstraPreProdConfigPlugin(IAgent agent) : base(agent, LogId)
        {
            _this = this;
        }

        public (Uri, Uri) GetServerUri()
        {
            // Callers read the pair by position, with the first server first, so swapping the
            // order changes which endpoint each caller uses.
            return (AstraServerPreProd, DMFServerPreProd);
        }
            
        /// <summary>
        /// Provides plugin information for plugin manager. Used by plugin Manager only
        /// </summary>
        public AgentPluginInfo GetAgentPluginInfo()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var attribute =
                Attribute.GetCustomAttribute(typeof(AstraPreProdConfigPlugin), typeof(PluginAttribute), true) as
                    PluginAttribute;

            var info = new AgentPluginInfo();
            if (attribute != null)
            {
                info.PluginName = attribute.Name;
                // new Guid throws a FormatException if the attribute Id is not a valid GUID
                // string.
                info.PluginGuid = new Guid(attribute.Id);
                info.PluginVersion = attribute.Version;
                // The API version comes from the private field, not from the attribute.
                info.PluginApiVersion = _apiVersion;
                info.PluginDescription = attribute.Description;
                info.PluginEnabled = true;
            }
            else
            {
                // Throwing here means a partly filled info object is never returned.
                throw new Exception("Unexpected missing attributes");
            }
            return info;
        }

        #region IFrameworkPlugin methods

        public void OnStartPlugin()
        {
            // While _log is null the null-conditional call does nothing, so nothing is logged.
            _log?.Info("Plugin has started");
        }

        public void OnStopPlugin()
        {
            _log?.Info("Plugin has stopped");
        }
        #endregion
    }

    public class UriExtensions: Uri
    {
        public UriExtensions(string uriString) :base(uriString)
        {
        }
        
        public override string ToString()
        {
            // OriginalString keeps the input text as written.
            return OriginalString;
        }

    }
}
