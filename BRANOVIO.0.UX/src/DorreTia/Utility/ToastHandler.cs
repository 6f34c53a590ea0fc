using System.Runtime.InteropServices;
using global::DorreTia;
using global::DorreTia.Utility;
using Microsoft.Toolkit.Uwp.Notifications;

namespace BRANOVIO._0_UX.DorreTia.Utility
{
    /// <summary>A toast's button: its text and the message that its click reports back.</summary>
    public class ToastButtonEx
    {
        public string content { get; set; }
        public ToastMsg toastMsg { get; set; }
    }

    /// <summary>
    /// The display manager's Windows notifications: a title and a text, optional buttons whose
    /// click comes back (argument "action") to the toast activation handler, and the tag that
    /// later toasts of the same kind replace.
    /// </summary>
    public class ToastHandler
    {
        private static readonly ToastHandler _instance = new ToastHandler();

        public static ToastHandler GetInstance() => _instance;

        public void ShowToast(string tag, string title, string content) => ShowToast(tag, title, content, null, null);

        /// <summary>A toast with the given title and text, replacing none.</summary>
        public void ShowToast(string title, string content) => ShowToast(null, title, content, null, null);

        public void ShowToast(string tag, string title, string content, ToastButtonEx tbe1, ToastButtonEx tbe2)
        {
            try
            {
                var builder = new ToastContentBuilder();
                if (!string.IsNullOrEmpty(title))
                    builder.AddText(title);
                builder.AddText(content ?? "");
                foreach (var button in new[] { tbe1, tbe2 })
                {
                    if (button != null)
                        builder.AddButton(new ToastButton().SetContent(button.content ?? "").AddArgument("action", (int)button.toastMsg));
                }
                builder.Show(toast =>
                {
                    if (!string.IsNullOrEmpty(tag))
                        toast.Tag = tag;
                });
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Warning, "[ToastHandler] ShowToast failed, " + ex.Message);
            }
        }

        /// <summary>A toast whose title and text are the language strings named by the two values.</summary>
        public void ShowToast(ToastTitle title, ToastMsg msg)
        {
            ShowToast(msg.ToString(), LanguageLibrary.FindResourceString(title.ToString()), LanguageLibrary.FindResourceString(msg.ToString()));
        }

        /// <summary>A toast of the kind msg whose text is given (a language string already filled in).</summary>
        public void ShowToast(ToastTitle title, ToastMsg msg, string content)
        {
            ShowToast(msg.ToString(), LanguageLibrary.FindResourceString(title.ToString()), content);
        }

        /// <summary>Removes the display manager's toasts from the notification centre.</summary>
        public static void ClearToast()
        {
            try
            {
                ToastNotificationManagerCompat.History.Clear();
            }
            catch (Exception ex)
            {
                Logger.LogLine(LogLevel.Warning, "[ToastHandler] ClearToast failed, " + ex.Message);
            }
        }

        public static void ClearHistoryToast() => ClearToast();

        /// <summary>
        /// Toasts are shown only while the user accepts notifications (not in full screen,
        /// presentation or quiet time).
        /// </summary>
        public static bool IsShowStateAviable()
        {
            try
            {
                return SHQueryUserNotificationState(out int state) == 0 && state == QUNS_ACCEPTS_NOTIFICATIONS;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private const int QUNS_ACCEPTS_NOTIFICATIONS = 5;

        [DllImport("shell32.dll")]
        private static extern int SHQueryUserNotificationState(out int state);
    }
}
