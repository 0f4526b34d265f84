/*
 * Loads the autism screening question list with the "VEN KB EDIT AUT" call, makes every column
 * except ACTIVE read-only, and shows the table in an UltraGrid with ACTIVE as a check box.
 * Toggling that check box sets MainWindow.IsDirty and calls UpdateCues. UpdateGrid must therefore
 * run after RefreshData has filled Data and after MainWindow has been assigned.
 */
namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor {
	using System;
	using System.Data;
	using IndianHealthService.BMXNet;

	public class AutismScreeningQuestionsEditor : Editor {
		public AutismScreeningQuestionsEditor() {
			BmxAdoString = "BMX ADO SS^VEN KB PT ED ITEMS^^B~9~9~9999";
			RpcString = "VEN KB EDIT AUT";
			Title = "Autism Screening Questions";
		}

		public override DataTable RefreshData() {
			DataTable data = base.RefreshData();
			// A null table means the load failed. The base method has already recorded the reason,
			// and there are no columns to lock.
			if (data != null) {
				// Only ACTIVE is editable
				foreach (DataColumn column in this.Data.Columns) {
					// data and this.Data are the same table, because the base method returns
					// this.Data. A read-only column makes the table reject edits to it.
					column.ReadOnly = !(column.ColumnName.Equals("ACTIVE"));
				}
			}
			return data;
		}

		public override void UpdateGrid(Infragistics.Win.UltraWinGrid.UltraGrid aGrid) {
			aGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
			aGrid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.Default;
			aGrid.DataSource=this.Data;
			// The column is only hidden, so it stays in Data.
			aGrid.DisplayLayout.Bands[0].Columns["BMXIEN"].Hidden=true;
			aGrid.DisplayLayout.Bands[0].Columns["START (MOS)"].Width=75;
			aGrid.DisplayLayout.Bands[0].Columns["STOP (MOS)"].Width=75;
			aGrid.DisplayLayout.Bands[0].Columns["TYPE"].Width=250;
			aGrid.DisplayLayout.Bands[0].Columns["TITLE"].Width=350;
			aGrid.DisplayLayout.Bands[0].Columns["CODE"].Width=75;
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Editor.DataFilter =
				new InfraCheckEditorDataFiler();
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Editor.ValueChanged +=
				new EventHandler(Editor_ValueChanged);
		}

		private void Editor_ValueChanged(object sender, EventArgs e) {
			this.MainWindow.IsDirty = true;
			this.MainWindow.UpdateCues();
		}
	}
}
