namespace SeamlessKVM.Common.Proto;

using App.Kvm;
using System.Text;

// Log forms of the cluster messages, in the pattern of CommandSyncFull and CommandSyncState:
// ids go through the privacy formatter.

public sealed partial class ClusterState
{
	public string GetDisplayString()
	{
		string idStr = SKvmLogger.BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClusterID, ClusterId) });
		string activeStr = SKvmLogger.BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClientID, ActiveClientId) });
		StringBuilder sb = new StringBuilder();
		sb.Append("{ ");
		sb.Append($"clusterId:{idStr}, setup:{Setup}, clients:{Clients.Count}, ");
		sb.Append($"activeClientId:{activeStr}, activeTerm:{ActiveTerm}, ");
		sb.Append($"hotkeys:[{string.Join(", ", Hotkeys.Select(h => h.GetDisplayString()))}]");
		sb.Append(" }");
		return sb.ToString();
	}
}

public sealed partial class ClusterData
{
	public string GetDisplayString()
	{
		string idStr = SKvmLogger.BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClusterID, ClusterId) });
		string nameStr = SKvmLogger.BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClusterName, ClusterName) });
		StringBuilder sb = new StringBuilder();
		sb.Append("{ ");
		sb.Append($"clusterId:{idStr}, clusterName:{nameStr}, ");
		sb.Append($"joined:{ClientJoinedSequence.Count}, arrangement:{ClientArrangement.Count}, ");
		sb.Append($"contentTransfer:{ContentTransferEnabled}, autoConnect:{AutoConnect}, timestamp:{Timestamp}");
		sb.Append(" }");
		return sb.ToString();
	}
}

public sealed partial class CommandSyncData
{
	public string GetDisplayString()
	{
		string idStr = SKvmLogger.BuildPrivacyText(new[] { new PrivacyValue(PrivacyType.ClusterID, ClusterId) });
		StringBuilder sb = new StringBuilder();
		sb.Append("{ ");
		sb.Append($"clusterId:{idStr}, ");
		sb.Append($"clusterData:{ClusterData?.GetDisplayString()}");
		sb.Append(" }");
		return sb.ToString();
	}
}

public sealed partial class HotkeyInfo
{
	public string GetDisplayString()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("{ ");
		sb.Append($"func:{HotkeyFunc}, key:{VkCode}, ctrl:{IsControl}, alt:{IsAlt}, shift:{IsShift}, timestamp:{Timestamp}");
		sb.Append(" }");
		return sb.ToString();
	}
}
