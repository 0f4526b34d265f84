[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor.Tests {
	using System.IO;
	using System.Linq;
	using System.Windows.Forms;
	using System.Xml;
	using IndianHealthService.BMXNet;
	using Infragistics.Win;
	using Infragistics.Win.UltraWinGrid;
	using RpmsServer;
	using Xunit;

	public class WindowTests : WindowTest {
		[Fact]
		public void LogsInAndOpensTheChosenEditor() {
			OnUiThread(delegate {
				KnowledgeBaseEditorWindow window = OpenEditor("Patient Education Topics");
				Assert.True(window.Visible);
				Assert.Equal("PCC + KnowledgeBase + Patient Education Topics", window.Text);
				// Every editor has an RPC session once login has succeeded.
				Assert.All(window.Editors, editor => Assert.NotNull(editor.Bmx));
				// The login answer is the user's ien from the data file, here DOCTOR1's.
				Assert.Equal("101", window.Session.User.Ien);
				Assert.Equal(new[] { "RPMS Login: RpmsLoginDialog", "Select Editor: EditorSelectionDialog" }, Seen);
				window.Close();
			});
		}

		[Fact]
		public void LoginCancelledRefusedOrUnprivilegedClosesTheProgram() {
			OnUiThread(delegate {
				// Three ways to fail: the login is cancelled; a wrong verify code draws the
				// server's refusal; CLERK1 logs in but the privilege RPC answers "0", as the user
				// is not marked privileged. Each failure box is answered with OK and the window
				// ends up hidden.
				Assert.False(Open(Press(DialogResult.Cancel)).Visible);
				Assert.False(Open(Login("DOCTOR1", "WRONG"), Press(DialogResult.OK)).Visible);
				Assert.False(Open(Login("CLERK1", "CLERK1!"), Press(DialogResult.OK)).Visible);
				AllAnswered();
				Assert.Equal(new[] {
					"RPMS Login: RpmsLoginDialog",
					"RPMS Login: RpmsLoginDialog", "Login Failed: Not a valid ACCESS CODE/VERIFY CODE pair.",
					"RPMS Login: RpmsLoginDialog", "Login Failed: You do not have the required privileges.  Contact your site manager.  The application will now exit." }, Seen);
			});
		}

		[Fact]
		public void EditorSelectionPreselectsTheLastEditorAndStoresTheChoice() {
			OnUiThread(delegate {
				// OK with only the placeholder selected must leave the dialog open; Choose then
				// picks Periodic Exams with auto open set.
				Open(Login("DOCTOR1", "DOCTOR1!"), dialog => {
					Assert.Equal("[Select Editor...]", Find<ComboBox>(dialog, "editorComboBox").SelectedItem.ToString());
					Find<Button>(dialog, "okButton").PerformClick();
					Assert.True(dialog.Visible);
					Choose("Periodic Exams", true)(dialog);
				}).Close();
				// Closing the window has stored the choice as both last and auto editor, with
				// AutoOpen written as "True".
				LocalConfiguration config = LocalConfiguration.ReadFrom(ConfigFile);
				Assert.Equal("Periodic Exams", config.Get("LastEditor"));
				Assert.Equal("Periodic Exams", config.Get("AutoEditor"));
				Assert.Equal("True", config.Get("AutoOpen"));

				// With AutoOpen off the selection is shown again, preselecting the last editor;
				// cancelling it ends the program.
				config.Put("AutoOpen", false);
				config.Write();
				Assert.False(Open(Login("DOCTOR1", "DOCTOR1!"), dialog => {
					Assert.Equal("Periodic Exams", Find<ComboBox>(dialog, "editorComboBox").SelectedItem.ToString());
					Find<Button>(dialog, "cancelButton").PerformClick();
				}).Visible);
				AllAnswered();
			});
		}

		[Fact]
		public void AutoOpenSkipsTheSelection() {
			OnUiThread(delegate {
				// The first run stores the choice; with AutoOpen then switched on, the next login
				// goes straight to that editor, so only the login dialog is seen.
				OpenEditor("Autism Screening Questions").Close();
				LocalConfiguration config = LocalConfiguration.ReadFrom(ConfigFile);
				config.Put("AutoOpen", true);
				config.Write();
				Seen.Clear();
				KnowledgeBaseEditorWindow window = Open(Login("DOCTOR1", "DOCTOR1!"));
				Assert.Equal("PCC + KnowledgeBase + Autism Screening Questions", window.Text);
				Assert.Equal(new[] { "RPMS Login: RpmsLoginDialog" }, Seen);
				window.Close();
			});
		}

		[Theory]
		[InlineData("Patient Education Topics", "Safe sleep and SIDS prevention")]
		[InlineData("Autism Screening Questions", "Does your child respond when you call his or her name?")]
		[InlineData("Development Screening Questions", "Sits without support")]
		[InlineData("Periodic Exams", "Two month well child exam")]
		public void ShowsEachListWithOnlyActiveEditable(string title, string secondTitle) {
			OnUiThread(delegate {
				KnowledgeBaseEditorWindow window = OpenEditor(title);
				Assert.Equal("PCC + KnowledgeBase + " + title, window.Text);
				UltraGrid grid = Grid(window);
				// The BMXIEN key stays hidden and ACTIVE shows as a check box whose values pass
				// through the YES/NO filter.
				Assert.True(grid.DisplayLayout.Bands[0].Columns["BMXIEN"].Hidden);
				Assert.Equal(Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox, grid.DisplayLayout.Bands[0].Columns["ACTIVE"].Style);
				Assert.IsType<InfraCheckEditorDataFiler>(grid.DisplayLayout.Bands[0].Columns["ACTIVE"].Editor.DataFilter);
				Assert.Equal(new[] { "START (MOS)", "STOP (MOS)", "TYPE", "TITLE", "CODE", "ACTIVE" },
					Rows(window).Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.Name));
				// Every column of the bound table except ACTIVE is read-only.
				Assert.Equal(new[] { "ACTIVE" }, ((System.Data.DataTable)grid.DataSource).Columns
					.Cast<System.Data.DataColumn>().Where(c => !c.ReadOnly).Select(c => c.ColumnName));
				// Each InlineData pairs a list with the title of its second row in the data file.
				Assert.Equal(secondTitle, Rows(window).Rows[1].Cells["TITLE"].Value);
				window.Close();
			});
		}

		[Fact]
		public void TickedItemSavesToRpms() {
			OnUiThread(delegate {
				KnowledgeBaseEditorWindow window = OpenEditor("Periodic Exams");
				// Save stays disabled until something is changed.
				Assert.False(ToolEnabled(window, "SaveChanges"));
				Assert.False(Menu(window, "RPMS", "Save").Enabled);
				// Row 3 of the exams starts as NO; ticking it stores YES and marks the window
				// dirty, which enables Save and Refresh.
				Assert.Equal("NO", Active(window, 3));
				Tick(window, 3);
				Assert.Equal("YES", Active(window, 3));
				Assert.True(window.IsDirty);
				Assert.True(ToolEnabled(window, "SaveChanges") && ToolEnabled(window, "Refresh"));
				// The success box has an empty caption, hence the leading ": " in Seen.
				Expect(Press(DialogResult.OK));
				Menu(window, "RPMS", "Save").PerformClick();
				Assert.Equal(": Successfully saved changes.", Seen.Last());
				Assert.False(ToolEnabled(window, "SaveChanges") || ToolEnabled(window, "Refresh"));
				window.Close();

				// Reopening logs in to the same listener, which keeps saved ACTIVE values in
				// memory, so YES here shows the save reached the server.
				window = OpenEditor("Periodic Exams");
				Assert.Equal("YES", Active(window, 3));
				window.Close();
			});
		}

		[Fact]
		public void RefreshDiscardsChangesAfterAsking() {
			OnUiThread(delegate {
				KnowledgeBaseEditorWindow window = OpenEditor("Patient Education Topics");
				// Refresh with no changes asks nothing, so no dialog is added to Seen.
				int dialogs = Seen.Count;
				Menu(window, "RPMS", "Refresh").PerformClick();
				Assert.Equal(dialogs, Seen.Count);
				// Row 0 starts as YES, so the tick turns it to NO; answering OK to the discard
				// question reloads YES and disables Refresh again.
				Tick(window, 0);
				Assert.Equal("NO", Active(window, 0));
				Expect(Press(DialogResult.OK));
				Menu(window, "RPMS", "Refresh").PerformClick();
				Assert.Equal("Cancel Changes: Is it OK to discard your changes?", Seen.Last());
				Assert.Equal("YES", Active(window, 0));
				Assert.False(ToolEnabled(window, "Refresh"));
				window.Close();
			});
		}

		[Fact]
		public void ChangeEditorAsksToSaveThenLoadsTheNewList() {
			OnUiThread(delegate {
				KnowledgeBaseEditorWindow window = OpenEditor("Patient Education Topics");
				// The filter is turned on here so the check below can see it reset after the
				// editor changes.
				Menu(window, "View", "Show Filter").PerformClick();
				Tick(window, 0);
				// Cancel on the save question keeps the current editor and its unsaved tick.
				Expect(Press(DialogResult.Cancel));
				Menu(window, "RPMS", "Change Editor...").PerformClick();
				Assert.Equal("Closing Editor: Do you want to save the changes?", Seen.Last());
				Assert.Equal("NO", Active(window, 0));

				// No discards the change, then the selection dialog picks the new list.
				Expect(Press(DialogResult.No), Choose("Development Screening Questions"));
				Menu(window, "RPMS", "Change Editor...").PerformClick();
				AllAnswered();
				Assert.Equal("PCC + KnowledgeBase + Development Screening Questions", window.Text);
				Assert.Equal("Smiles in response to your smile", Rows(window).Rows[0].Cells["TITLE"].Value);
				// After the switch, neither the filter nor the group-by box is shown, and the menu
				// item is unchecked.
				Assert.False(window.ShowFilter || window.ShowGroupBy || Menu(window, "View", "Show Filter").Checked);
				window.Close();
			});
		}

		[Fact]
		public void FilterRowNarrowsTheRows() {
			OnUiThread(delegate {
				KnowledgeBaseEditorWindow window = OpenEditor("Periodic Exams");
				Menu(window, "View", "Show Filter").PerformClick();
				Assert.True(Menu(window, "View", "Show Filter").Checked && window.isToolChecked("Filter"));
				// The filter row is made of text boxes named after their columns, inside the grid.
				TextBox titleFilter = Find<TextBox>(Grid(window), "TITLE");
				Assert.True(titleFilter.Visible);
				// "month" matches three of the five exam rows; turning the filter off with the
				// tool restores all five and unchecks the menu item as well.
				titleFilter.Text = "month";
				Assert.Equal(3, Rows(window).Rows.Count);

				ClickTool(window, "Filter");
				Assert.False(Menu(window, "View", "Show Filter").Checked || window.isToolChecked("Filter"));
				Assert.Equal(DefaultableBoolean.False, Grid(window).DisplayLayout.Override.AllowRowFiltering);
				Assert.False(titleFilter.Visible);
				Assert.Equal(5, Rows(window).Rows.Count);
				window.Close();
			});
		}

		[Fact]
		public void GroupByBoxFollowsMenuAndTool() {
			OnUiThread(delegate {
				KnowledgeBaseEditorWindow window = OpenEditor("Periodic Exams");
				// The group-by box is the grid's single Label child; the tool and the menu item
				// keep each other's checked state in step.
				Label box = Grid(window).Controls.OfType<Label>().Single();
				ClickTool(window, "Group By");
				Assert.True(box.Visible && Menu(window, "View", "Show Group By").Checked);
				Menu(window, "View", "Show Group By").PerformClick();
				Assert.False(box.Visible || window.isToolChecked("Group By"));
				window.Close();
			});
		}

		[Fact]
		public void AboutOpensFromMenuAndTool() {
			OnUiThread(delegate {
				KnowledgeBaseEditorWindow window = OpenEditor("Periodic Exams");
				// One About box from the menu, one from the tool; Skip(2) drops the login and
				// selection entries.
				Expect(Press(DialogResult.OK), Press(DialogResult.OK));
				Menu(window, "Help", "About...").PerformClick();
				ClickTool(window, "About");
				AllAnswered();
				Assert.Equal(new[] { "About: AboutDialogBox", "About: AboutDialogBox" }, Seen.Skip(2));
				window.Close();
			});
		}

		[Fact]
		public void ExitAsksToSaveUnsavedChanges() {
			OnUiThread(delegate {
				KnowledgeBaseEditorWindow window = OpenEditor("Development Screening Questions");
				Tick(window, 2);
				// Cancel on the exit question keeps the window open.
				Expect(Press(DialogResult.Cancel));
				ClickTool(window, "Exit");
				Assert.True(window.Visible);
				// Yes saves before exiting and OK acknowledges the success box; Skip(3) drops
				// login, selection and the first, cancelled question.
				Expect(Press(DialogResult.Yes), Press(DialogResult.OK));
				Menu(window, "RPMS", "E&xit").PerformClick();
				Assert.Equal(new[] { "Closing Editor: Do you want to save the changes?", ": Successfully saved changes." }, Seen.Skip(3));
				Assert.False(window.Visible);

				// The reopened row shows YES, so the save on exit reached the server; with nothing
				// changed, Exit closes without asking.
				window = OpenEditor("Development Screening Questions");
				Assert.Equal("YES", Active(window, 2));
				Menu(window, "RPMS", "E&xit").PerformClick();
				Assert.False(window.Visible);
			});
		}

		[Fact]
		public void ExitKeepsTheWindowAndTheChangesWhenTheSaveFails() {
			OnUiThread(delegate {
				KnowledgeBaseEditorWindow window = OpenEditor("Periodic Exams");
				// A second listener serves data without the exam list; giving the Periodic Exams
				// editor a session on it makes the save fail, because the listener refuses an
				// unknown list.
				RpmsListener refusing = new RpmsListener(DataUnavailableTests.WithoutExams());
				refusing.Start(0);
				BMXNetConnectInfo info = new BMXNetConnectInfo();
				info.Connect("127.0.0.1", refusing.Port, "DOCTOR1", "DOCTOR1!");
				window.Editors.Single(editor => editor.Title == "Periodic Exams").Bmx = info.NetLib.OpenRpcSession();
				Tick(window, 3);
				Expect(Press(DialogResult.Yes), Press(DialogResult.OK));
				ClickTool(window, "Exit");
				Assert.Equal(": Unable to save changes.", Seen.Last());
				Assert.True(window.Visible);

				// Shutting down the sockets makes the next save lose its connection, and the
				// window keeps both itself and the tick.
				refusing.DropConnections();
				Expect(Press(DialogResult.Yes), Press(DialogResult.OK));
				ClickTool(window, "Exit");
				Assert.StartsWith("Unable to Save Changes: The connection to the RPMS server was lost.", Seen.Last());
				Assert.True(window.Visible);
				Assert.Equal("YES", Active(window, 3));
				window.Close();
			});
		}

		[Fact]
		public void StartsOfflineWithoutLoginOrData() {
			OnUiThread(delegate {
				// Alt held while the window starts makes it skip login: only the selection dialog
				// is seen, no data is loaded and Save stays disabled. OnUiThread releases Alt and
				// disposes the window afterwards.
				HoldAlt(true);
				KnowledgeBaseEditorWindow window = Open(dialog => { HoldAlt(true); Choose("Periodic Exams")(dialog); });
				Assert.Equal(new[] { "Select Editor: EditorSelectionDialog" }, Seen);
				Assert.Equal("PCC + KnowledgeBase + Periodic Exams", window.Text);
				Assert.Null(Grid(window).DataSource);
				Assert.False(ToolEnabled(window, "SaveChanges"));
			});
		}
	}

	public class DataUnavailableTests : WindowTest {
		public DataUnavailableTests() : base(WithoutExams()) { }

		/// <summary>
		/// Copies rpms.xml to a temporary file without the VEN KB EDIT EXAM list; also used by
		/// WindowTests for its refusing listener.
		/// </summary>
		internal static string WithoutExams() {
			XmlDocument data = new XmlDocument();
			data.Load(DataFile);
			XmlNode exams = data.SelectSingleNode("/rpms/list[@rpc='VEN KB EDIT EXAM']");
			exams.ParentNode.RemoveChild(exams);
			string path = Path.GetTempFileName();
			data.Save(path);
			return path;
		}

		[Fact]
		public void RefusedListShowsTheServersMessageAndTheEmptyScreen() {
			OnUiThread(delegate {
				// The third answer acknowledges the error box about the missing list; the window
				// then falls back to the placeholder title with an empty grid.
				KnowledgeBaseEditorWindow window = Open(Login("DOCTOR1", "DOCTOR1!"), Choose("Periodic Exams"), Press(DialogResult.OK));
				Assert.Equal("Unable to Access Data: Remote procedure 'VEN KB EDIT EXAM' doesn't exist on the server.", Seen.Last());
				Assert.Equal("PCC + KnowledgeBase + [Select Editor...]", window.Text);
				Assert.Null(Grid(window).DataSource);
				window.Close();
			});
		}
	}
}
