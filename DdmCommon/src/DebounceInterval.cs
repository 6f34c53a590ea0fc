/*
 * Holds debounce delays; the plug-detection value is used as timer milliseconds.
 */
namespace DdmCommon
{
    public class DebounceInterval
    {
        public static readonly int RepositionDebounce = 1000; 
        public static readonly int MonitorPlugDetectionDebounce = 500;
    }
}
