using System;
using System.Drawing;
using System.Windows.Forms;

namespace FileNameNS
{
    /// <summary>
    /// Asks for a new name for the picture on show. lblOldName shows the old name; tbNewName
    /// holds the new one when the dialog closes, and is left empty by Cancel.
    /// </summary>
    public class FileName : System.Windows.Forms.Form
    {
        public Label lblOldName;
        public TextBox tbNewName;
        private Button btnOK;
        private Button btnCancel;

        public FileName()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

/// <summary>
/// Required method for Designer support - do not modify
/// the contents of this method with the code editor.
/// </summary>
private void InitializeComponent() {
	this.lblOldName = new System.Windows.Forms.Label();
	this.tbNewName = new System.Windows.Forms.TextBox();
	this.btnOK = new System.Windows.Forms.Button();
	this.btnCancel = new System.Windows.Forms.Button();
	this.SuspendLayout();
	// 
	// lblOldName
	// 
	this.lblOldName.AutoSize = true;
	this.lblOldName.Location = new System.Drawing.Point(12, 9);
	this.lblOldName.Name = "lblOldName";
	this.lblOldName.Size = new System.Drawing.Size(0, 13);
	this.lblOldName.TabIndex = 0;
	// 
	// tbNewName
	// 
	this.tbNewName.Location = new System.Drawing.Point(12, 30);
	this.tbNewName.Name = "tbNewName";
	this.tbNewName.Size = new System.Drawing.Size(268, 20);
	this.tbNewName.TabIndex = 1;
	// 
	// btnOK
	// 
	this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
	this.btnOK.Location = new System.Drawing.Point(124, 60);
	this.btnOK.Name = "btnOK";
	this.btnOK.Size = new System.Drawing.Size(75, 23);
	this.btnOK.TabIndex = 2;
	this.btnOK.Text = "OK";
	// 
	// btnCancel
	// 
	this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
	this.btnCancel.Location = new System.Drawing.Point(205, 60);
	this.btnCancel.Name = "btnCancel";
	this.btnCancel.Size = new System.Drawing.Size(75, 23);
	this.btnCancel.TabIndex = 3;
	this.btnCancel.Text = "Cancel";
	// 
	// FileName
	// 
	this.AcceptButton = this.btnOK;
	this.CancelButton = this.btnCancel;
	this.ClientSize = new System.Drawing.Size(292, 93);
	this.Controls.Add(this.btnCancel);
	this.Controls.Add(this.btnOK);
	this.Controls.Add(this.tbNewName);
	this.Controls.Add(this.lblOldName);
	this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
	this.MaximizeBox = false;
	this.MinimizeBox = false;
	this.Name = "FileName";
	this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
	this.Text = "New name";
	this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FileName_FormClosing);
	this.ResumeLayout(false);
	this.PerformLayout();

}

        /// <summary>
        /// Closed any way but OK, the new name is emptied, which tells the caller to rename
        /// nothing.
        /// </summary>
        private void FileName_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (this.DialogResult != DialogResult.OK)
                tbNewName.Text = string.Empty;
        }
    }
}
