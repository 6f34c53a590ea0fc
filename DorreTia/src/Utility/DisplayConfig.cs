/*
 * Queries the Windows display configuration in two steps: first the buffer sizes for active paths,
 * then the current database configuration itself. The resulting path and mode counts and the
 * topology id are kept in public fields. The path and mode arrays are used only within
 * updateDisplayConfig.
 */
using System.Runtime.InteropServices;
using static DorreTia.Utility.NativeStructures;

namespace DorreTia.Utility
{
    /// <summary>
    /// Holds control point information about Displays
    /// </summary>
    public class DisplayConfig
    {
        /// <summary>
        /// Total number of paths
        /// </summary>
        public int numPathArrayElements;
        /// <summary>
        /// Total number of modes
        /// </summary>
        public int numModeInfoArrayElements;
        /// <summary>
        /// Filled in by QueryDisplayConfig during updateDisplayConfig.
        /// </summary>
        public DisplayConfigStructure.DisplayConfigTopologyId currentTopologyId;

        #region Methods
        

        /// <summary>
        /// Checks the maximum number of supported displays across all adapters
        /// </summary>
        public void updateDisplayConfig()
        {
            numPathArrayElements = 0;
            numModeInfoArrayElements = 0;
            // The query runs only when the size call succeeds, because the arrays below are
            // allocated from the counts it returns.
            if (NativeMethods.GetDisplayConfigBufferSizes(DisplayConfigStructure.QueryDisplayFlags.OnlyActivePaths, out numPathArrayElements, out numModeInfoArrayElements) == DisplayConfigStructure.StatusCode.Success)
            {
                DisplayConfigStructure.DisplayConfigPathInfo[] pathInfo = new DisplayConfigStructure.DisplayConfigPathInfo[numPathArrayElements];
                DisplayConfigStructure.DisplayConfigModeInfo[] modeInfo = new DisplayConfigStructure.DisplayConfigModeInfo[numModeInfoArrayElements];
                int pathInfoSize = Marshal.SizeOf(typeof(DisplayConfigStructure.DisplayConfigPathInfo));
                int modeInfoSize = Marshal.SizeOf(typeof(DisplayConfigStructure.DisplayConfigModeInfo));


                // The counts are passed by reference, so after the call they hold the numbers of
                // entries the query wrote.
                DisplayConfigStructure.StatusCode err_nt_code = NativeMethods.QueryDisplayConfig(DisplayConfigStructure.QueryDisplayFlags.DatabaseCurrent,
                                                    ref numPathArrayElements,
                                                    pathInfo,
                                                    ref numModeInfoArrayElements,
                                                    modeInfo,
                                                    ref currentTopologyId);               
            }          
        }
        #endregion
    }
}
