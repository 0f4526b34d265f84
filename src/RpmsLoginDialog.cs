/*
 * Loads the saved server and port into the form, or an empty server and 9200 when none are saved.
 * OK writes them back to the LocalConfiguration and saves it before the dialog closes. The caller
 * then uses BrokerInfo, which logs in with the form's current fields and keeps the connection.
 */
using System;
using System.Windows.Forms;
using IndianHealthService.BMXNet;

namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor
{
	/// <summary>
	/// Asks for the RPMS server and the user's access and verify codes. The server and port are kept
	/// in the settings file.
	/// </summary>
	public class RpmsLoginDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label serverLabel;
		private System.Windows.Forms.Label portLabel;
		private System.Windows.Forms.Label accessCodeLabel;
		private System.Windows.Forms.Label verifyCodeLabel;
		private System.Windows.Forms.TextBox serverTextBox;
		private System.Windows.Forms.NumericUpDown portUpDown;
		private System.Windows.Forms.TextBox accessCodeTextBox;
		private System.Windows.Forms.TextBox verifyCodeTextBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		private LocalConfiguration _config;
		private BMXNetConnectInfo _brokerInfo = null;

		public RpmsLoginDialog(LocalConfiguration config)
		{
			InitializeComponent();
			_config = config;
			serverTextBox.Text = config.Get("Server", "");
			// InitializeComponent has already set Maximum to 65535, so a stored port outside 0 to
			// 65535 makes this assignment throw.
			portUpDown.Value = config.Get("Port", 9200);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.serverLabel = new System.Windows.Forms.Label();
			this.portLabel = new System.Windows.Forms.Label();
			this.accessCodeLabel = new System.Windows.Forms.Label();
			this.verifyCodeLabel = new System.Windows.Forms.Label();
			this.serverTextBox = new System.Windows.Forms.TextBox();
			this.portUpDown = new System.Windows.Forms.NumericUpDown();
			this.accessCodeTextBox = new System.Windows.Forms.TextBox();
			this.verifyCodeTextBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.portUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// serverLabel
			// 
			this.serverLabel.Location = new System.Drawing.Point(12, 15);
			this.serverLabel.Name = "serverLabel";
			this.serverLabel.Size = new System.Drawing.Size(90, 20);
			this.serverLabel.Text = "Server:";
			// 
			// serverTextBox
			// 
			this.serverTextBox.Location = new System.Drawing.Point(108, 12);
			this.serverTextBox.Name = "serverTextBox";
			this.serverTextBox.Size = new System.Drawing.Size(180, 20);
			this.serverTextBox.TabIndex = 0;
			// 
			// portLabel
			// 
			this.portLabel.Location = new System.Drawing.Point(12, 45);
			this.portLabel.Name = "portLabel";
			this.portLabel.Size = new System.Drawing.Size(90, 20);
			this.portLabel.Text = "Port:";
			// 
			// portUpDown
			// 
			this.portUpDown.Location = new System.Drawing.Point(108, 42);
			this.portUpDown.Maximum = 65535;
			this.portUpDown.Name = "portUpDown";
			this.portUpDown.Size = new System.Drawing.Size(80, 20);
			this.portUpDown.TabIndex = 1;
			// 
			// accessCodeLabel
			// 
			this.accessCodeLabel.Location = new System.Drawing.Point(12, 75);
			this.accessCodeLabel.Name = "accessCodeLabel";
			this.accessCodeLabel.Size = new System.Drawing.Size(90, 20);
			this.accessCodeLabel.Text = "Access Code:";
			// 
			// accessCodeTextBox
			// 
			this.accessCodeTextBox.Location = new System.Drawing.Point(108, 72);
			this.accessCodeTextBox.Name = "accessCodeTextBox";
			this.accessCodeTextBox.PasswordChar = '*';
			this.accessCodeTextBox.Size = new System.Drawing.Size(180, 20);
			this.accessCodeTextBox.TabIndex = 2;
			// 
			// verifyCodeLabel
			// 
			this.verifyCodeLabel.Location = new System.Drawing.Point(12, 105);
			this.verifyCodeLabel.Name = "verifyCodeLabel";
			this.verifyCodeLabel.Size = new System.Drawing.Size(90, 20);
			this.verifyCodeLabel.Text = "Verify Code:";
			// 
			// verifyCodeTextBox
			// 
			this.verifyCodeTextBox.Location = new System.Drawing.Point(108, 102);
			this.verifyCodeTextBox.Name = "verifyCodeTextBox";
			this.verifyCodeTextBox.PasswordChar = '*';
			this.verifyCodeTextBox.Size = new System.Drawing.Size(180, 20);
			this.verifyCodeTextBox.TabIndex = 3;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(132, 140);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 4;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(213, 140);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			// 
			// RpmsLoginDialog
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(304, 177);
			this.Controls.Add(this.serverLabel);
			this.Controls.Add(this.serverTextBox);
			this.Controls.Add(this.portLabel);
			this.Controls.Add(this.portUpDown);
			this.Controls.Add(this.accessCodeLabel);
			this.Controls.Add(this.accessCodeTextBox);
			this.Controls.Add(this.verifyCodeLabel);
			this.Controls.Add(this.verifyCodeTextBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RpmsLoginDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "RPMS Login";
			((System.ComponentModel.ISupportInitialize)(this.portUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void okButton_Click(object sender, EventArgs e)
		{
			// Only the server and port are stored. The access and verify codes stay in the form.
			_config.Put("Server", serverTextBox.Text);
			_config.Put("Port", (int)portUpDown.Value);
			_config.Write();
		}

		/// <summary>
		/// Connects on the first call and hands back the same connection afterwards. A refused
		/// login raises BMXNetException.
		/// </summary>
		public BMXNetConnectInfo BrokerInfo()
		{
			// Connect throws before the field is set, so after a refused login the next call tries
			// again. Once the connection is set, later edits to the fields are ignored.
			if (_brokerInfo == null) {
				BMXNetConnectInfo info = new BMXNetConnectInfo();
				info.Connect(serverTextBox.Text, (int)portUpDown.Value, accessCodeTextBox.Text, verifyCodeTextBox.Text);
				_brokerInfo = info;
			}
			return _brokerInfo;
		}
	}
}
