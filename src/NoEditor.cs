namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor
{
	/// <summary>
	/// This is the "You have not selected a knowledgebase editor yet" screen.
	/// </summary>
	public class NoEditor : Editor
	{
		/// <summary>
		/// The title is the only state this screen sets, so the editor selector has something to
		/// show before an editor is chosen.
		/// </summary>
		public NoEditor()
		{
			Title = "[Select Editor...]";
		}

		/// <summary>
		/// Save intentionally has no effect here.
		/// </summary>
		/// <returns></returns>
		public override bool SaveChanges()
		{
			// Reporting success lets any save or switch flow continue without blocking on this
			// screen.
			return true;
		}

		/// <summary>
		/// Save has no data to save; it's a screen.
		/// </summary>
		/// <returns></returns>
		public override bool HasChanges()
		{
			return false;
		}

		/// <summary>
		/// This no-op gets ignored; there's no grid here.
		/// </summary>
		public override void UpdateGrid(Infragistics.Win.UltraWinGrid.UltraGrid aGrid)
		{
		}

	}
}
