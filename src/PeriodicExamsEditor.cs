/*
 * Follows the same pattern for periodic exams with the "VEN KB EDIT EXAM" call. The base load
 * fills Data, and every column except ACTIVE is made read-only. The grid then shows ACTIVE as a
 * check box whose changes set MainWindow.IsDirty and call UpdateCues.
 */
namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor {
	using Infragistics.Win;
	using Infragistics.Win.UltraWinGrid;
	using System;
	using System.Data;
	using IndianHealthService.BMXNet;

	public class PeriodicExamsEditor : Editor {
		public PeriodicExamsEditor() {
			BmxAdoString = "BMX ADO SS^VEN KB PT ED ITEMS^^B~27~30~9999";
			RpcString = "VEN KB EDIT EXAM";
			Title = "Periodic Exams";
		}

		public override DataTable RefreshData() {
			DataTable data = base.RefreshData();
			// A null table has no columns to lock, and the caller sees the failure through
			// HasData.
			if (data == null) return null;

			// Only ACTIVE is editable
			foreach (DataColumn column in this.Data.Columns) {
				// Setting a value in a read-only column throws, so any edit other than to ACTIVE
				// is refused at the table.
				column.ReadOnly = !(column.ColumnName.Equals("ACTIVE"));
			}
			return data;
		}

		public override void UpdateGrid(UltraGrid aGrid) {
			aGrid.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.True;
			aGrid.DisplayLayout.Override.HeaderStyle = HeaderStyle.Default;
			// Each column name below must match a column returned by the call, or the lookup
			// fails.
			aGrid.DataSource=this.Data;
			aGrid.DisplayLayout.Bands[0].Columns["BMXIEN"].Hidden=true;
			aGrid.DisplayLayout.Bands[0].Columns["START (MOS)"].Width=75;
			aGrid.DisplayLayout.Bands[0].Columns["STOP (MOS)"].Width=75;
			aGrid.DisplayLayout.Bands[0].Columns["TYPE"].Width=250;
			aGrid.DisplayLayout.Bands[0].Columns["TITLE"].Width=350;
			aGrid.DisplayLayout.Bands[0].Columns["CODE"].Width=75;
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Style = ColumnStyle.CheckBox;
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"]
				.Editor.DataFilter = new InfraCheckEditorDataFiler();
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Editor.ValueChanged +=
				new EventHandler(Editor_ValueChanged);
		}

		/// <summary>
		/// Runs on every toggle of ACTIVE. Nothing is saved here; the window is only flagged.
		/// </summary>
		private void Editor_ValueChanged(object sender, EventArgs e) {
			this.MainWindow.IsDirty = true;
			this.MainWindow.UpdateCues();
		}
	}
}
