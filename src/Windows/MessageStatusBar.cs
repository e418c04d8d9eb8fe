using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Solrator.Windows
{
    /// <summary>
    /// Status bar of the main window: it shows Message and clears it after DisplayTime
    /// milliseconds.
    /// </summary>
    public class MessageStatusBar : StatusStrip
    {
        public MessageStatusBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// How long, in milliseconds, a message stays shown.
        /// </summary>
        public int DisplayTime
        {
            get { return timerClear.Interval; }
            set { timerClear.Interval = value; }
        }

        /// <summary>
        /// The message shown; a new one restarts the time it stays.
        /// </summary>
        public string Message
        {
            get { return labelMessage.Text; }
            set
            {
                labelMessage.Text = value;
                timerClear.Stop();
                if (value.Length > 0)
                {
                    timerClear.Start();
                }
            }
        }

        private void timerClear_Tick(object sender, EventArgs e)
        {
            timerClear.Stop();
            labelMessage.Text = "";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelMessage = new System.Windows.Forms.ToolStripStatusLabel();
            this.timerClear = new System.Windows.Forms.Timer(this.components);
            // 
            // labelMessage
            // 
            this.labelMessage.Name = "labelMessage";
            // 
            // timerClear
            // 
            this.timerClear.Tick += new System.EventHandler(this.timerClear_Tick);
            // 
            // MessageStatusBar
            // 
            this.AutoSize = false;
            this.Items.Add(this.labelMessage);
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStripStatusLabel labelMessage;
        private System.Windows.Forms.Timer timerClear;
    }
}
