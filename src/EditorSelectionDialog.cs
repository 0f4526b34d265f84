/*
 * The caller fills Editors, sets Editor to the preselection and shows the dialog. On Load the
 * combo box lists the preselection first when it is not among Editors, then each editor, and
 * selects the preselection. OK closes the dialog only when the selected item is not a NoEditor,
 * and stores that item in Editor. Cancel closes it and leaves Editor as it was. AutoOpen reads the
 * check box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor
{
	/// <summary>
	/// Lets the user choose one of the knowledge base editors; OK is taken only for a real editor.
	/// </summary>
	public class EditorSelectionDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label promptLabel;
		private System.Windows.Forms.ComboBox editorComboBox;
		private System.Windows.Forms.CheckBox autoOpenCheckBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		/// <summary>
		/// Read once, on Load, so editors added after the dialog has loaded never reach the combo
		/// box.
		/// </summary>
		private List<Editor> _editors = new List<Editor>();
		private Editor _editor = null;

		public EditorSelectionDialog()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.promptLabel = new System.Windows.Forms.Label();
			this.editorComboBox = new System.Windows.Forms.ComboBox();
			this.autoOpenCheckBox = new System.Windows.Forms.CheckBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// promptLabel
			// 
			this.promptLabel.Location = new System.Drawing.Point(12, 12);
			this.promptLabel.Name = "promptLabel";
			this.promptLabel.Size = new System.Drawing.Size(300, 20);
			this.promptLabel.Text = "Knowledge base to edit:";
			// 
			// editorComboBox
			// 
			this.editorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.editorComboBox.Location = new System.Drawing.Point(12, 35);
			this.editorComboBox.Name = "editorComboBox";
			this.editorComboBox.Size = new System.Drawing.Size(300, 21);
			this.editorComboBox.TabIndex = 0;
			// 
			// autoOpenCheckBox
			// 
			this.autoOpenCheckBox.Location = new System.Drawing.Point(12, 65);
			this.autoOpenCheckBox.Name = "autoOpenCheckBox";
			this.autoOpenCheckBox.Size = new System.Drawing.Size(300, 20);
			this.autoOpenCheckBox.TabIndex = 1;
			this.autoOpenCheckBox.Text = "Open this editor automatically next time";
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(156, 100);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(237, 100);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			// 
			// EditorSelectionDialog
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(324, 137);
			this.Controls.Add(this.promptLabel);
			this.Controls.Add(this.editorComboBox);
			this.Controls.Add(this.autoOpenCheckBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditorSelectionDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Select Editor";
			this.Load += new System.EventHandler(this.EditorSelectionDialog_Load);
			this.ResumeLayout(false);
		}
		#endregion

		public List<Editor> Editors {
			get {
				return _editors;
			}
			set {
				_editors = value;
			}
		}

		/// <summary>
		/// The editor preselected when the dialog opens, and the one chosen after OK.
		/// </summary>
		public Editor Editor {
			get {
				return _editor;
			}
			set {
				_editor = value;
			}
		}

		public bool AutoOpen {
			get {
				return autoOpenCheckBox.Checked;
			}
		}

		private void EditorSelectionDialog_Load(object sender, EventArgs e)
		{
			// A preselected editor that is not in the list, such as NoEditor, leads the list.
			if (!Editors.Contains(Editor)) {
				editorComboBox.Items.Add(Editor);
			}
			foreach (Editor editor in Editors) {
				editorComboBox.Items.Add(editor);
			}
			editorComboBox.SelectedItem = Editor;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Returning leaves DialogResult at None, so the dialog stays open. The OK button has
			// no DialogResult of its own, so only the assignment below closes the dialog.
			if (editorComboBox.SelectedItem is NoEditor) {
				return;
			}
			Editor = (Editor)editorComboBox.SelectedItem;
			DialogResult = DialogResult.OK;
		}
	}
}
