/*
 * Loads the patient education topic list with the "VEN KB EDIT PTED" call and shows it in an
 * UltraGrid where only ACTIVE can be changed, as a check box. RefreshData locks the other columns
 * after the base load. UpdateGrid binds Data, hides BMXIEN, sets column widths, and hooks the
 * check box editor so that a toggle marks MainWindow dirty and updates its cues.
 */
namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor {
	using System;
	using System.Data;
	using IndianHealthService.BMXNet;

	public class PatientEducationTopicsEditor : Editor {
		public PatientEducationTopicsEditor() {
			BmxAdoString = "BMX ADO SS^VEN KB PT ED ITEMS^^AC~CH~CHZ~9999~~";
			RpcString = "VEN KB EDIT PTED";
			Title = "Patient Education Topics";
		}

		public override DataTable RefreshData() {
			DataTable data = base.RefreshData();
			// Returns early after a failed load, since HasData and DataIssueMessage are already
			// set by the base method.
			if (data == null) return null;

			// Only ACTIVE is editable
			foreach (DataColumn column in this.Data.Columns) {
				// The name comparison is case-sensitive, so only a column named exactly "ACTIVE"
				// stays writable.
				column.ReadOnly = !(column.ColumnName.Equals("ACTIVE"));
			}
			return data;
		}

		public override void UpdateGrid(Infragistics.Win.UltraWinGrid.UltraGrid aGrid) {
			aGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
			aGrid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.Default;
			// The table must be bound first, because the column lookups below need the band built
			// from Data.
			aGrid.DataSource = this.Data;
			aGrid.DisplayLayout.Bands[0].Columns["BMXIEN"].Hidden = true;
			aGrid.DisplayLayout.Bands[0].Columns["START (MOS)"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["STOP (MOS)"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["TYPE"].Width = 250;
			aGrid.DisplayLayout.Bands[0].Columns["TITLE"].Width = 350;
			aGrid.DisplayLayout.Bands[0].Columns["CODE"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Style =
				Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"]
				.Editor.DataFilter = new InfraCheckEditorDataFiler();
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Editor.ValueChanged +=
				new EventHandler(Editor_ValueChanged);
		}

		private void Editor_ValueChanged(object sender, EventArgs e) {
			this.MainWindow.IsDirty = true;
			this.MainWindow.UpdateCues();
		}
	}
}
