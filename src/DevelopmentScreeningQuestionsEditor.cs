/*
 * Configures the knowledge-base editor for development screening questions. The constructor sets
 * the query and RPC strings that the base Editor uses. RefreshData reloads the table and then
 * leaves only the ACTIVE column of Data editable. UpdateGrid binds Data to the grid and turns
 * ACTIVE into a YES/NO checkbox. Each checkbox change marks the main window dirty and refreshes
 * its cues.
 */
using System;

using Infragistics.Win.UltraWinGrid;
using System.Data;

namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor
{
	public class DevelopmentScreeningQuestionsEditor : Editor
	{
		public DevelopmentScreeningQuestionsEditor()
		{
			BmxAdoString = "BMX ADO SS^VEN KB PT ED ITEMS^^B~34~37~9999";
			RpcString = "VEN KB EDIT DEV";
			Title = "Development Screening Questions";
		}

		public override System.Data.DataTable RefreshData()
		{
			DataTable data = base.RefreshData();

			if (data == null)
			{
				return null;
			}

			foreach (DataColumn column in Data.Columns)
			{
				// Every column except ACTIVE is locked, so the grid-wide AllowUpdate set in
				// UpdateGrid lets users edit ACTIVE alone.
				column.ReadOnly = !(column.ColumnName.Equals("ACTIVE"));
			}
			return data;
		}


		public override void UpdateGrid(Infragistics.Win.UltraWinGrid.UltraGrid aGrid)
		{
			// Update the columns
			aGrid.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
			aGrid.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.Default;

			aGrid.DataSource = Data;

			// BMXIEN is hidden from view but stays in the bound table.
			aGrid.DisplayLayout.Bands[0].Columns["BMXIEN"].Hidden = true;
			aGrid.DisplayLayout.Bands[0].Columns["START (MOS)"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["STOP (MOS)"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["TYPE"].Width = 250;
			aGrid.DisplayLayout.Bands[0].Columns["TITLE"].Width = 350;
			aGrid.DisplayLayout.Bands[0].Columns["CODE"].Width = 75;
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Width = 75;

			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Style = ColumnStyle.CheckBox;
			// The filter turns the checkbox state into the YES/NO text kept in the cell, and turns
			// that text back into a state.
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Editor.DataFilter = new InfraCheckEditorDataFiler();
			aGrid.DisplayLayout.Bands[0].Columns["ACTIVE"].Editor.ValueChanged += new EventHandler(Editor_ValueChanged);
		}

		private void Editor_ValueChanged(object sender, EventArgs e)
		{
			MainWindow.IsDirty = true;
			MainWindow.UpdateCues();
		}
	}
}
