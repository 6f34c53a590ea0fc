using SeamlessKVM.Common;
using SeamlessKVM.Net.Discovery;

namespace AuthHandlers
{
    /// <summary>
    /// Reconnects the recent clusters the resume state machine asks for.
    /// </summary>
    internal interface IResumeHandler
    {
        void SetdiscoveryManager(IDiscoveryManager discoveryManager);
        Task<AutoConnectResult> ResumeAllClusters(string monitorid, string networkInterfaceId, CancellationTokenSource cts);
        Task<AutoConnectResult> StartWithSelectClusters(string networkInterfaceId, CancellationTokenSource cts);
    }

    /// <summary>
    /// A service that can be started and stopped and reports whether it runs.
    /// </summary>
    internal interface IResumeService
    {
        bool IsRunning { get; }
        void Start();
        void Stop();
    }

    /// <summary>
    /// Takes auto-connect requests.
    /// </summary>
    internal interface IAutoConnectService
    {
        Task<AutoConnectResult> Handle(SeamlessKVM.Net.IAutoConnectRequest input);
    }

    /// <summary>
    /// One state of the resume state machine.
    /// </summary>
    internal interface IStateBase
    {
        ResumeHelper.ResumeStage GetStage();
    }
}
