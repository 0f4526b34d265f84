/*
 * Shows the program's title and the executing assembly's version in a fixed dialog. OK is both the
 * accept and the cancel button, so Enter, Escape and the button all close it with DialogResult.OK.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor
{
	/// <summary>
	/// Names the program and its version.
	/// </summary>
	public class AboutDialogBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label titleLabel;
		private System.Windows.Forms.Label versionLabel;
		private System.Windows.Forms.Button okButton;

		public AboutDialogBox()
		{
			InitializeComponent();
			versionLabel.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.titleLabel = new System.Windows.Forms.Label();
			this.versionLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Location = new System.Drawing.Point(12, 15);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(330, 20);
			this.titleLabel.Text = "PCC+ Knowledgebase + Well Child Patient Education";
			// 
			// versionLabel
			// 
			this.versionLabel.Location = new System.Drawing.Point(12, 40);
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.Size = new System.Drawing.Size(330, 20);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(267, 72);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "OK";
			// 
			// AboutDialogBox
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(354, 107);
			this.Controls.Add(this.titleLabel);
			this.Controls.Add(this.versionLabel);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutDialogBox";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
