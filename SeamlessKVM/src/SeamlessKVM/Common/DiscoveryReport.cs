/*
 * Collects discovered clients under a non-blank tag, keyed by client ID, so a later report of the
 * same ID replaces the earlier item. Add logs and drops items that lack an ID, a name or an IP
 * address. Items builds a fresh list sorted by client name on every read, so callers get neither
 * the dictionary's order nor a live view.
 */
using SeamlessKVM.Common.Proto;
using System.Net;
using App.Kvm;

namespace SeamlessKVM.Common
{
    /// <summary>
    /// 発見レポート
    /// </summary>
    public class DiscoveryReport
    {
        /// <summary>
        /// Report tag.
        /// </summary>
        public string Tag { get; }
        /// <summary>
        /// 発見したアイテムのリスト
        /// </summary>
        public List<Item> Items
        {
            get
            {
                var itemList = new List<Item>(_itemDict.Values);// 関知された順番にならんでいないかも知れないので、、
                // CompareTo is a culture-aware comparison, and List.Sort is unstable, so items
                // with equal names come back in no fixed order.
                itemList.Sort((a, b) => { return a.ClientName.CompareTo(b.ClientName); });
                return itemList;
            }
        }

        public DiscoveryReport(string tag)
        {
            if (string.IsNullOrWhiteSpace(tag))
                throw new ArgumentException("Report tag is empty");
            Tag = tag;
        }

        public Dictionary<string, Item> _itemDict = new Dictionary<string, Item>();

        public void Add(Item item)
        {
            if (!IsValidItem(item))
            {
                SKvmLogger.Error($"Invalid discovery item: {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.ClientID, item.ClientId))} {item.ClientName} {SKvmLogger.BuildPrivacyText(new PrivacyValue(PrivacyType.IP, item.IpAddress))}");
                return;
            }

            // Removing first lets a repeated client ID replace its entry; Add alone would throw on
            // the duplicate key.
            _itemDict.Remove(item.ClientId);// いったん消してAddするとリストの末尾に回る
            _itemDict.Add(item.ClientId, item);
        }

        bool IsValidItem(Item b)
        {
            return !string.IsNullOrWhiteSpace(b.ClientId) && !string.IsNullOrWhiteSpace(b.ClientName) && b.IpAddress != null;
        }

        public void RemoveItemWithClientId(string clientId)
        {
            _itemDict.Remove(clientId);
        }

        public class Item
        {
            public string ClientId = string.Empty;
            public string ClientName = string.Empty;
            public string ClusterId = string.Empty;
            public string ClusterName = string.Empty;
            public IPAddress IpAddress;
            public bool IsOnline;
            public bool IsSameMoniter;
        }
    }
}
