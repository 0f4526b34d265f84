// Stand-in for the Infragistics.Win base types (appearances, editors, data filters): only the
// members the knowledge base editor uses, built on Windows Forms. Not the Infragistics library.
namespace Infragistics.Win {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public enum DefaultableBoolean { Default, True, False }
	public enum HeaderStyle { Default, Standard, XPThemed }
	public enum GradientStyle { None, Vertical, Horizontal }
	public enum TextPlacement { Default, BelowImage, RightOfImage }
	public enum ConversionDirection { EditorToOwner, OwnerToEditor, DisplayToEditor, EditorToDisplay }

	/// <summary>
	/// Colours and image of a part; the owner reads them when it paints.
	/// </summary>
	public class Appearance {
		public Color BackColor = Color.Empty;
		public Color BackColor2 = Color.Empty;
		public GradientStyle BackGradientStyle;
		public Image Image;
	}

	public interface IEditorDataFilter {
		object Convert(EditorDataFilterConvertArgs args);
	}

	public class EditorDataFilterConvertArgs : EventArgs {
		public EditorDataFilterConvertArgs(ConversionDirection direction, object value) {
			Direction = direction;
			Value = value;
		}
		public ConversionDirection Direction;
		public object Value;
		public bool Handled;
	}

	/// <summary>
	/// The editor of a grid column: converts values through DataFilter and tells of the user's changes.
	/// </summary>
	public class EmbeddableEditorBase {
		public IEditorDataFilter DataFilter;
		public event EventHandler ValueChanged;

		public object Convert(ConversionDirection direction, object value) {
			return DataFilter == null ? value : DataFilter.Convert(new EditorDataFilterConvertArgs(direction, value));
		}
		internal void OnValueChanged() {
			if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// The on-screen part of a tool.
	/// </summary>
	public class UIElement {
		private readonly ToolStripItem _item;
		public UIElement(ToolStripItem item) {
			_item = item;
		}
		public void Invalidate(bool recursive) {
			_item.Invalidate();
		}
	}
}
