namespace ClusterHost {
    partial class InputHookForm {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "SystemMouseKeyboardHooker";
            Opacity = 0D;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "SystemMouseKeyboardHooker";
            WindowState = FormWindowState.Minimized;
            FormClosed += SystemMouseKeyboardHooker_FormClosed;
            Load += SystemMouseKeyboardHooker_Load;
            ResumeLayout(false);
        }
    }
}
