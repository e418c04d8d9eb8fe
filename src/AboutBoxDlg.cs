/*
 * A fixed-size About dialog that shows the caller's version, author and description in read-only
 * controls, and closes on OK or Enter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solrator
{
    /// <summary>
    /// About box: the caller sets the title, author, version and description it shows.
    /// </summary>
    public class AboutBoxDlg : System.Windows.Forms.Form
    {
        public AboutBoxDlg()
        {
            InitializeComponent();
        }

        public string Author
        {
            set { labelAuthor.Text = value; }
        }

        public string Description
        {
            set { textBoxDescription.Text = value; }
        }

        public string Version
        {
            set { labelVersion.Text = "Version " + value; }
        }

        /// <summary>
        /// OK also carries DialogResult.OK, so a modal caller gets that result.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelAuthor = new System.Windows.Forms.Label();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelVersion
            // 
            this.labelVersion.Location = new System.Drawing.Point(12, 12);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(336, 20);
            // 
            // labelAuthor
            // 
            this.labelAuthor.Location = new System.Drawing.Point(12, 36);
            this.labelAuthor.Name = "labelAuthor";
            this.labelAuthor.Size = new System.Drawing.Size(336, 20);
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.Location = new System.Drawing.Point(12, 62);
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.ReadOnly = true;
            this.textBoxDescription.Size = new System.Drawing.Size(336, 80);
            this.textBoxDescription.TabStop = false;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(273, 152);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // AboutBoxDlg
            // 
            this.AcceptButton = this.buttonOk;
            this.ClientSize = new System.Drawing.Size(360, 187);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.textBoxDescription);
            this.Controls.Add(this.labelAuthor);
            this.Controls.Add(this.labelVersion);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBoxDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelAuthor;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.Windows.Forms.Button buttonOk;
    }
}
