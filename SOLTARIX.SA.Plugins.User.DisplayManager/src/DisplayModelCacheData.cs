/*
 * Holds a monitor's capability text, which defaults to empty rather than null.
 */
namespace SOLTARIX.SA.Plugins.User.DisplayManager
{
    public class DisplayModelCacheData
    {
        public string Capabilities { get; set; } = string.Empty;
    }
}
