using DorreTia.Communication;

namespace DDMExtension.DDMHandler
{
    /// <summary>
    /// The UI's (071) calls on the hub: start the background window, hand a message to the UI's
    /// own listeners, and the flag that one content dialog is open.
    /// </summary>
    public partial class DDMHandler
    {
        private static volatile bool contentDialogShow;

        /// <summary>
        /// Starts the background window once; later calls find it running.
        /// </summary>
        public static void CreateWndInstance() => GetInstance().StartBackground();

        /// <summary>
        /// A message from one part of the UI to the others, as if the background had sent it.
        /// </summary>
        public static void Clinet_RecieveEvent(CommunityDataStruct data) => GetInstance().RecieveEvent?.Invoke(data);

        public static void setContentDialogShow(bool show) => contentDialogShow = show;

        public static bool getContentDialogShow() => contentDialogShow;
    }
}
