/*
 * A borderless splash, centred on screen, that shows the application's product name and version
 * and then closes itself. Its timer is enabled as the form is built and ticks after 2000 ms.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solrator.Windows
{
    /// <summary>
    /// Splash shown while the main window loads: the product name and version. It closes itself
    /// when its timer ticks.
    /// </summary>
    public class SplashDialog : System.Windows.Forms.Form
    {
        public SplashDialog()
        {
            InitializeComponent();
            labelProduct.Text = System.Windows.Forms.Application.ProductName;
            labelVersion.Text = "Version " + System.Windows.Forms.Application.ProductVersion;
        }

        private void timerClose_Tick(object sender, EventArgs e)
        {
            // Stopping first keeps a later tick from calling Close again on a form that is already
            // closing.
            timerClose.Stop();
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the timer, so the timer is released together with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelProduct = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.timerClose = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // labelProduct
            // 
            this.labelProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 24F, System.Drawing.FontStyle.Bold);
            this.labelProduct.Location = new System.Drawing.Point(12, 30);
            this.labelProduct.Name = "labelProduct";
            this.labelProduct.Size = new System.Drawing.Size(336, 45);
            this.labelProduct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelVersion
            // 
            this.labelVersion.Location = new System.Drawing.Point(12, 90);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(336, 23);
            this.labelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // timerClose
            // 
            this.timerClose.Enabled = true;
            this.timerClose.Interval = 2000;
            this.timerClose.Tick += new System.EventHandler(this.timerClose_Tick);
            // 
            // SplashDialog
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(360, 150);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelProduct);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SplashDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelProduct;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Timer timerClose;
    }
}
