/*
 * Shows a model's name, description and option list in a modal form and, after a validated OK,
 * writes the edited values back into that same model object. The model constructor fills the two
 * text boxes and the one-column grid. OK runs CmdOk, which checks that the name and every option
 * cell are non-blank, sets DialogResult to OK and closes. Every close raises FormClosing, where
 * ActionClosing compares the trimmed fields and grid rows with the model, sets the flag read
 * through Changed on any difference, and rebuilds the option list. Callers read Changed after the
 * dialog returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solrator.Windows
{
    /// <summary>
    /// Dialog used to view/edit a model
    /// </summary>
    public class ModelDialog :
        System.Windows.Forms.Form
    {
        // Public methods

        /// <summary>
        /// Create a new 'ModelDialog'
        /// </summary>
        public ModelDialog () :
            base ()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Create a new 'ModelDialog'
        /// </summary>
        /// <param name="model">Model to display in the dialog</param>
        public ModelDialog (Model model) :
            this ()
        {
            // The flag starts false for each dialog and ActionClosing only ever sets it to true,
            // so it ends up true only when an OK close found a difference. The model kept in o is
            // the object ActionClosing writes the edited values into.
            changed = false;

            // Save model
            o = model;

            // Populate dialog
            textBoxName.Text = o.Name;
            // Only the grid rows are loaded here; the grid's new-entry row setting stays as
            // configured until a caller changes EnableChangingOptions.
            textBoxDescription.Text = o.Description;
            // Each option becomes one row in the single text column, in list order, which is what
            // lets ActionClosing compare options with rows by index.
            foreach (string s in o.Options)
            {
                dataGridViewMain.Rows.Add (s);
            }
        }

        /// <summary>
        /// Determine whether the model has changed
        /// </summary>
        public bool Changed
        {
            // True only after an OK close in which the name, description, option count or some
            // option text differed; a Cancel close leaves it false.
            get { return changed; }
        }

        /// <summary>
        /// Determine if the user has the ability to edit the model columns
        /// </summary>
        public bool EnableChangingOptions
        {
            get
            {
                // With adding enabled the grid shows one trailing blank row for new entries, so
                // this flag also tells CmdOk and ActionClosing whether Rows.Count includes that
                // placeholder row.
                return dataGridViewMain.AllowUserToAddRows;
            }
            set
            {
                dataGridViewMain.AllowUserToAddRows = value;
                // Adding and deleting are switched together, so the one getter can report both.
                dataGridViewMain.AllowUserToDeleteRows = value;
            }
        }

        // Event handlers

        /// <summary>
        /// Event handler for clicking 'OK'
        /// </summary>
        private void buttonOk_Click (object sender, EventArgs e)
        {
            CmdOk();
        }

        /// <summary>
        /// Event handler for clicking 'Cancel'
        /// </summary>
        private void buttonCancel_Click (object sender, EventArgs e)
        {
            CmdCancel();
        }

        /// <summary>
        /// Event handler for closing the dialog form
        /// </summary>
        private void ModelDialog_FormClosing (object sender, FormClosingEventArgs e)
        {
            // Runs for every close, whether from OK, Cancel or the title-bar close box, so all
            // outcomes pass through ActionClosing.
            ActionClosing();	
        }

        // Private methods

        /// <summary>
        /// Reflect any changes in the attached model
        /// </summary>
        private void ActionClosing ()
        {
            // DialogResult is OK only when CmdOk passed validation and set it before closing;
            // every other close takes the else branch and is reported as Cancel.
            string name, description, s;
            int numberColumns, numberRows, i;

            // If the user wants to close the box with an OK
            if ( this.DialogResult == DialogResult.OK )
            {
                // Check for name/description values
                name = textBoxName.Text.Trim();
                // Both values are trimmed before comparing and storing, so spaces added or removed
                // at the ends do not count as a change.
                description = textBoxDescription.Text.Trim();
                s = "";

                // Apply changes (if any)
                if ( this.o.Name != name ) 
                {
                    changed = true;
                    this.o.Name = name;
                }
                if ( this.o.Description != description ) 
                {
                    changed = true;
                    this.o.Description = description;
                }

                // Calculate rows
                numberColumns = (this.EnableChangingOptions ? 1 : 0);
                // Removes the placeholder row from the count. Example: three options with adding
                // enabled gives Rows.Count 4 and numberRows 3; with adding disabled Rows.Count is
                // used as it is.
                numberRows = this.dataGridViewMain.Rows.Count - numberColumns;

                // Check for change in number of columns
                if ( this.o.Options.Count != numberRows ) 
                {
                    // A different row count already proves a change, so the cell-by-cell
                    // comparison is skipped.
                    changed = true;                        
                }
                else 
                {
                    // Check all names
                    for ( i = 0 ; i < numberRows ; i++ )
                    {
                        // Cell values are read without a null check; on this path CmdOk has
                        // already rejected null and blank cells before DialogResult became OK.
                        s = this.dataGridViewMain.Rows[i].Cells[0].Value.ToString();
                        // The comparison is exact and by position, so reordering options or
                        // changing letter case counts as a change. The cell text is not trimmed
                        // here.
                        if ( this.o.Options[i] != s ) 
                            changed = true;
                    }
                }

                // Apply changes
                this.o.Options.Clear();
                // The list is cleared and refilled from the grid even when nothing differed, so
                // after an OK close the model holds exactly the grid's rows in grid order.
                for ( i = 0 ; i < numberRows ; i++ )
                    this.o.Options.Add( 
                        this.dataGridViewMain.Rows[i].Cells[0].Value.ToString() );
            }
            else
            {
                // Turns closes from the Cancel button, the close box and any other non-OK route
                // into a Cancel result for the caller.
                this.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Handle 'Cancel'
        /// </summary>
        private void CmdCancel ()
        {	
            // Close raises FormClosing while DialogResult is still not OK, so ActionClosing
            // discards the edits.
            this.Close();
        }

        /// <summary>
        /// Handle 'OK'
        /// </summary>
        private void CmdOk ()
        {
            int numberColumns;
            int numberRows;
            int i;

            // Check data entry
            if ( this.textBoxName.Text.Trim().Length == 0 )
            {
                // Showing the message without closing keeps the dialog open, so the user can enter
                // a name and press OK again.
                MessageBox.Show
                (
                    "The model must have a name.",
                    "Data Entry Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }
            else
            {
                // Check options data entry
                numberColumns = (this.EnableChangingOptions ? 1 : 0);
                // Same placeholder arithmetic as in ActionClosing, so the blank new-entry row is
                // not reported as an empty option.
                numberRows = 
                    this.dataGridViewMain.Rows.Count - numberColumns;
                for ( i = 0 ; i < numberRows ; i++ )
                {
                    // A cell that was never edited holds null, and a cell of spaces trims to
                    // empty; both are rejected.
                    if
                    (
                        this.dataGridViewMain.Rows[i].Cells[0].Value == null ||
                        this.dataGridViewMain.Rows[i].Cells[0].Value.ToString().
                        Trim().Length == 0
                    )
                    {
                        MessageBox.Show
                        (
                            "One of the columns is empty.  You cannot have " +
                            "an empty column.",
                            "Data Entry Error",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error
                        );
                        // Returning before DialogResult is set keeps the dialog open and stops at
                        // the first blank cell found.
                        return;
                    }
                }

                // This must be set before Close, because ActionClosing reads it during FormClosing
                // to decide whether to apply the edits.
                this.DialogResult = DialogResult.OK;

                // Close form
                this.Close();
            }
        }

        // Window Designer Private methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on an explicit Dispose, not on the finalizer
            // path.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Initialize the form
        /// </summary>
        private void InitializeComponent ()
        {
            // Designer layout: builds the name box, a multi-line description box, a one-column
            // option grid and the OK and Cancel buttons, and wires the button clicks and
            // FormClosing to the handlers above.
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModelDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.dataGridViewMain = new System.Windows.Forms.DataGridView();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.ColumnOption = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMain)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name:";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(56, 6);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(304, 20);
            this.textBoxName.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Description:";
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.AcceptsReturn = true;
            // With AcceptsReturn set, Enter inside the description inserts a line break instead of
            // pressing the form's OK button.
            this.textBoxDescription.AcceptsTab = true;
            this.textBoxDescription.Location = new System.Drawing.Point(15, 66);
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxDescription.Size = new System.Drawing.Size(345, 97);
            this.textBoxDescription.TabIndex = 3;
            // 
            // dataGridViewMain
            // 
            this.dataGridViewMain.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            // This single column is the Cells[0] that CmdOk and ActionClosing read for every row.
            this.dataGridViewMain.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnOption});
            this.dataGridViewMain.Location = new System.Drawing.Point(15, 184);
            this.dataGridViewMain.Name = "dataGridViewMain";
            this.dataGridViewMain.Size = new System.Drawing.Size(345, 181);
            this.dataGridViewMain.TabIndex = 4;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(204, 385);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 5;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // The form's AcceptButton also routes Enter here, so keyboard OK still goes through
            // CmdOk's validation. No CancelButton is set, so Escape is not mapped to Cancel.
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(285, 385);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ColumnOption
            // 
            this.ColumnOption.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnOption.HeaderText = "Columns";
            this.ColumnOption.Name = "ColumnOption";
            // 
            // ModelDialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(378, 419);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.dataGridViewMain);
            this.Controls.Add(this.textBoxDescription);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ModelDialog";
            this.Text = "Model Properties";
            // This hook is where the edits are applied or discarded, whichever way the form is
            // closed.
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ModelDialog_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMain)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.Windows.Forms.DataGridView dataGridViewMain;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private DataGridViewTextBoxColumn ColumnOption;

        // Private fields
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The model being edited. Only the model constructor sets it.
        /// </summary>
        private Model o;
        private bool changed;
    }
}
