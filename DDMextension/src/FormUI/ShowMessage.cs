using System.Drawing;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace DDMExtension.FormUI
{
    public enum ShowType
    {
        ChangeColorMode,
    }

    /// <summary>
    /// A borderless on-screen notice at the bottom centre of the primary screen that closes
    /// itself after a few seconds.
    /// </summary>
    public class ShowMessage : Form
    {
        private readonly Timer _timer = new Timer { Interval = 3000 };

        public ShowType Type { get; }

        public ShowMessage(ShowType type, string text, int monitorIndex)
        {
            Type = type;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.Black;
            Opacity = 0.85;
            var label = new Label
            {
                Text = text,
                ForeColor = Color.White,
                AutoSize = true,
                Font = new Font(FontFamily.GenericSansSerif, 16f),
                Padding = new Padding(16),
            };
            Controls.Add(label);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            var screens = Screen.AllScreens;
            var screen = monitorIndex >= 0 && monitorIndex < screens.Length ? screens[monitorIndex] : Screen.PrimaryScreen;
            Load += (s, e) => Location = new Point(screen.WorkingArea.Left + (screen.WorkingArea.Width - Width) / 2, screen.WorkingArea.Bottom - Height - 48);
            _timer.Tick += (s, e) => { _timer.Stop(); Close(); };
            Shown += (s, e) => _timer.Start();
        }
    }

    /// <summary>
    /// The number of the selected monitor, shown large in its centre for a moment.
    /// </summary>
    public class ShowMointor : ShowMessage
    {
        public ShowMointor(int monitorIndex) : base(ShowType.ChangeColorMode, (monitorIndex + 1).ToString(), monitorIndex)
        {
        }
    }
}
