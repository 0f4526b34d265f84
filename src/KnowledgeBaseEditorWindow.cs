/*
 * Hosts a grid-based editor for several knowledge-base tables, where one Editor object at a time
 * supplies the data, fills the grid and saves changes. On load it reads local settings, registers
 * the four editors and, unless Alt is held, logs in over BMXNet, hands each editor the RPC session
 * and checks the user's privileges through an RPC. It then opens an editor, either the remembered
 * one or one picked in a dialog, and runs SetupToolBar, RefreshGrid and UpdateTitle in that order.
 * Menu items and toolbar buttons lead to the same save, refresh, exit and filter/group-by actions,
 * and grid edit events call UpdateCues to enable or disable Save and Refresh.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Collections.Generic;
using System.Security.Policy;
using System.Drawing.Drawing2D;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;

using System.ComponentModel.Design;

using IndianHealthService.BMXNet;
using IndianHealthService.BMXNet.Desktop;

namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor
{
	/// <summary>
	/// Main window of the knowledge base editor.
	/// </summary>
	public class KnowledgeBaseEditorWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private Infragistics.Win.UltraWinGrid.UltraGrid kbGrid;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Form1_Toolbars_Dock_Area_Left;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Form1_Toolbars_Dock_Area_Right;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Form1_Toolbars_Dock_Area_Top;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Form1_Toolbars_Dock_Area_Bottom;
		public Infragistics.Win.UltraWinToolbars.UltraToolbarsManager toolbarManager;
		private System.Windows.Forms.MenuItem showFilterMenu;
		private System.Windows.Forms.MenuItem showGroupByMenu;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem viewMenu;
		private System.Windows.Forms.MenuItem changeEditorMenuItem;
		private System.Windows.Forms.MenuItem menuItem10;
	
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Stored here when the login succeeds in Form1_Load; stays null when login is skipped with
		/// Alt.
		/// </summary>
		private DesktopSession _session = null;
		private DesktopFramework _framework = null;
		private LocalConfiguration _config = null;
		/// <summary>
		/// Every editor the user can choose from, in the order the selection dialog receives them;
		/// filled once in Form1_Load.
		/// </summary>
		private List<Editor> _editors = new List<Editor>();
		/// <summary>
		/// The editor that owns the grid's data. After Form1_Load starts it is never null: a
		/// NoEditor takes its place whenever nothing real is open, so members such as Title and
		/// HasChanges can be called without a null check.
		/// </summary>
		private Editor activeEditor = null;
		/// <summary>
		/// These two flags mirror the Filter and Group By toolbar buttons and the matching View
		/// menu checks; the handlers below keep all three in step.
		/// </summary>
		private bool _showFilter;
		private bool _showGroupBy;
		/// <summary>
		/// Cleared on a successful save and on every RefreshGrid; UpdateCues ORs it with the
		/// editor's own change flag.
		/// </summary>
		private bool _isDirty = false;

		public KnowledgeBaseEditorWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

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
			// Detached first: Mono's menu code fails on a form closed while it loads.
			Menu = null;
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(KnowledgeBaseEditorWindow));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.changeEditorMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.viewMenu = new System.Windows.Forms.MenuItem();
            this.showFilterMenu = new System.Windows.Forms.MenuItem();
            this.showGroupByMenu = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.kbGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.toolbarManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._Form1_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._Form1_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._Form1_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._Form1_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            ((System.ComponentModel.ISupportInitialize)(this.kbGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarManager)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.viewMenu,
            this.menuItem2});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem5,
            this.menuItem7,
            this.menuItem4,
            this.changeEditorMenuItem,
            this.menuItem10,
            this.menuItem3});
            this.menuItem1.Text = "RPMS";
            this.menuItem1.Popup += new System.EventHandler(this.menuItem1_Popup);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 0;
            this.menuItem5.Text = "Save";
            this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 1;
            this.menuItem7.Text = "Refresh";
            this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 2;
            this.menuItem4.Text = "-";
            // 
            // changeEditorMenuItem
            // 
            this.changeEditorMenuItem.Index = 3;
            this.changeEditorMenuItem.Text = "Change Editor...";
            this.changeEditorMenuItem.Click += new System.EventHandler(this.changeEditorMenuItem_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 4;
            this.menuItem10.Text = "-";
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 5;
            this.menuItem3.Text = "E&xit";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // viewMenu
            // 
            this.viewMenu.Index = 1;
            this.viewMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.showFilterMenu,
            this.showGroupByMenu});
            this.viewMenu.Text = "View";
            // 
            // showFilterMenu
            // 
            this.showFilterMenu.Index = 0;
            this.showFilterMenu.Text = "Show Filter";
            this.showFilterMenu.Click += new System.EventHandler(this.showFilterMenu_Click);
            // 
            // showGroupByMenu
            // 
            this.showGroupByMenu.Index = 1;
            this.showGroupByMenu.Text = "Show Group By";
            this.showGroupByMenu.Click += new System.EventHandler(this.showGroupByMenu_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 2;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem9});
            this.menuItem2.Text = "Help";
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 0;
            this.menuItem9.Text = "About...";
            this.menuItem9.Click += new System.EventHandler(this.menuItem9_Click);
            // 
            // kbGrid
            // 
            this.kbGrid.DisplayLayout.GroupByBox.Hidden = true;
            this.kbGrid.DisplayLayout.MaxColScrollRegions = 1;
            this.kbGrid.DisplayLayout.MaxRowScrollRegions = 1;
            this.kbGrid.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            this.kbGrid.DisplayLayout.Override.CellPadding = 0;
            this.kbGrid.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.kbGrid.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToLastItem;
            this.kbGrid.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.kbGrid.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.kbGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kbGrid.ExitEditModeOnLeave = false;
            this.kbGrid.Location = new System.Drawing.Point(0, 0);
            this.kbGrid.Name = "kbGrid";
            this.kbGrid.Size = new System.Drawing.Size(936, 545);
            this.kbGrid.TabIndex = 0;
            this.kbGrid.AfterExitEditMode += new System.EventHandler(this.kbGrid_AfterExitEditMode);
            this.kbGrid.AfterRowUpdate += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.kbGrid_AfterRowUpdate);
            this.kbGrid.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.kbGrid_CellChange);
            this.kbGrid.AfterCellUpdate += new Infragistics.Win.UltraWinGrid.CellEventHandler(this.kbGrid_AfterCellUpdate);
            this.kbGrid.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.kbGrid_InitializeLayout);
            // 
            // toolbarManager
            // 
            this.toolbarManager.DesignerFlags = 1;
            this.toolbarManager.DockWithinContainer = this;
            this.toolbarManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.toolbarManager_ToolClick);
            this.toolbarManager.ToolValueChanged += new Infragistics.Win.UltraWinToolbars.ToolEventHandler(this.toolbarManager_ToolValueChanged);
            // 
            // _Form1_Toolbars_Dock_Area_Left
            // 
            this._Form1_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._Form1_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
            this._Form1_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._Form1_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Form1_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 0);
            this._Form1_Toolbars_Dock_Area_Left.Name = "_Form1_Toolbars_Dock_Area_Left";
            this._Form1_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 545);
            this._Form1_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarManager;
            // 
            // _Form1_Toolbars_Dock_Area_Right
            // 
            this._Form1_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._Form1_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
            this._Form1_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._Form1_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Form1_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(936, 0);
            this._Form1_Toolbars_Dock_Area_Right.Name = "_Form1_Toolbars_Dock_Area_Right";
            this._Form1_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 545);
            this._Form1_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarManager;
            // 
            // _Form1_Toolbars_Dock_Area_Top
            // 
            this._Form1_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._Form1_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
            this._Form1_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._Form1_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Form1_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._Form1_Toolbars_Dock_Area_Top.Name = "_Form1_Toolbars_Dock_Area_Top";
            this._Form1_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(936, 0);
            this._Form1_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarManager;
            // 
            // _Form1_Toolbars_Dock_Area_Bottom
            // 
            this._Form1_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._Form1_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
            this._Form1_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._Form1_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._Form1_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 545);
            this._Form1_Toolbars_Dock_Area_Bottom.Name = "_Form1_Toolbars_Dock_Area_Bottom";
            this._Form1_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(936, 0);
            this._Form1_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarManager;
            // 
            // KnowledgeBaseEditorWindow
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(936, 545);
            this.Controls.Add(this.kbGrid);
            this.Controls.Add(this._Form1_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._Form1_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._Form1_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._Form1_Toolbars_Dock_Area_Bottom);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "PCC+ Knowledgebase + Well Child Patient Education";
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.kbGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarManager)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
	
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Form1_Load does the setup work (login, editor choice, first data load) and may close
			// the form before it is shown.
			Application.Run(new KnowledgeBaseEditorWindow());
		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			// The return value is ignored here; SaveChanges reports the result to the user itself.
			SaveChanges();
		}

		/// <summary>
		/// Returns the editor's save result, and false when no editor is set. The wait cursor is
		/// restored in a finally block so that an exception from the editor cannot leave it stuck.
		/// UpdateCues runs in every case so the Save and Refresh buttons match the new state.
		/// </summary>
		public bool SaveChanges()
		{
			bool rslt = false;
			if (activeEditor != null) {
				Cursor = Cursors.WaitCursor;
				try {
					rslt = activeEditor.SaveChanges();
				} finally {
					Cursor = Cursors.Default;		
				}
				if (rslt) {
					IsDirty = false;
					MessageBox.Show("Successfully saved changes.");
				} else {
					MessageBox.Show("Unable to save changes.");
				}
			}
			UpdateCues();
			return rslt;
		}

		public List<Editor> Editors {
			get {
				return _editors;
			}
			set {
				_editors = value;
			}
		}

		public DesktopSession Session {
			get {
				return _session;
			}
			set {
				_session = value;
			}
		}
		public DesktopFramework Framework {
			get {
				return _framework;
			}
			set {
				_framework = value;
			}
		}
	
		private void Form1_Load(object sender, System.EventArgs e)
		{
			// A placeholder editor is set first so that UpdateTitle and later calls have an object
			// to use even if the load ends early.
			activeEditor = new NoEditor();
			UpdateTitle();
			Config = new LocalConfiguration();
			// Settings are kept in a per-user application-data subfolder. CreateDirectory does
			// nothing if the folder already exists, so Read always has a folder to look in.
			String configFolder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GARRALIN"), "WCM");
			Directory.CreateDirectory(configFolder);
			Config.Read(Path.Combine(configFolder, "kb.xml"));
			Editors.Add(new PatientEducationTopicsEditor());
			Editors.Add(new AutismScreeningQuestionsEditor());
			Editors.Add(new DevelopmentScreeningQuestionsEditor());
			Editors.Add(new PeriodicExamsEditor());
			
			

			Editor initialEditor = null;
			// Holding Alt while the window loads skips the login completely: no session is opened,
			// the editors get no Bmx, and RefreshGrid also skips loading data.
			if (!IsAlt()) {
				RpmsLoginDialog loginDialog = new RpmsLoginDialog(Config);
				// A cancelled login, a failed connection, a missing privilege or a BMXNet error
				// each close the window and return early, so no editor is ever opened without a
				// session.
				if(loginDialog.ShowDialog()==DialogResult.Cancel) {
					Close();
					return;
				}
			    try {	
					BMXNetConnectInfo info = loginDialog.BrokerInfo();
					if (info.Connected) {
						BMXNetSession sess = info.NetLib.OpenRpcSession();
						// Each registered editor gets the same RPC session, not just the one that
						// will be opened, so switching editors later needs no new login.
						foreach (Editor ed in Editors) {
							ed.Bmx = sess;
						}
						Framework = DesktopFramework.OpenOn(sess);
						Session = Framework.OpenSession();
						// The privilege RPC takes the user's IEN, and only the exact reply "1"
						// lets the load go on.
						if ("1".Equals(sess.TransmitRPC("VEN WCM GUI PRIVELEGES", Session.User.Ien, "VEN RPC"))) {
						  // good to go.
						} else {
						  MessageBox.Show(this, "You do not have the required privileges.  Contact your site manager.  The application will now exit.", "Login Failed");
						  Close();
						  return;
						}
					} else {
						Close();
						return;
					}
				} catch (BMXNetException ex) {
					// Keeps only the text before the first "  at", dropping any stack trace
					// carried in the message; for example "Bad password  at X.Y()" is shown as
					// "Bad password".
					MessageBox.Show(ex.Message.Contains("  at") ? ex.Message.Substring(0, ex.Message.IndexOf("  at")) : ex.Message, "Login Failed");
					Close();
					return;
				}
                
			}

            // Open the last edited item (AutoOpen) if the option is set.
			if (Config.Get("AutoOpen", false)) {
				// Every editor is checked and the last one whose Title matches the saved
				// AutoEditor becomes the initial editor. When no title matches, initialEditor
				// stays null and the selection dialog below opens.
				foreach (Editor editor in Editors) {
					if (editor.Title.Equals(Config.Get("AutoEditor", ""))) {
						initialEditor = editor;
					}
				}
			}
            // Otherwise, show the editor selection dialog.
		    if (initialEditor == null) {
                // A null result means the dialog was cancelled, which ends the application.
                initialEditor = SelectEditor();
                if(initialEditor == null) {
					Close();
					return;
				}
			}
			activeEditor = initialEditor;
			// SetupToolBar must run before RefreshGrid, because RefreshGrid calls ResetTools and
			// UpdateCues, and those look up tools on the "Primary" toolbar that SetupToolBar
			// creates.
			SetupToolBar();
			RefreshGrid();
			UpdateTitle();
		}

		protected void UpdateTitle() 
		{
			// With no real editor open this shows the title of the NoEditor placeholder.
			Text = "PCC + KnowledgeBase + " + activeEditor.Title;
		}

		public LocalConfiguration Config {
			get {
				return _config;
			}
			set {
				_config = value;
			}
		}
	
		private bool IsAlt() 
		{
			// Reads the modifier keys held at the moment of the call, so each check reflects the
			// keyboard at that time.
			return ((ModifierKeys & Keys.Alt) == Keys.Alt);
		}

		/// <summary>
		/// Returns the chosen editor, or null on cancel. The dialog opens with the editor last used
		/// already selected, falling back to a NoEditor. On OK the choice is saved as both
		/// LastEditor and AutoEditor together with the auto-open flag, and the configuration file
		/// is written right away so the next start can auto-open it.
		/// </summary>
		public Editor SelectEditor()
		{
			Editor initialEditor = new NoEditor();
			foreach (Editor editor in Editors) {
				if (editor.Title.Equals(Config.Get("LastEditor", ""))) {
					initialEditor = editor;
				}
			}
			EditorSelectionDialog selDialog = new EditorSelectionDialog();
			selDialog.Editors = Editors;
			selDialog.Editor = initialEditor;
				
			if (selDialog.ShowDialog()==DialogResult.OK) {
					Config.Put("LastEditor", selDialog.Editor.Title);
					Config.Put("AutoEditor", selDialog.Editor.Title);
					Config.Put("AutoOpen", selDialog.AutoOpen);
					Config.Write();
					return selDialog.Editor;
			}
			return null;
		}
	
		/// <summary>
		/// Backs both the Refresh menu item and the toolbar button. Nothing happens unless the
		/// editor reports changes; after the user confirms, RefreshGrid reloads from the source and
		/// the edits are discarded.
		/// </summary>
		public void CancelChanges()
		{
			if (activeEditor.HasChanges()) {
				if (MessageBox.Show("Is it OK to discard your changes?", "Cancel Changes", MessageBoxButtons.OKCancel)==DialogResult.OK) {
					RefreshGrid();
				}
			}
		}

		public void RefreshGrid()
		{
			try {
				Cursor = Cursors.WaitCursor;
				IsDirty = false;
				// MainWindow is set before RefreshData so the editor can reach this window while
				// it loads.
				activeEditor.MainWindow = this;
				if (!IsAlt()) {
					activeEditor.RefreshData();
					// When the editor reports it has no data, its DataIssueMessage is shown and a
					// NoEditor takes its place, which then fills the grid in place of the failed
					// editor.
					if (!activeEditor.HasData) {
						MessageBox.Show(activeEditor.DataIssueMessage, "Unable to Access Data");
						activeEditor = new NoEditor();
					}
					activeEditor.UpdateGrid(kbGrid);
				}

				// These layout settings are applied on every refresh, even when Alt skipped
				// loading, so the grid always starts with filtering off and the group-by box
				// hidden.
				kbGrid.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
				kbGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
				kbGrid.DisplayLayout.Override.RowAlternateAppearance.BackColor = Color.LightGray;
				kbGrid.DisplayLayout.Override.FilterUIType = FilterUIType.FilterRow;
				kbGrid.DisplayLayout.Bands[0].Override.AllowRowFiltering = DefaultableBoolean.False;
				kbGrid.DisplayLayout.Override.AllowRowFiltering = DefaultableBoolean.False;
				kbGrid.DisplayLayout.Override.SpecialRowSeparator = Infragistics.Win.UltraWinGrid.SpecialRowSeparator.TemplateAddRow;
				kbGrid.DisplayLayout.Override.SpecialRowSeparatorAppearance.BackColor = Color.DimGray;
				kbGrid.DisplayLayout.GroupByBox.Hidden = true;
				// ResetTools turns filter and group-by off in the flags, the menu checks and the
				// toolbar buttons, so they agree with the grid settings made just above.
				ResetTools();
				UpdateCues();
			} finally {
				Cursor = Cursors.Default;
			}
		}

		public bool ShowFilter {
			set {
				_showFilter=value;
			}
			get {
				return _showFilter;
			}
		}
		public bool IsDirty {
			set {
				_isDirty = value;
			}
			get {
				return _isDirty;
			}
		}
		public bool ShowGroupBy {
			set {
				_showGroupBy=value;
			}
			get {
				return _showGroupBy;
			}
		}
		
		/// <summary>
		/// Returns false when the user picks Cancel or the save fails, keeping the active editor. In
		/// every other case the active editor is replaced by NoEditor.
		/// </summary>
		public bool CloseEditor() 
		{
			// The Yes branch returns false if the save fails, so the user keeps the editor and its
			// unsaved edits. UpdateCues and the cursor reset still run in the finally block.
			if (activeEditor.HasChanges()) {
				DialogResult rslt = MessageBox.Show("Do you want to save the changes?", "Closing Editor", MessageBoxButtons.YesNoCancel);
				if (rslt == DialogResult.Yes) {
				    try {					
					    Cursor = Cursors.WaitCursor;
						if (!SaveChanges()) {
							return false;
						}
					} finally {
						UpdateCues();
						Cursor = Cursors.Default;		
					}
					activeEditor = new NoEditor();
					return true;
				} else if (rslt == DialogResult.Cancel) {
					return false;
				} else {
					activeEditor = new NoEditor();
					return true;
				}
			} else {
				activeEditor = new NoEditor();
				return true;
			}
		}
	
		public void CloseApplication() {
		    // Any exception while closing the editor is written to the console and shown, and the
		    // window stays open so the changes are not lost.
		    try {
				// Close is called only when CloseEditor returns true.
				if (CloseEditor()) {
					Close();
				}
			} catch (Exception ex) {
				Console.WriteLine(ex.StackTrace);
				MessageBox.Show(ex.Message, "Unable to Save Changes");
			}
		}
	
		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			CloseApplication();
		}

		private void menuItem7_Click(object sender, System.EventArgs e)
		{
			CancelChanges();
		}

		private void menuItem1_Popup(object sender, EventArgs e)
		{
			// Save is enabled only when the editor itself reports changes; IsDirty is not
			// consulted here, unlike in UpdateCues.
			menuItem5.Enabled = activeEditor.HasChanges();
		}

		/// <summary>
		/// Does nothing when the named tool is not on the "Primary" toolbar. Only tools created as
		/// StateButtonTool, "Filter" and "Group By", carry a Checked state.
		/// </summary>
		public void CheckTool(string aName, bool isChecked) {
			if (toolbarManager.Toolbars["Primary"].Tools.Exists(aName)) {
				(toolbarManager.Toolbars["Primary"].Tools[aName] as Infragistics.Win.UltraWinToolbars.StateButtonTool).Checked = isChecked;
			}
		}
		/// <summary>
		/// Returns false for a tool that is not on the toolbar, so an unknown name reads as
		/// unchecked.
		/// </summary>
		public bool isToolChecked(string aName) {
			return (toolbarManager.Toolbars["Primary"].Tools.Exists(aName) &&
					(toolbarManager.Toolbars["Primary"].Tools[aName] as Infragistics.Win.UltraWinToolbars.StateButtonTool).Checked);
		}
		
		/// <summary>
		/// The enabled state goes on the tool's shared properties. The on-screen element, when one
		/// exists, is then invalidated so it redraws right away.
		/// </summary>
		public void EnabledTool(string aName, bool enabled) {
			if (toolbarManager.Toolbars["Primary"].Tools.Exists(aName)) {
				toolbarManager.Toolbars["Primary"].Tools[aName].SharedProps.Enabled = enabled;
				if (toolbarManager.Toolbars["Primary"].Tools[aName].UIElement!=null)
				  toolbarManager.Toolbars["Primary"].Tools[aName].UIElement.Invalidate(false);
			}
		}
	
		/// <summary>
		/// Maps a relative icon path to a manifest resource name. For example "Icons\\check.png"
		/// becomes "IndianHealthService.WellChildModule.KnowledgeBaseEditor.Icons.check.png", with
		/// backslashes turned into the dots used in resource names.
		/// </summary>
		public System.Drawing.Image ExtractEmbeddedImage(string aPath)
		{
			String imagePath = "IndianHealthService.WellChildModule.KnowledgeBaseEditor." + aPath;
			imagePath = imagePath.Replace("\\", ".");
			return System.Drawing.Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(imagePath));
		}
	
		/// <summary>
		/// Builds the "Primary" toolbar once, as the main menu bar. Tools are first added to the
		/// manager by key and then placed on the toolbar by that same key, so the keys here must
		/// match those tested in toolbarManager_ToolClick, CheckTool and EnabledTool.
		/// </summary>
		protected virtual void SetupToolBar() 
		{
			this.toolbarManager.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.OfficeXP;
			toolbarManager.LockToolbars = true;
			this.toolbarManager.UseLargeImagesOnMenu = true;
			this.toolbarManager.UseLargeImagesOnToolbar = true;
			toolbarManager.ToolbarSettings.Appearance.BackColor = System.Drawing.Color.White;
			toolbarManager.ToolbarSettings.Appearance.BackColor2 = System.Drawing.Color.White;
			toolbarManager.ToolbarSettings.Appearance.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			toolbarManager.Appearance.BackColor = System.Drawing.Color.White;
			toolbarManager.Appearance.BackColor2 = System.Drawing.Color.White;
			toolbarManager.DockAreaAppearance.BackColor = System.Drawing.Color.White;
			toolbarManager.DockAreaAppearance.BackColor2 = System.Drawing.Color.White;
			Infragistics.Win.UltraWinToolbars.UltraToolbar _primaryToolbar = this.toolbarManager.Toolbars.AddToolbar("Primary");
			_primaryToolbar.IsMainMenuBar = true;
			_primaryToolbar.Visible = true;
			_primaryToolbar.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
			_primaryToolbar.Settings.GrabHandleStyle = GrabHandleStyle.None;
			_primaryToolbar.Settings.CaptionPlacement = Infragistics.Win.TextPlacement.Default;
					
			Infragistics.Win.UltraWinToolbars.ButtonTool _doSaveTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("SaveChanges");
			_doSaveTool.SharedProps.Caption = "Save";
			_doSaveTool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage("Icons\\check.png");
			_doSaveTool.SharedProps.ToolTipText = "Save Changes";
			toolbarManager.Tools.Add(_doSaveTool);

			Infragistics.Win.UltraWinToolbars.ButtonTool _doRefreshTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Refresh");
			_doRefreshTool.SharedProps.Caption = "Refresh";
			_doRefreshTool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage("Icons\\refresh.png");
			_doRefreshTool.SharedProps.ToolTipText = "Refresh data from RPMS";
			toolbarManager.Tools.Add(_doRefreshTool);

			Infragistics.Win.UltraWinToolbars.ButtonTool _doExitTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("Exit");
			_doExitTool.SharedProps.Caption = "Exit";
			_doExitTool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage("Icons\\error.png");
			_doExitTool.SharedProps.ToolTipText = "Exit Application";
			toolbarManager.Tools.Add(_doExitTool);

			Infragistics.Win.UltraWinToolbars.ButtonTool _doAboutTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("About");
			_doAboutTool.SharedProps.Caption = "About";
			_doAboutTool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage("Icons\\about.png");
			_doAboutTool.SharedProps.ToolTipText = "About and Help";
			toolbarManager.Tools.Add(_doAboutTool);
			
			Infragistics.Win.UltraWinToolbars.StateButtonTool _doShowFilterTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("Filter");
			_doShowFilterTool.SharedProps.Caption = "Filter";
			_doShowFilterTool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage("Icons\\funnel.png");
			_doShowFilterTool.SharedProps.ToolTipText = "Toggle Filter Fature";
			toolbarManager.Tools.Add(_doShowFilterTool);
			
			Infragistics.Win.UltraWinToolbars.StateButtonTool _doGroupByTool = new Infragistics.Win.UltraWinToolbars.StateButtonTool("Group By");
			_doGroupByTool.SharedProps.Caption = "Group By";
			_doGroupByTool.SharedProps.AppearancesLarge.Appearance.Image = ExtractEmbeddedImage("Icons\\elements1.png");
			_doGroupByTool.SharedProps.ToolTipText = "Toggle Group-By Feature";
			toolbarManager.Tools.Add(_doGroupByTool);
			
			// A zero-width, captionless label set to Spring takes up the free space, pushing the
			// About button to the far end of the toolbar.
			Infragistics.Win.UltraWinToolbars.LabelTool _leftRightSpacerTool = new Infragistics.Win.UltraWinToolbars.LabelTool("LeftRightSpacer");
			_leftRightSpacerTool.SharedProps.Width = 0;
			_leftRightSpacerTool.InstanceProps.Caption = "";
			_leftRightSpacerTool.SharedProps.Spring = true;
			toolbarManager.Tools.Add(_leftRightSpacerTool);

			// IsFirstInGroup starts a new group, splitting Save/Refresh/Exit from Filter/Group By.
			_primaryToolbar.Tools.AddTool("SaveChanges").InstanceProps.IsFirstInGroup = true;
			_primaryToolbar.Tools.AddTool("Refresh");
			_primaryToolbar.Tools.AddTool("Exit");
			_primaryToolbar.Tools.AddTool("Filter").InstanceProps.IsFirstInGroup = true;
			_primaryToolbar.Tools.AddTool("Group By");
			_primaryToolbar.Tools.AddTool("LeftRightSpacer");
			_primaryToolbar.Tools.AddTool("About");
			_primaryToolbar.Settings.CaptionPlacement = Infragistics.Win.TextPlacement.Default;
			_primaryToolbar.Settings.ToolDisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
		}

		private void kbGrid_InitializeLayout(object sender, InitializeLayoutEventArgs e)
		{
			
		}

		/// <summary>
		/// Dispatches on the tool's key. For Filter and Group By the button has already changed its
		/// own checked state by the time this runs, so that state is read and copied into the flag,
		/// the View menu check and the grid settings.
		/// </summary>
		private void toolbarManager_ToolClick(object sender, ToolClickEventArgs e)
		{
			if (e.Tool.Key.Equals("SaveChanges")) {
				SaveChanges();
				return;
			}
			if (e.Tool.Key.Equals("Refresh")) {
				CancelChanges();
				return;
			}
			if (e.Tool.Key.Equals("Exit")) {
				CloseApplication();
				return;
			}
			if (e.Tool.Key.Equals("About")) {
				About();
				return;
			}			
			if (e.Tool.Key.Equals("Filter")) {
				ShowFilter = isToolChecked("Filter");
				showFilterMenu.Checked = ShowFilter;
				kbGrid.DisplayLayout.Bands[0].Override.AllowRowFiltering = ShowFilter ? DefaultableBoolean.True : DefaultableBoolean.False;
				kbGrid.DisplayLayout.Override.AllowRowFiltering = ShowFilter ? DefaultableBoolean.True : DefaultableBoolean.False;
			}			
			if (e.Tool.Key.Equals("Group By")) {
				ShowGroupBy = isToolChecked("Group By");
				showGroupByMenu.Checked = ShowGroupBy;
				kbGrid.DisplayLayout.GroupByBox.Hidden = !ShowGroupBy;
			}			
		}

		private void kbGrid_AfterRowUpdate(object sender, RowEventArgs e)
		{
			UpdateCues();
		}

		public void UpdateCues() 
		{
			// The non-short-circuit OR evaluates HasChanges even when IsDirty is already true.
			// Save and Refresh are enabled only while something is modified.
			bool modified = IsDirty | activeEditor.HasChanges();
			EnabledTool("SaveChanges", modified);
			EnabledTool("Refresh", modified);
		}

		private void kbGrid_AfterCellUpdate(object sender, CellEventArgs e)
		{
			UpdateCues();
		}

		private void kbGrid_AfterExitEditMode(object sender, EventArgs e)
		{
			UpdateCues();
		}

		/// <summary>
		/// Flips the flag and then pushes the new value to the menu check, the toolbar button and
		/// the grid, in the opposite direction to the toolbar path in toolbarManager_ToolClick.
		/// </summary>
		private void showFilterMenu_Click(object sender, EventArgs e)
		{
			ShowFilter = !ShowFilter;
			showFilterMenu.Checked = ShowFilter;
			CheckTool("Filter", ShowFilter);
			kbGrid.DisplayLayout.Bands[0].Override.AllowRowFiltering = ShowFilter ? DefaultableBoolean.True : DefaultableBoolean.False;
			kbGrid.DisplayLayout.Override.AllowRowFiltering = ShowFilter ? DefaultableBoolean.True : DefaultableBoolean.False;
		}

		private void showGroupByMenu_Click(object sender, EventArgs e)
		{
			ShowGroupBy = !ShowGroupBy;
			showGroupByMenu.Checked = ShowGroupBy;
			CheckTool("Group By", ShowGroupBy);
			kbGrid.DisplayLayout.GroupByBox.Hidden = !ShowGroupBy;
		}

		/// <summary>
		/// Sets both flags to true and then runs each toggle handler once, which flips them to
		/// false and syncs the menu, toolbar and grid. It therefore always ends with both features
		/// off, whatever state it started in.
		/// </summary>
		public void ResetTools() 
		{
			ShowGroupBy = true;
			ShowFilter = true;
			showGroupByMenu_Click(null, null);
			showFilterMenu_Click(null, null);
		}

		private void toolbarManager_ToolValueChanged(object sender, ToolEventArgs e)
		{
			Console.WriteLine("hm");
		}

		private void menuItem9_Click(object sender, EventArgs e)
		{
			About();
		}
	
		public void About() 
		{
			AboutDialogBox about = new AboutDialogBox();
			about.ShowDialog();
		}

		private void changeEditorMenuItem_Click(object sender, EventArgs e)
		{
			// When CloseEditor returns false (the user cancelled or the save failed), the current
			// editor and its grid stay unchanged.
			if (CloseEditor()) {
				// The grid is detached from the old editor's data before the selection dialog
				// opens. Cancelling that dialog closes the application.
				kbGrid.DataSource = null;
				activeEditor = SelectEditor();
				if(activeEditor == null) {
					Close();
					return;
				}
				ResetTools();
				RefreshGrid();
				UpdateTitle();
			}
		}

		private void kbGrid_CellChange(object sender, CellEventArgs e)
		{
			// UpdateData commits the cell being edited to the grid's data source on each keystroke
			// or change, so the HasChanges check in UpdateCues sees the edit immediately.
			kbGrid.UpdateData();
			UpdateCues();
		}
	}
}
