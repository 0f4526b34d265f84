namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor.Tests {
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.ExceptionServices;
	using System.Threading;
	using System.Windows.Forms;
	using Infragistics.Win.UltraWinGrid;
	using Infragistics.Win.UltraWinToolbars;
	using RpmsServer;
	using Xunit;

	/// <summary>
	/// Runs the program's window on one UI thread against an RPMS stand-in server of its own, with
	/// the settings folder in a new temporary place, and answers the dialogs the window opens.
	/// </summary>
	public abstract class WindowTest {
		/// <summary>
		/// Static, so every test shares the one UI thread started below; actions run in the order
		/// added.
		/// </summary>
		private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
		/// <summary>
		/// AnswerDialog takes answers from the front. Answered stops a dialog from getting a second
		/// answer on later idle events while it is still open.
		/// </summary>
		private static readonly Queue<Action<Form>> Answers = new Queue<Action<Form>>();
		private static readonly HashSet<Form> Answered = new HashSet<Form>();
		/// <summary>
		/// First exception thrown by an answer; OnUiThread rethrows it in place of the step's own
		/// error.
		/// </summary>
		private static Exception AnswerError;
		protected static readonly List<string> Seen = new List<string>();
		protected readonly RpmsListener Server;
		protected readonly string ConfigFile;

		/// <summary>
		/// STA is needed for Windows Forms dialogs. Idle is hooked on this thread, so it also fires
		/// inside a modal dialog's message loop, which is how dialogs get answered while ShowDialog
		/// blocks. As a background thread it does not keep the test process alive.
		/// </summary>
		static WindowTest() {
			Thread thread = new Thread(delegate() {
				Application.Idle += AnswerDialog;
				foreach (Action action in Work.GetConsumingEnumerable()) action();
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		protected WindowTest() : this(DataFile) { }

		protected WindowTest(string dataFile) {
			string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			// Redirects where the program keeps its settings, so each test starts without earlier
			// choices; ConfigFile is the kb.xml the tests read and write directly.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
			ConfigFile = Path.Combine(Path.Combine(Path.Combine(home, "GARRALIN"), "WCM"), "kb.xml");
			Server = new RpmsListener(dataFile);
			// Port 0 takes a free port; Login reads it back through Server.Port.
			Server.Start(0);
			// Seen is cleared per test, whereas Answers is cleared when OnUiThread finishes.
			Seen.Clear();
		}

		protected static string DataFile {
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rpms.xml"); }
		}

		/// <summary>
		/// Runs the test's steps on the UI thread and passes on what they throw.
		/// </summary>
		protected static void OnUiThread(Action steps) {
			Exception error = null;
			ManualResetEvent done = new ManualResetEvent(false);
			Work.Add(delegate {
				try {
					steps();
				} catch (Exception ex) {
					error = ex;
				} finally {
					// An answer's error wins because a failing answer cancels its dialog, which
					// then usually makes the step fail in a less telling way.
					error = AnswerError ?? error;
					AnswerError = null;
					Answers.Clear();
					// ToArray first, since disposing forms changes OpenForms while it is walked;
					// no window is left over for the next test.
					foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) form.Dispose();
					HoldAlt(false);
					done.Set();
				}
			});
			// Waits at most two minutes; on a timeout the assert fails although the work item may
			// still be running.
			Assert.True(done.WaitOne(120000), "the window's steps did not finish");
			// Capture and Throw keep the original stack trace of the step's exception.
			if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
		}

		/// <summary>
		/// Each dialog the window opens next gets the next answer; one that finds none is cancelled.
		/// Every dialog is noted in Seen as "caption: text".
		/// </summary>
		protected static void Expect(params Action<Form>[] answers) {
			foreach (Action<Form> answer in answers) Answers.Enqueue(answer);
		}

		protected static void AllAnswered() {
			Assert.Empty(Answers);
		}

		private static void AnswerDialog(object sender, EventArgs e) {
			// Only visible forms shown modally count; the last such form in OpenForms is taken.
			Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !Answered.Contains(f));
			if (dialog == null) return;
			Answered.Add(dialog);
			// Message box forms carry their text in a non-public msgbox_text field; other dialogs
			// have none, so their type name is noted instead, as in "RPMS Login: RpmsLoginDialog".
			FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			Seen.Add(dialog.Text + ": " + (text != null ? text.GetValue(dialog) : dialog.GetType().Name));
			try {
				// Setting DialogResult on a modal form closes it, so an unexpected dialog is
				// cancelled rather than blocking the test.
				if (Answers.Count == 0) dialog.DialogResult = DialogResult.Cancel;
				else Answers.Dequeue()(dialog);
			} catch (Exception ex) {
				// Only the first error is kept; the dialog is still cancelled so its modal loop
				// ends and the step can return.
				AnswerError = AnswerError ?? ex;
				dialog.DialogResult = DialogResult.Cancel;
			}
		}

		/// <summary>
		/// Holds or releases Alt in Mono's keyboard state, which knows only of keys pressed on its
		/// own windows.
		/// </summary>
		protected static void HoldAlt(bool held) {
			Keys modifiers = Control.ModifierKeys;
			// Reads the static Keyboard object of XplatUIX11 and its key_state_table, indexed by
			// virtual key code; Keys.Menu is Alt's code and the high bit 0x80 marks a key as down.
			object keyboard = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11")
				.GetField("Keyboard", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			byte[] keys = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(keyboard);
			keys[(int)Keys.Menu] = held ? (byte)0x80 : (byte)0;
		}

		protected static T Find<T>(Control parent, string name) where T : Control {
			// Searches all descendants; Single fails the test if the name is missing or appears
			// more than once.
			return (T)parent.Controls.Find(name, true).Single();
		}

		protected static Action<Form> Press(DialogResult result) {
			return dialog => dialog.DialogResult = result;
		}

		/// <summary>
		/// An instance method because it needs this test's own Server.Port.
		/// </summary>
		protected Action<Form> Login(string accessCode, string verifyCode) {
			return dialog => {
				Find<TextBox>(dialog, "serverTextBox").Text = "127.0.0.1";
				Find<NumericUpDown>(dialog, "portUpDown").Value = Server.Port;
				Find<TextBox>(dialog, "accessCodeTextBox").Text = accessCode;
				Find<TextBox>(dialog, "verifyCodeTextBox").Text = verifyCode;
				Find<Button>(dialog, "okButton").PerformClick();
			};
		}

		protected static Action<Form> Choose(string title, bool autoOpen = false) {
			return dialog => {
				ComboBox editors = Find<ComboBox>(dialog, "editorComboBox");
				// Sets the Editor object itself as the selection; Single fails if no editor or
				// more than one has that title.
				editors.SelectedItem = editors.Items.Cast<Editor>().Single(editor => editor.Title == title);
				Find<CheckBox>(dialog, "autoOpenCheckBox").Checked = autoOpen;
				Find<Button>(dialog, "okButton").PerformClick();
			};
		}

		/// <summary>
		/// Answers must be queued before Show, because the login and editor dialogs open while the
		/// window is being shown; when the program gives up, the window returned is no longer
		/// visible.
		/// </summary>
		protected KnowledgeBaseEditorWindow Open(params Action<Form>[] answers) {
			Expect(answers);
			KnowledgeBaseEditorWindow window = new KnowledgeBaseEditorWindow();
			window.Show();
			return window;
		}

		protected KnowledgeBaseEditorWindow OpenEditor(string title) {
			return Open(Login("DOCTOR1", "DOCTOR1!"), Choose(title));
		}

		protected static UltraGrid Grid(Form window) {
			return window.Controls.OfType<UltraGrid>().Single();
		}

		protected static DataGridView Rows(Form window) {
			return Grid(window).Controls.OfType<DataGridView>().Single();
		}

		/// <summary>
		/// Clicks the ACTIVE check box of a row, as the user would.
		/// </summary>
		protected static void Tick(Form window, int row) {
			DataGridView rows = Rows(window);
			// Invokes the protected OnCellClick with the ACTIVE column and the row index, raising
			// the same cell click a mouse click would without real pointer input.
			typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(rows, new object[] { new DataGridViewCellEventArgs(rows.Columns["ACTIVE"].Index, row) });
		}

		protected static string Active(Form window, int row) {
			// Reads the bound DataRowView rather than the cell, so it returns the stored RPMS
			// string such as "YES", not the check state on screen.
			return (string)((System.Data.DataRowView)Rows(window).Rows[row].DataBoundItem)["ACTIVE"];
		}

		protected static void ClickTool(Form window, string caption) {
			// Tools are found by the text of their ToolStripItem across all dock areas; exactly
			// one item may carry that caption.
			window.Controls.OfType<UltraToolbarsDockArea>().SelectMany(area => area.Controls.OfType<ToolStrip>())
				.SelectMany(strip => strip.Items.Cast<ToolStripItem>()).Single(item => item.Text == caption).PerformClick();
		}

		protected static bool ToolEnabled(KnowledgeBaseEditorWindow window, string key) {
			// Looked up by tool key, such as "SaveChanges", not by caption.
			return window.toolbarManager.Tools[key].SharedProps.Enabled;
		}

		/// <summary>
		/// The menu item at that path, e.g. "RPMS", "Save".
		/// </summary>
		protected static MenuItem Menu(Form window, string top, string item) {
			MenuItem menu = window.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == top);
			// Invoking OnPopup runs the top menu's popup handlers as opening the menu would, so
			// any Enabled or Checked state they set on the items is current before the item is
			// read.
			typeof(MenuItem).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { EventArgs.Empty });
			return menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == item);
		}
	}
}
