// Stand-in for the Infragistics UltraGrid (Infragistics.Win.UltraWinGrid): a DataGridView that
// shows a DataTable, with a filter row, a group-by box and check box columns driven through the
// column's editor. Only the members the knowledge base editor uses. Not the Infragistics library.
namespace Infragistics.Win.UltraWinGrid {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;
	using Appearance = Infragistics.Win.Appearance;

	public enum ColumnStyle { Default, CheckBox }
	public enum CellClickAction { Default, Edit, RowSelect, CellSelect }
	public enum HeaderClickAction { Default, Select, SortSingle, SortMulti }
	public enum ScrollBounds { ScrollToLastItem, ScrollToFill }
	public enum ScrollStyle { Deferred, Immediate }
	public enum ViewStyleBand { Vertical, Horizontal, OutlookGroupBy }
	public enum AutoFitStyle { None, ResizeAllColumns, ExtendLastColumn }
	public enum FilterUIType { Default, HeaderIcons, FilterRow }
	public enum SpecialRowSeparator { Default, None, TemplateAddRow, FilterRow }

	public delegate void CellEventHandler(object sender, CellEventArgs e);
	public delegate void RowEventHandler(object sender, RowEventArgs e);
	public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);
	public class CellEventArgs : EventArgs { }
	public class RowEventArgs : EventArgs { }
	public class InitializeLayoutEventArgs : EventArgs { }

	/// <summary>
	/// Unlike the Infragistics grid, which binds to any list or DataSet and can show several bands,
	/// this one shows only a DataTable, in one band. Any other data source leaves the grid empty.
	/// </summary>
	public class UltraGrid : Control, ISupportInitialize {
		private readonly DataGridView _view = new DataGridView();
		private readonly Panel _filterRow = new Panel();
		private readonly Label _groupByBox = new Label();
		private readonly UltraGridLayout _layout;
		private object _dataSource;
		private DataView _dataView;
		private DataRow _pendingRow;
		private string _pendingColumn;
		private object _pendingValue;
		public bool ExitEditModeOnLeave;

		public event EventHandler AfterExitEditMode;
		public event RowEventHandler AfterRowUpdate;
		public event CellEventHandler CellChange;
		public event CellEventHandler AfterCellUpdate;
		public event InitializeLayoutEventHandler InitializeLayout;

		public UltraGrid() {
			_view.Dock = DockStyle.Fill;
			_view.AutoGenerateColumns = false;
			_view.AllowUserToAddRows = false;
			_view.AllowUserToDeleteRows = false;
			_view.RowHeadersVisible = false;
			_view.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			_view.CellPainting += new DataGridViewCellPaintingEventHandler(View_CellPainting);
			_view.CellClick += new DataGridViewCellEventHandler(View_CellClick);
			_view.CellEndEdit += delegate { if (AfterExitEditMode != null) AfterExitEditMode(this, EventArgs.Empty); };
			_view.ColumnWidthChanged += delegate { LayoutFilterRow(); };
			_view.Scroll += delegate { LayoutFilterRow(); };
			_filterRow.Dock = DockStyle.Top;
			_filterRow.Height = 22;
			_groupByBox.Dock = DockStyle.Top;
			_groupByBox.Height = 32;
			_groupByBox.BackColor = SystemColors.ControlDark;
			_groupByBox.ForeColor = SystemColors.ControlLightLight;
			_groupByBox.TextAlign = ContentAlignment.MiddleLeft;
			// The box only shows this text. Dragging a header onto it groups nothing, unlike the
			// Infragistics group-by box.
			_groupByBox.Text = "Drag a column header here to group by that column.";
			Controls.Add(_view);
			Controls.Add(_filterRow);
			Controls.Add(_groupByBox);
			_layout = new UltraGridLayout(this);
			_view.Resize += delegate { LayoutColumns(); };
			Sync();
		}

		public UltraGridLayout DisplayLayout {
			get { return _layout; }
		}

		public object DataSource {
			get { return _dataSource; }
			set {
				_dataSource = value;
				DataTable table = value as DataTable;
				_dataView = (table == null) ? null : new DataView(table);
				_pendingRow = null;
				ColumnsCollection columns = _layout.Bands[0].Columns;
				columns.Clear();
				_view.DataSource = null;
				_view.Columns.Clear();
				_filterRow.Controls.Clear();
				if (table != null) {
					foreach (DataColumn dataColumn in table.Columns) {
						columns.Add(new UltraGridColumn(this, dataColumn));
						DataGridViewColumn column = new DataGridViewTextBoxColumn();
						column.Name = column.DataPropertyName = column.HeaderText = dataColumn.ColumnName;
						_view.Columns.Add(column);
						TextBox filter = new TextBox();
						filter.Name = dataColumn.ColumnName;
						filter.TextChanged += delegate { ApplyFilter(); };
						_filterRow.Controls.Add(filter);
					}
					_view.DataSource = _dataView;
				}
				Sync();
				if (InitializeLayout != null) InitializeLayout(this, new InitializeLayoutEventArgs());
			}
		}

		/// <summary>
		/// Commits the pending edit to the data source.
		/// </summary>
		public void UpdateData() {
			// Only a check box click leaves a pending value, so AfterCellUpdate and AfterRowUpdate
			// fire only after one. Infragistics raises them whenever a cell or row is updated.
			_view.EndEdit();
			if (_pendingRow == null) return;
			_pendingRow[_pendingColumn] = _pendingValue;
			_pendingRow = null;
			if (AfterCellUpdate != null) AfterCellUpdate(this, new CellEventArgs());
			if (AfterRowUpdate != null) AfterRowUpdate(this, new RowEventArgs());
		}

		public void BeginInit() { }
		public void EndInit() { }

		/// <summary>
		/// Brings the controls in line with the layout's settings.
		/// </summary>
		internal void Sync() {
			if (_layout == null) return;
			UltraGridOverride layoutOverride = _layout.Override;
			UltraGridBand band = _layout.Bands[0];
			foreach (UltraGridColumn column in band.Columns) {
				DataGridViewColumn viewColumn = _view.Columns[column.Key];
				viewColumn.Visible = !column.Hidden;
				viewColumn.ReadOnly = !IsEditable(column) || column.Style == ColumnStyle.CheckBox;
				viewColumn.SortMode = (layoutOverride.HeaderClickAction == HeaderClickAction.SortMulti)
					? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
			}
			_view.AlternatingRowsDefaultCellStyle.BackColor = layoutOverride.RowAlternateAppearance.BackColor;
			_groupByBox.Visible = !_layout.GroupByBox.Hidden;
			DefaultableBoolean filtering = (band.Override.AllowRowFiltering != DefaultableBoolean.Default)
				? band.Override.AllowRowFiltering : layoutOverride.AllowRowFiltering;
			bool showFilter = filtering == DefaultableBoolean.True && layoutOverride.FilterUIType == FilterUIType.FilterRow;
			if (!showFilter) {
				foreach (Control filter in _filterRow.Controls) filter.Text = "";
			}
			_filterRow.Visible = showFilter;
			LayoutColumns();
		}

		/// <summary>
		/// Sizes the columns to their widths, or in proportion to them across the grid when the
		/// layout fits them.
		/// </summary>
		private void LayoutColumns() {
			int total = 0;
			foreach (UltraGridColumn column in _layout.Bands[0].Columns) {
				if (!column.Hidden) total += column.Width;
			}
			int room = _view.ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 2;
			// Only ResizeAllColumns is honoured. ExtendLastColumn leaves the widths as set,
			// whereas Infragistics widens the last column to fill the grid.
			bool fit = _layout.AutoFitStyle == AutoFitStyle.ResizeAllColumns && total > 0 && room > 0;
			foreach (UltraGridColumn column in _layout.Bands[0].Columns) {
				_view.Columns[column.Key].Width = fit ? Math.Max(column.Width * room / total, 5) : column.Width;
			}
			LayoutFilterRow();
		}

		private bool IsEditable(UltraGridColumn column) {
			return !column.DataColumn.ReadOnly && _layout.Override.AllowUpdate == DefaultableBoolean.True;
		}

		private void LayoutFilterRow() {
			int x = -_view.HorizontalScrollingOffset;
			foreach (Control filter in _filterRow.Controls) {
				DataGridViewColumn column = _view.Columns[filter.Name];
				filter.Visible = column.Visible;
				filter.SetBounds(x, 0, column.Width, _filterRow.Height);
				if (column.Visible) x += column.Width;
			}
		}

		/// <summary>
		/// Keeps only the rows whose value contains the text typed under each column.
		/// </summary>
		private void ApplyFilter() {
			if (_dataView == null) return;
			List<string> terms = new List<string>();
			foreach (Control filter in _filterRow.Controls) {
				if (filter.Text.Length > 0) {
					terms.Add("Convert([" + filter.Name.Replace("]", "\\]") + "], 'System.String') LIKE '%"
						+ filter.Text.Replace("'", "''").Replace("[", "[[]").Replace("*", "[*]").Replace("%", "[%]") + "%'");
				}
			}
			_dataView.RowFilter = string.Join(" AND ", terms.ToArray());
		}

		private CheckState CheckStateOf(UltraGridColumn column, DataRow row) {
			object value = (row == _pendingRow && column.Key == _pendingColumn) ? _pendingValue : row[column.Key];
			object state = column.Editor.Convert(ConversionDirection.OwnerToEditor, value);
			return (state is CheckState) ? (CheckState)state : CheckState.Unchecked;
		}

		private UltraGridColumn CheckBoxColumn(int columnIndex, int rowIndex) {
			if (columnIndex < 0 || rowIndex < 0) return null;
			UltraGridColumn column = _layout.Bands[0].Columns[_view.Columns[columnIndex].Name];
			return (column.Style == ColumnStyle.CheckBox) ? column : null;
		}

		private void View_CellPainting(object sender, DataGridViewCellPaintingEventArgs e) {
			UltraGridColumn column = CheckBoxColumn(e.ColumnIndex, e.RowIndex);
			if (column == null) return;
			e.PaintBackground(e.ClipBounds, (e.State & DataGridViewElementStates.Selected) != 0);
			CheckState state = CheckStateOf(column, ((DataRowView)_view.Rows[e.RowIndex].DataBoundItem).Row);
			Rectangle box = new Rectangle(e.CellBounds.X + (e.CellBounds.Width - 13) / 2, e.CellBounds.Y + (e.CellBounds.Height - 13) / 2, 13, 13);
			ControlPaint.DrawCheckBox(e.Graphics, box, (state == CheckState.Checked) ? ButtonState.Checked : ButtonState.Normal);
			e.Handled = true;
		}

		/// <summary>
		/// A click on an editable check box ticks or clears it: the editor turns the new state into
		/// the cell's value, which waits for UpdateData.
		/// </summary>
		private void View_CellClick(object sender, DataGridViewCellEventArgs e) {
			UltraGridColumn column = CheckBoxColumn(e.ColumnIndex, e.RowIndex);
			if (column == null || !IsEditable(column)) return;
			DataRow row = ((DataRowView)_view.Rows[e.RowIndex].DataBoundItem).Row;
			CheckState state = (CheckStateOf(column, row) == CheckState.Checked) ? CheckState.Unchecked : CheckState.Checked;
			_pendingValue = column.Editor.Convert(ConversionDirection.EditorToOwner, state);
			_pendingRow = row;
			_pendingColumn = column.Key;
			_view.InvalidateCell(e.ColumnIndex, e.RowIndex);
			column.Editor.OnValueChanged();
			// Raised only for check box clicks, never for typed text. Infragistics raises
			// CellChange for each change made in any cell.
			if (CellChange != null) CellChange(this, new CellEventArgs());
		}
	}

	public class UltraGridLayout {
		private readonly UltraGrid _grid;
		private AutoFitStyle _autoFitStyle;
		public readonly UltraGridOverride Override;
		public readonly GroupByBox GroupByBox;
		public readonly List<UltraGridBand> Bands = new List<UltraGridBand>();
		/// <summary>
		/// These settings are stored but never read here, so scroll regions, scroll bounds, scroll
		/// style, view style and caption have no effect, unlike in Infragistics.
		/// </summary>
		public int MaxColScrollRegions;
		public int MaxRowScrollRegions;
		public ScrollBounds ScrollBounds;
		public ScrollStyle ScrollStyle;
		public ViewStyleBand ViewStyleBand;
		public DefaultableBoolean CaptionVisible;

		internal UltraGridLayout(UltraGrid grid) {
			_grid = grid;
			Override = new UltraGridOverride(grid);
			GroupByBox = new GroupByBox(grid);
			Bands.Add(new UltraGridBand(grid));
		}

		public AutoFitStyle AutoFitStyle {
			get { return _autoFitStyle; }
			set { _autoFitStyle = value; _grid.Sync(); }
		}
	}

	public class GroupByBox {
		private readonly UltraGrid _grid;
		private bool _hidden;
		internal GroupByBox(UltraGrid grid) {
			_grid = grid;
		}
		public bool Hidden {
			get { return _hidden; }
			set { _hidden = value; _grid.Sync(); }
		}
	}

	public class UltraGridOverride {
		private readonly UltraGrid _grid;
		private DefaultableBoolean _allowUpdate;
		private DefaultableBoolean _allowRowFiltering;
		private FilterUIType _filterUIType;
		private HeaderClickAction _headerClickAction;
		/// <summary>
		/// CellClickAction, CellPadding, HeaderStyle and the separator settings are stored but
		/// unread here. A click always selects the full row, while Infragistics applies these
		/// settings.
		/// </summary>
		public CellClickAction CellClickAction;
		public int CellPadding;
		public HeaderStyle HeaderStyle;
		public SpecialRowSeparator SpecialRowSeparator;
		public readonly Appearance SpecialRowSeparatorAppearance = new Appearance();
		public readonly Appearance RowAlternateAppearance = new Appearance();

		internal UltraGridOverride(UltraGrid grid) {
			_grid = grid;
		}
		public DefaultableBoolean AllowUpdate {
			get { return _allowUpdate; }
			set { _allowUpdate = value; _grid.Sync(); }
		}
		public DefaultableBoolean AllowRowFiltering {
			get { return _allowRowFiltering; }
			set { _allowRowFiltering = value; _grid.Sync(); }
		}
		public FilterUIType FilterUIType {
			get { return _filterUIType; }
			set { _filterUIType = value; _grid.Sync(); }
		}
		public HeaderClickAction HeaderClickAction {
			get { return _headerClickAction; }
			set { _headerClickAction = value; _grid.Sync(); }
		}
	}

	public class UltraGridBand {
		public readonly UltraGridOverride Override;
		public readonly ColumnsCollection Columns = new ColumnsCollection();
		internal UltraGridBand(UltraGrid grid) {
			Override = new UltraGridOverride(grid);
		}
	}

	/// <summary>
	/// The band's columns by key; an unknown key throws.
	/// </summary>
	public class ColumnsCollection : KeyedCollection<string, UltraGridColumn> {
		protected override string GetKeyForItem(UltraGridColumn column) {
			return column.Key;
		}
	}

	public class UltraGridColumn {
		private readonly UltraGrid _grid;
		private bool _hidden;
		private int _width = 100;
		private ColumnStyle _style;
		internal readonly DataColumn DataColumn;
		public readonly EmbeddableEditorBase Editor = new EmbeddableEditorBase();

		internal UltraGridColumn(UltraGrid grid, DataColumn dataColumn) {
			_grid = grid;
			DataColumn = dataColumn;
		}
		public string Key {
			get { return DataColumn.ColumnName; }
		}
		public bool Hidden {
			get { return _hidden; }
			set { _hidden = value; _grid.Sync(); }
		}
		public int Width {
			get { return _width; }
			set { _width = value; _grid.Sync(); }
		}
		public ColumnStyle Style {
			get { return _style; }
			set { _style = value; _grid.Sync(); }
		}
	}
}
