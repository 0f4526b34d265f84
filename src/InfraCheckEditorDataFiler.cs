/*
 * Converts between the checkbox editor's CheckState and the YES/NO text held in grid cells, in
 * both directions. Each case it handles sets Handled. Anything it cannot map throws.
 */
using System;
using System.Text;

using Inf = Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;

namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor
{
	public class InfraCheckEditorDataFiler : IEditorDataFilter
	{
		#region IEditorDataFilter Members

		object IEditorDataFilter.Convert(EditorDataFilterConvertArgs args)
		{
			switch (args.Direction)
			{
				// send the editor value to the cell
				case ConversionDirection.EditorToOwner:
					args.Handled = true;

					// Checked becomes YES, Unchecked becomes NO, and Indeterminate becomes an
					// empty string. Any other value breaks out of the switch and reaches the
					// throw.
					switch ((CheckState) args.Value)
					{
						case CheckState.Checked:
							return "YES";
						case CheckState.Unchecked:
							return "NO";
						case CheckState.Indeterminate:
							return String.Empty;
					}
					break;

				// get the value from the cell
				case ConversionDirection.OwnerToEditor:
					args.Handled = true;
					// Any cell text other than YES or NO shows as Checked. For example, an empty
					// cell written from an Indeterminate state reads back as Checked.
					if (args.Value.ToString() == "YES")
						return CheckState.Checked;
					else if (args.Value.ToString() == "NO")
						return CheckState.Unchecked;
					else
						return CheckState.Checked;

				case ConversionDirection.DisplayToEditor:
					args.Handled = true;
					// Display text is matched against the CheckState names, and unmatched text
					// also defaults to Checked.
					if (args.Value.ToString() == "Checked")
						return CheckState.Checked;
					else if (args.Value.ToString() == "Unchecked")
						return CheckState.Unchecked;
					else
						return CheckState.Checked;
			}
			// Reached by any conversion direction not handled above, or by an editor value outside
			// the three check states.
			throw new Exception("Invalid value passed into CheckEditorDataFilter.Convert()");
		}

		#endregion
	}
}
