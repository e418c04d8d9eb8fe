/*
 * Shows a small fixed-size form with a prompt, one text box and OK and Cancel buttons, for asking
 * the user for a single line of text. A public constructor fills the prompt label, window caption
 * and starting text; the buttons set DialogResult and hide the form, and the caller then reads the
 * entered text through Value.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Solrator.Windows
{
	/// <summary>
	/// Dialog that asks the user for a single string value.
	/// </summary>
	public class AcquireStringDialog : System.Windows.Forms.Form
	{
		#region Instance variables
		private System.Windows.Forms.TextBox data;
		private System.Windows.Forms.Button ok;
		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.Label prompt;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region Constructor
		/// <summary>
		/// Private so that every instance gets its prompt and caption through the public
		/// constructors.
		/// </summary>
		private AcquireStringDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#endregion

		public AcquireStringDialog(string prompt, string caption, string defaultValue) : this() {
			this.prompt.Text	= prompt;
			this.Text			= caption;
			data.Text			= defaultValue;
		}
		public AcquireStringDialog(string prompt, string caption) : this(prompt, caption, "") {
		}

		#region Common methods
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(AcquireStringDialog));
            this.prompt = new System.Windows.Forms.Label();
            this.data = new System.Windows.Forms.TextBox();
            this.ok = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // prompt
            // 
            this.prompt.Location = new System.Drawing.Point(8, 8);
            this.prompt.Name = "prompt";
            this.prompt.Size = new System.Drawing.Size(344, 56);
            this.prompt.TabIndex = 0;
            this.prompt.Text = "prompt";
            // 
            // data
            // 
            this.data.Location = new System.Drawing.Point(8, 72);
            this.data.Name = "data";
            this.data.Size = new System.Drawing.Size(344, 20);
            this.data.TabIndex = 1;
            // 
            // ok
            // 
            this.ok.Location = new System.Drawing.Point(200, 112);
            this.ok.Name = "ok";
            this.ok.Size = new System.Drawing.Size(75, 23);
            this.ok.TabIndex = 2;
            this.ok.Text = "OK";
            this.ok.Click += new System.EventHandler(this.ok_Click);
            // 
            // cancel
            // 
            this.cancel.Location = new System.Drawing.Point(280, 112);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(75, 23);
            this.cancel.TabIndex = 3;
            this.cancel.Text = "Cancel";
            this.cancel.Click += new System.EventHandler(this.cancel_Click);
            // 
            // AcquireStringDialog
            // 
            this.AcceptButton = this.ok;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(360, 143);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.ok);
            this.Controls.Add(this.data);
            this.Controls.Add(this.prompt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "AcquireStringDialog";
            this.Text = "AcquireStringDialog";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		#endregion

		#region Functions
		/// <summary>
		/// Hiding leaves the form and its text box in place, so Value can still be read after the
		/// dialog returns.
		/// </summary>
		private void ok_Click(object sender, System.EventArgs e) {
			DialogResult = DialogResult.OK;
			Hide();
		}

		private void cancel_Click(object sender, System.EventArgs e) {
			DialogResult = DialogResult.Cancel;
			Hide();
		}
		#endregion

		#region Properties
		public string Value {
			get {
				return data.Text;
			}
			set {
				data.Text = value;
			}
		}
		#endregion
	}
}
