namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Discovery
{
    /// <summary>
    /// Known types of guest VM
    /// </summary>
    public enum VMType
    {
        /// <summary>
        /// Not a VM or an unknown VM
        /// </summary>
        None,

        /// <summary>
        /// Hyper-V
        /// </summary>
        HyperV,

        /// <summary>
        /// VMWare
        /// </summary>
        VMWare,

        /// <summary>
        /// VirtualBox
        /// </summary>
        VBox,

        /// <summary>
        /// Other VM type
        /// </summary>
        Other
    }
}
