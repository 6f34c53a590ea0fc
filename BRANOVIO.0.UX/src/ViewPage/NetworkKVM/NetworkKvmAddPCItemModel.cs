/*
 * Holds one PC entry for the network KVM add-PC list. PropertyChanged is raised only from the
 * Status setter, so a bound view sees status changes, while the other properties change without
 * notice.
 */
using System.ComponentModel;
using System.Net;
using System.Runtime.CompilerServices;

namespace BRANOVIO._0_UX.ViewPage.NetworkKVM
{
    class NetworkKvmAddPCItemModel: INotifyPropertyChanged
    {
        /// <summary>
        /// 用於存放PCItemModel狀態
        /// </summary>
        public enum StatusType
        {
            Init = 0,
            AddFailed = 1,
            Added = 2,
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Backing field for Status; a new item starts as Init until a pairing attempt sets
        /// AddFailed or Added.
        /// </summary>
        private StatusType _status = StatusType.Init;

        public string ClinetId { get; set; }

        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 列出已中控過的PC與嘗試中控的PC用，用於列出配對後的PC狀態
        /// </summary>
        public StatusType Status
        {
            get { return _status; }
            set
            {
                _status = value;
                // Notifies on every assignment, even when the value is unchanged.
                NotifyPropertyChanged();
            }
        }

        public bool InCluster { get; set; }

        public string ClusterName { get; set; } = string.Empty;

        public IPAddress IpAddress { get; set; }

        /// <summary>
        /// 是否為同樣的螢幕，同廠商同一型號的螢幕包含(VendorId, ProductCode)
        /// 用於標記這次的搜尋是否到了已中控過的相同廠商與型號的螢幕，
        /// 等搜尋完畢後用於提示配對過但搜尋不到的同型號螢幕。
        /// 因為不是需要廣播給外面的物件使用，所以這裡不需要呼叫通知方法
        /// </summary>
        public bool IsSameMoniter { get; set; } = false;

        public bool IsOnline { get; set; } = true;

        /// <summary>
        /// CallerMemberName fills in "Status" when called from that setter, so no name string has
        /// to be passed.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
