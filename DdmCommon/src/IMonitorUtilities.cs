/*
 * Contract for querying monitors by logical handle and by device ID, with helpers for
 * capability-string parsing, prefix removal and comparing ScreenInfo lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;

namespace DdmCommon
{
    /// <summary>
    /// all methods must thread safe.
    /// </summary>
    public interface IMonitorUtilities
    {
        // first, get hMonitor list.
        List<IntPtr> GetLogicalMonitorHandles();
        // then, get monitor properties by hMonitor.
        string GetDeviceName(IntPtr hMonitor);
        /// <summary>
        /// One logical handle can stand for several physical monitors, which is why the getters
        /// below return lists per handle.
        /// </summary>
        uint GetPhysicalMonitorCount(IntPtr hMonitor);
        List<string> GetCapabilityStrings(IntPtr hMonitor);
        List<string> GetDeviceIDs(IntPtr hMonitor);
        List<string> GetModelNames(IntPtr hMonitor);
        /// <summary>
        /// The single-value lookups take a device ID string instead of a handle.
        /// </summary>
        string GetModelName(string deviceID);
        List<string> GetSerialNums(IntPtr hMonitor);
        string GetSerialNum(string deviceID);
        List<string> GetServiceTags(IntPtr hMonitor);
        string GetServiceTag(string deviceId);
        // util
        bool IsTorritixMonitor(string deviceId);
        /// <summary>
        /// Returns a map from int keys to int lists built from one capability string.
        /// </summary>
        Dictionary<int, List<int>> ParseCapabilityStringVcp(string capabilityString);
        string RemovePrefix(string input, string prefix);
        List<ScreenInfo> GetAllScreenInfo();
        /// <summary>
        /// Three comparisons of two ScreenInfo lists: whole screens, positions only and resolutions
        /// only.
        /// </summary>
        bool AreSameScreens(List<ScreenInfo> screenInfos1, List<ScreenInfo> screenInfos2);
        bool AreSameScreenPositions(List<ScreenInfo> screenInfos1, List<ScreenInfo> screenInfos2);
        bool AreSameScreenResolutions(List<ScreenInfo> screenInfos1, List<ScreenInfo> screenInfos2);
    }
}
