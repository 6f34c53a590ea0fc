/*
 * Wraps the native WLAN API: the constructor opens a client handle, the Interfaces property
 * enumerates wireless interfaces, and each returned WlanInterface queries its radio state through
 * that same handle. Native buffers are copied into managed structures and then freed, so returned
 * values do not depend on native memory. The handle is closed only through the explicitly
 * implemented Dispose.
 */
using System.Runtime.InteropServices;
using static Torritix.TechHub.Plugins.PInvoke.WlanApi;
using Torritix.TechHub.Sdk.Common.Utilities.Logging;

namespace Torritix.TechHub.Plugins
{
    /// <summary>
    /// A client to control Wifi connections
    /// </summary>
    public class WlanClient : IDisposable
    {
        private IntPtr _clientHandle = new IntPtr();
        private readonly uint _negotiatedVersion;
        private readonly IDtpLog _log;

        public WlanClient(IDtpLog log)
        {
            // Requests client version 1; the API reports the version it agreed to in
            // _negotiatedVersion. On failure the error is logged and construction still completes.
            uint result = WlanOpenHandle(1, IntPtr.Zero, out _negotiatedVersion, out _clientHandle);
            _log = log;
            if (result != ERROR_SUCCESS)
            {
                _log.Error("Failure during the collection of Wireless Local Area Network information.")
                        .Debug($"Failed to obtain handle for wireless connection information, error = {result}");
                return;
            }
        }

        /// <summary>
        /// Explicit implementation, so callers must go through IDisposable to close the handle.
        /// </summary>
        void IDisposable.Dispose()
        {
            GC.SuppressFinalize(this);
            Close();
        }

        /// <summary>
        /// Closes the Handle of the Wireless API
        /// </summary>
        private void Close()
        {
            if (_clientHandle != IntPtr.Zero)
            {
                WlanCloseHandle(_clientHandle, IntPtr.Zero);
                // Zeroing the handle makes a second Dispose skip the native close.
                _clientHandle = IntPtr.Zero;
            }
        }
        public WlanInterface[]? Interfaces
        {
            get
            {
                IntPtr listPtr;
                int result = WlanEnumInterfaces(_clientHandle, IntPtr.Zero, out listPtr);
                if (result != ERROR_SUCCESS)
                {
                    _log.Error("Failure during the collection of Wireless Local Area Network information.")
                        .Debug($"Failed to enumerates WLAN interfaces, error = {result}");
                    return null;
                }
                try
                {
                    // The native list is a header followed directly by NumberOfItems
                    // WlanInterfaceInfo records, so item i is read at the header size plus i times
                    // the record size.
                    WlanInterfaceInfoListHeader header = (WlanInterfaceInfoListHeader)Marshal.PtrToStructure(listPtr, typeof(WlanInterfaceInfoListHeader))!;
                    long listPtrAsInt64 = listPtr.ToInt64() + Marshal.SizeOf(header);
                    WlanInterface[] interfaces = new WlanInterface[header.NumberOfItems];
                    for (int i = 0; i < header.NumberOfItems; ++i)
                    {
                        WlanInterfaceInfo info = (WlanInterfaceInfo)Marshal.PtrToStructure(new IntPtr(listPtrAsInt64), typeof(WlanInterfaceInfo))!;
                        listPtrAsInt64 += Marshal.SizeOf(info);
                        WlanInterface wlanIfaceInstance = new WlanInterface(this, info);
                        interfaces[i] = wlanIfaceInstance;
                    }
                    return interfaces;
                }
                finally
                {
                    // Freed on every path after the records are copied, including when marshaling
                    // throws.
                    WlanFreeMemory(listPtr);
                }
            }
        }

        public class WlanInterface
        {
            private readonly WlanClient _wlanclient;
            /// <summary>
            /// A public field rather than a property, because RadioState passes its InterfaceGuid
            /// by ref, which C# does not allow for a property.
            /// </summary>
            public WlanInterfaceInfo InterfaceInfo;

            internal WlanInterface(WlanClient client, WlanInterfaceInfo info)
            {
                // Back reference used for the client's handle and log.
                this._wlanclient = client;
                this.InterfaceInfo = info;
            }

            public WlanRadioState RadioState
            {
                get
                {
                    uint dataSize = 0;
                    IntPtr message = IntPtr.Zero;
                    IntPtr refParam = IntPtr.Zero;
                    // A failed query leaves message zero, so it is logged and a default state returned.
                    var result = WlanQueryInterface(_wlanclient._clientHandle, ref InterfaceInfo.InterfaceGuid, WlanIntfOpcode.RadioState, IntPtr.Zero, out dataSize, ref message, refParam);
                    if (result != ERROR_SUCCESS || message == IntPtr.Zero)
                    {
                        _wlanclient._log.Error("Failure during the collection of Wireless Local Area Network information.")
                            .Debug($"Failed to query WLAN radio state, error = {result}");
                        return default;
                    }
                    // The native buffer is copied into a managed struct before being freed, and a
                    // new query is made on every access.
                    WlanRadioState radioState = (WlanRadioState)Marshal.PtrToStructure(message, typeof(WlanRadioState))!;
                    WlanFreeMemory(message);

                    return radioState;
                }
            }
        }
    }
}
