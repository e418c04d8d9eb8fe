/*
 * A fixed-size dialog titled "Log" that shows the text given through Message in a read-only,
 * scrollable box, closed by OK or Enter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solrator
{
    /// <summary>
    /// Shows a logged message, with OK.
    /// </summary>
    public class LogMessageDlg : System.Windows.Forms.Form
    {
        public LogMessageDlg()
        {
            InitializeComponent();
        }

        public string Message
        {
            // Write-only: the value replaces whatever the box held.
            set { textBoxMessage.Text = value; }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.Location = new System.Drawing.Point(12, 12);
            this.textBoxMessage.Multiline = true;
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.ReadOnly = true;
            this.textBoxMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxMessage.Size = new System.Drawing.Size(400, 150);
            this.textBoxMessage.TabStop = false;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(337, 172);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // LogMessageDlg
            // 
            this.AcceptButton = this.buttonOk;
            this.ClientSize = new System.Drawing.Size(424, 207);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.textBoxMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LogMessageDlg";
            this.Text = "Log";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox textBoxMessage;
        private System.Windows.Forms.Button buttonOk;
    }
}
