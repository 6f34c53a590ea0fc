/*
 * Builds a UnifiedAgentConfig from fixed identity values and hands it to an Agent, which
 * StartSubAgent runs on the calling thread until RunAndBlock returns, then disposes. The Agent is
 * kept in a static field so that StoptSubAgent, called from another thread while StartSubAgent is
 * still inside RunAndBlock, can ask it to stop. StoptSubAgent returns false when no agent has been
 * created or its thread is no longer alive.
 */
using Torritix.Client.Framework.Agent;
using Torritix.UnifiedAgent.Common;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;

namespace Torritix.LORVENIA.UA.Bradbury.API.SubAgent
{
    public class BradburyAPISubAgent
    {
        private const int AgentTaskDelay = 60000;
        private const string ProductName = "Bradbury API Sub Agent";
        /// <summary>
        /// Passed to the config both as ServiceName and as LogPrefixName.
        /// </summary>
        private const string ServiceName = "BradburyAPISubAgentService";
        /// <summary>
        /// Unique GUID of the agent
        /// </summary>
        private static readonly Guid UniqueAgentGuid = new Guid("{60389B31-53DB-420D-B5DD-976DA5A31D12}");

        /// <summary>
        /// Unique GUID that's used for user process mutex
        /// </summary>
        private static readonly Guid UserProcessMutexGuid = new Guid("{4A6CF091-00CD-4855-9E22-5D95DB5BA80C}");
        /// <summary>
        /// Stays null until the first StartSubAgent call, and remains assigned after the using
        /// block disposes the agent.
        /// </summary>
        private static Agent agent = null;
        private static CancellationTokenSource agentToken = null;
        private static Task agentTask = null;
        public static void StartSubAgent()
        {
            // The assembly's file location is read to supply ProductVersion from its file version
            // resource.
            Assembly agentAssembly = Assembly.GetExecutingAssembly();
            // Seven 20-byte entries, handed unchanged to the config as ValidCertificateHashes.
            var agentCertificateThumbprints = new byte[][]
            {
                new byte[] { 0x82, 0xEE, 0xC7, 0x92, 0x29, 0xAF, 0x6D, 0x23, 0xE8, 0xA8, 0xF0, 0x45, 0x07, 0xE1, 0xE9, 0x28, 0xE5, 0xD6, 0x81, 0x5E },
                new byte[] { 0x26, 0x08, 0x26, 0xC5, 0xAB, 0xD4, 0x20, 0xEF, 0xC3, 0x7B, 0xE1, 0x09, 0xFF, 0xE3, 0x69, 0x45, 0x67, 0x06, 0x0C, 0x54 },
                new byte[] { 0xF9, 0xE6, 0x84, 0x79, 0x54, 0xB7, 0x29, 0x0C, 0x30, 0xB1, 0x61, 0xA1, 0xB1, 0xDE, 0x14, 0x67, 0xC3, 0x24, 0x63, 0x38 },
                new byte[] { 0x36, 0xD5, 0x08, 0xD9, 0xEA, 0x0B, 0xA9, 0x20, 0xF1, 0x2F, 0xC3, 0x4D, 0x8B, 0x42, 0x21, 0x82, 0xCC, 0x15, 0xEE, 0x49 },
                new byte[] { 0x99, 0x93, 0x3F, 0x48, 0x6C, 0x93, 0xFA, 0x39, 0xEA, 0x1F, 0x6B, 0x9D, 0x0D, 0x5C, 0x95, 0xA8, 0xC5, 0x05, 0x11, 0xE9 },
                new byte[] { 0x96, 0x9E, 0x60, 0xE0, 0x79, 0xB0, 0x5F, 0x8C, 0xF4, 0x18, 0x77, 0xC5, 0x2D, 0x01, 0x8A, 0x4C, 0xA6, 0x59, 0x6F, 0x5F },
                new byte[] { 0xC3, 0x89, 0x1C, 0x73, 0xD0, 0xDF, 0x95, 0x27, 0xA2, 0xBC, 0x75, 0xCD, 0x81, 0xAC, 0xC6, 0x12, 0x78, 0x59, 0x57, 0xEF }
            };
            // The mutex GUID goes into both the constructor and the UserProcessMutexGuid property.
            // The wildcard matches DLLs whose names start with "Torritix.", and exactly one plugin
            // GUID is listed for publishing.
            var agentConfig = new UnifiedAgentConfig(UniqueAgentGuid, UserProcessMutexGuid)
            {
                ProductName = BradburyAPISubAgent.ProductName,
                ProductVersion = FileVersionInfo.GetVersionInfo(agentAssembly.Location).FileVersion,
                ServiceName = BradburyAPISubAgent.ServiceName,
                PluginWildcards = new string[] { "Torritix.*.dll" },
                ValidCertificateHashes = agentCertificateThumbprints,
                UserProcessMutexGuid = UserProcessMutexGuid,
                AllowUnelevatedExecution = false,
                MultiSessionAgent = false,
                PluginsToPublish = new List<Guid>() { new Guid("{CCF985CD-2AAA-4048-94D9-BA515206DD0F}") },
                LogPrefixName = ServiceName
            };

            // The agent is assigned to the static field inside the using, so StoptSubAgent can
            // reach the live agent; it is disposed when RunAndBlock returns or throws.
            using (agent = new Agent(agentConfig))
            {
                agent.RunAndBlock();
            };
        }


        /// <summary>
        /// Calls StopAgent and returns true only when an agent exists and its thread is alive;
        /// otherwise returns false, for example before StartSubAgent has run.
        /// </summary>
        public static bool StoptSubAgent()
        {
            if (agent != null && agent.IsThreadAlive)
            {
                agent.StopAgent();
                return true; 
            }
            return false;
        }
    }
}
