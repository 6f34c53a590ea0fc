using System.Windows.Forms;

namespace SeamlessKVM.Clipboard
{
    /// <summary>
    /// Clipboard access as seen by the rest of the app. Implementations may return null from
    /// GetData when clipboard sharing is off.
    /// </summary>
    public interface IClipboard
    {
        /// <summary>
        /// Get data from clipboard
        /// </summary>
        IDataObject GetData();

        /// <summary>
        /// Set data to clipboard
        /// </summary>
        void SetData(IDataObject obj);

        /// <summary>
        /// Names the client whose files are requested when a dropped file list is pasted.
        /// </summary>
        void SetSourceClientId(string sourceClientId);
    }
}
