/*
 * Bit flags for display changes; All (15) is the OR of the four flags.
 */
using System;

namespace SeamlessKVM.Common
{
    [Flags]
    public enum DisplayChangedItem : uint
    {
        None = 0,
        MainSourceChanged = 1,
        PipPbpModeChanged = 2,
        PipPbpSourcesChanged = 4,
        MonitorsChanged = 8,
        All = 15,
    }
}
