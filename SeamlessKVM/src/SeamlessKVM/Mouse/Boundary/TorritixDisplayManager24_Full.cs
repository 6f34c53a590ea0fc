/*
 * A borderless, nearly invisible form (opacity 0.01, hidden from the taskbar). Its blue background
 * matches its TransparencyKey, so blue areas are see-through. IsEnable is a public flag not read
 * here.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SeamlessKVM.Mouse.Boundary;

public class TorritixDisplayManager24_Full : Form
{
  public bool IsEnable = false;
  private IContainer components = null;

  public TorritixDisplayManager24_Full()
  {
    this.InitializeComponent();
    this.BackColor = Color.Blue;
    this.TransparencyKey = Color.Blue;
  }
  
  protected override void Dispose(bool disposing)
  {
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }
  
  private void InitializeComponent()
  {
    this.SuspendLayout();
    this.AllowDrop = true;
    this.AutoScaleDimensions = new SizeF(11f, 23f);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.BackColor = Color.Blue;
    this.ClientSize = new Size(1257, 690);
    this.FormBorderStyle = FormBorderStyle.None;
    this.Margin = new Padding(5);
    this.Name = "TorritixDisplayManager24_Full";
    this.Opacity = 0.01;
    this.ShowInTaskbar = false;
    this.StartPosition = FormStartPosition.Manual;
    this.Text = "Torritix Display Manager2.4_Full";
    this.ResumeLayout(false);
  }
}
