namespace DDMextension.SeamlessKVM
{
    /// <summary>
    /// The display side of the network KVM: the logical screens of this PC and their placement
    /// for a picture-by-picture layout.
    /// </summary>
    public partial class DDMSKvmDisplayManager
    {
        /// <summary>
        /// The edges of a window that face another window.
        /// </summary>
        public class Place
        {
            public bool Left { get; set; }
            public bool Top { get; set; }
            public bool Right { get; set; }
            public bool Bottom { get; set; }
        }
    }
}
