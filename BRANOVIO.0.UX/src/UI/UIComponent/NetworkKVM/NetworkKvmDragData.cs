/*
 * Carries the source, client Id, single-display position and monitor source across drag and drop,
 * with None, empty and -1 meaning unset.
 */
using System;

namespace BRANOVIO._0_UX.UI.UIComponent.NetworkKVM
{
    [Serializable]
    class NetworkKvmDragData
    {
        public enum Source
        {
            None,
            ClientList,
            PxPWindow,
            MultipleDisplaysItem
        }

        public Source DragSource = Source.None;

        public string ClientId = string.Empty;

        public int SingleDisplayPosition = -1;
        public int MonitorSource = -1;
    }
}
