/*
 * Holds the recent display clusters and the local client's id as plain mutable data.
 */
using System.Collections.Generic;
using SeamlessKVM.Common;

namespace App.Kvm;

internal class DisplayClusterState
{
    public List<SkvmRecentCluster> MultipleDisplaysRecentClusters;

    public string LocalClientId { get; set; }
}
