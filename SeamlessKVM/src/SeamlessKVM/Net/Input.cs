/*
 * Carries a transition request for the auto-connect flow, with optional network and monitor ids,
 * an outside cancellation token and its creation time.
 */
using ClusterHost;
using System;
using System.Threading;

namespace SeamlessKVM.Net
{
    public class Input : IAutoConnectRequest
    {
        public Transition transition { get; set; }
        public CancellationToken CancelTokenOutSide;
        public long Timestamp;
        public string MonitorId;
        public string? Network;
        public Input(Transition transition,string? Network,string MonitorId,CancellationToken ct)
        {
            this.MonitorId = MonitorId;
            this.transition = transition;
            this.Network = Network;
            this.CancelTokenOutSide = ct;
            // Whole seconds since the Unix epoch, read from the clock at construction.
            this.Timestamp = DateTimeOffset.Now.ToUnixTimeSeconds();
        }
    }
}
