/*
 * Borderless, topmost form laid over one monitor's working area that paints a black 300x300 square
 * holding a one-based ID number, then closes itself two seconds after painting. The constructor
 * reads screen geometry by monitorIdx and fixes the label. OnPaint draws the square and starts the
 * timer, and the first tick stops the timer and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using DorreTia;
using SeamlessKVM;
using DdmCommon;

namespace DDMextension.FormUI
{
    public class ShowNetworkKvmID : Form
    {
        public int mBounds_X;
        public int mBounds_Y;

        public int mBounds_X2;
        public int mBounds_Y2;
        public int mWorkingArea_W;
        public int mWorkingArea_H;
        Timer t = new Timer();
        private string IDNumber = string.Empty;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// monitorIdx selects the screen whose working-area size and bounds origin give the form
        /// its size and location; identifymonitorid only sets the label.
        /// </summary>
        public ShowNetworkKvmID(int identifymonitorid, int monitorIdx)
        {
            InitializeComponent();

            MonitorUtilities monitor = new MonitorUtilities();
            List<ScreenInfo> monitorInfo;
            monitorInfo = monitor.GetAllScreenInfo();
            mWorkingArea_W = monitorInfo[monitorIdx].WorkingArea.Width;
            mWorkingArea_H = monitorInfo[monitorIdx].WorkingArea.Height;
            mBounds_X = monitorInfo[monitorIdx].Bounds.X;
            mBounds_Y = monitorInfo[monitorIdx].Bounds.Y;
            // The label is one-based, so an identifymonitorid of 0 displays "1".
            IDNumber = (identifymonitorid + 1).ToString();

            Location = new Point(mBounds_X, mBounds_Y);
            StartPosition = FormStartPosition.Manual;
            Size = new Size(Math.Abs(mWorkingArea_W), Math.Abs(mWorkingArea_H));
        }

        private void DrawRectangle()
        {
            int widthSqaure = 300;
            int heightSquare = 300;

            // Integer math with a 1920-wide working area gives (1920 - 300) / 12 = 135, so the
            // square sits 135 pixels from the form's left edge.
            int x = ((Math.Abs(mWorkingArea_W)) - widthSqaure) / 12;

            // With a 1040-high working area, y = 1040 - 300 - 100 = 640, which leaves the square's
            // bottom edge 100 pixels above the working area's bottom.
            int y = (Math.Abs(mWorkingArea_H) - heightSquare) - 100;

            // Draws through a Graphics created here rather than the one in PaintEventArgs, so it
            // is disposed at the end together with the font and brush.
            Graphics g = CreateGraphics();
            SolidBrush brush = new SolidBrush(Color.FromArgb(0, 0, 0));
            g.FillRectangle(brush, new Rectangle(x, y, widthSqaure, heightSquare));

            // Draw String inside the rectangle
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            int fontSize = 90;

            Font fontRoboto = new Font("Roboto", fontSize, FontStyle.Regular);
            SizeF textSize = g.MeasureString(IDNumber, fontRoboto);
            PointF middlepos = new PointF();
            // Centres the text by offsetting the square's midpoint by half the measured text width
            // and height.
            middlepos.X = x + widthSqaure / 2 - textSize.Width / 2;
            middlepos.Y = y + heightSquare / 2 - textSize.Height / 2;

            g.DrawString(IDNumber, fontRoboto, Brushes.White, middlepos);

            fontRoboto.Dispose();
            brush.Dispose();
            g.Dispose();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawRectangle();
            SetTimer();
        }

        private void SetTimer()
        {
            t.Interval = 2000;
            t.Tick += new EventHandler(timer_Tick);
            t.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Stop the timer
            t.Stop();
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// TransparencyKey matches the form's default Control back colour, so everything except the
        /// painted square is see-through.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            FormBorderStyle = FormBorderStyle.None;
            Text = Logger.Assemblytitle;
            Name = Logger.Assemblytitle;
            TopMost = true;
            TransparencyKey = SystemColors.Control;
            WindowState = FormWindowState.Maximized;
            StartPosition = FormStartPosition.Manual;
            ResumeLayout(false);
            ShowInTaskbar = false;
        }
    }
}
