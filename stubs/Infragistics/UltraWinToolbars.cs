// Stand-in for the Infragistics toolbars manager (Infragistics.Win.UltraWinToolbars): toolbars
// shown as ToolStrips inside dock areas on the form's sides. Only the members the knowledge base
// editor uses. Not the Infragistics library.
namespace Infragistics.Win.UltraWinToolbars {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Appearance = Infragistics.Win.Appearance;

	public enum ToolbarStyle { Default, Office2000, OfficeXP, Office2003 }
	public enum DockedPosition { Left, Right, Top, Bottom }
	public enum GrabHandleStyle { Default, None, Standard }
	public enum ToolDisplayStyle { Default, ImageOnlyOnToolbars, TextOnlyAlways, ImageAndText }

	public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);
	public delegate void ToolEventHandler(object sender, ToolEventArgs e);
	public class ToolClickEventArgs : EventArgs {
		public readonly ToolBase Tool;
		public ToolClickEventArgs(ToolBase tool) {
			Tool = tool;
		}
	}
	public class ToolEventArgs : EventArgs { }

	/// <summary>
	/// Toolbars here stay where they are docked and cannot be dragged or floated. Style,
	/// LockToolbars, DockWithinContainer and UseLargeImagesOnMenu are stored but unread, whereas
	/// Infragistics acts on them.
	/// </summary>
	public class UltraToolbarsManager : Component, ISupportInitialize {
		internal readonly List<UltraToolbarsDockArea> DockAreas = new List<UltraToolbarsDockArea>();
		public int DesignerFlags;
		public Control DockWithinContainer;
		public ToolbarStyle Style;
		public bool LockToolbars;
		public bool UseLargeImagesOnMenu;
		public bool UseLargeImagesOnToolbar;
		public readonly Appearance Appearance = new Appearance();
		public readonly Appearance DockAreaAppearance = new Appearance();
		public readonly ToolbarSettings ToolbarSettings;
		public readonly ToolbarsCollection Toolbars;
		public readonly ToolsCollection Tools;
		public event ToolClickEventHandler ToolClick;
		/// <summary>
		/// Declared but never raised here, unlike Infragistics, which raises it when a tool's value
		/// changes.
		/// </summary>
		public event ToolEventHandler ToolValueChanged;

		public UltraToolbarsManager(IContainer container) {
			container.Add(this);
			ToolbarSettings = new ToolbarSettings(this);
			Toolbars = new ToolbarsCollection(this);
			Tools = new ToolsCollection(this);
		}

		public void BeginInit() { }
		public void EndInit() { }

		internal void OnToolClick(ToolBase tool) {
			if (ToolClick != null) ToolClick(this, new ToolClickEventArgs(tool));
		}

		internal void Rebuild() {
			foreach (UltraToolbarsDockArea area in DockAreas) area.Rebuild();
		}
	}

	public class ToolbarSettings {
		private readonly UltraToolbarsManager _manager;
		private ToolDisplayStyle _toolDisplayStyle;
		public readonly Appearance Appearance = new Appearance();
		/// <summary>
		/// Stored but unread. No grab handles or toolbar captions are drawn here.
		/// </summary>
		public GrabHandleStyle GrabHandleStyle;
		public TextPlacement CaptionPlacement;

		internal ToolbarSettings(UltraToolbarsManager manager) {
			_manager = manager;
		}
		public ToolDisplayStyle ToolDisplayStyle {
			get { return _toolDisplayStyle; }
			set { _toolDisplayStyle = value; _manager.Rebuild(); }
		}
	}

	public class ToolbarsCollection : KeyedCollection<string, UltraToolbar> {
		private readonly UltraToolbarsManager _manager;
		internal ToolbarsCollection(UltraToolbarsManager manager) {
			_manager = manager;
		}
		protected override string GetKeyForItem(UltraToolbar toolbar) {
			return toolbar.Key;
		}
		public UltraToolbar AddToolbar(string key) {
			UltraToolbar toolbar = new UltraToolbar(_manager, key);
			Add(toolbar);
			return toolbar;
		}
	}

	public class UltraToolbar {
		private readonly UltraToolbarsManager _manager;
		private bool _visible;
		private DockedPosition _dockedPosition;
		public readonly string Key;
		public bool IsMainMenuBar;
		public readonly ToolbarSettings Settings;
		public readonly ToolsCollection Tools;

		internal UltraToolbar(UltraToolbarsManager manager, string key) {
			_manager = manager;
			Key = key;
			Settings = new ToolbarSettings(manager);
			Tools = new ToolsCollection(manager, this);
		}
		public bool Visible {
			get { return _visible; }
			set { _visible = value; _manager.Rebuild(); }
		}
		public DockedPosition DockedPosition {
			get { return _dockedPosition; }
			set { _dockedPosition = value; _manager.Rebuild(); }
		}
	}

	/// <summary>
	/// The manager's tools, or those a toolbar shows; AddTool puts the manager's tool on the toolbar.
	/// </summary>
	public class ToolsCollection : KeyedCollection<string, ToolBase> {
		private readonly UltraToolbarsManager _manager;
		private readonly UltraToolbar _toolbar;
		internal ToolsCollection(UltraToolbarsManager manager, UltraToolbar toolbar = null) {
			_manager = manager;
			_toolbar = toolbar;
		}
		protected override string GetKeyForItem(ToolBase tool) {
			return tool.Key;
		}
		protected override void InsertItem(int index, ToolBase tool) {
			base.InsertItem(index, tool);
			if (_toolbar == null) tool.Manager = _manager;
			else _manager.Rebuild();
		}
		public ToolBase AddTool(string key) {
			ToolBase tool = _manager.Tools[key];
			Add(tool);
			return tool;
		}
		public bool Exists(string key) {
			return Contains(key);
		}
	}

	public class ToolAppearances {
		public readonly Appearance Appearance = new Appearance();
	}

	public class SharedProps {
		private readonly ToolBase _tool;
		private bool _enabled = true;
		public string Caption;
		public string ToolTipText;
		/// <summary>
		/// Stored but unread. Each item takes its preferred size here.
		/// </summary>
		public int Width;
		public bool Spring;
		public readonly ToolAppearances AppearancesLarge = new ToolAppearances();

		internal SharedProps(ToolBase tool) {
			_tool = tool;
		}
		public bool Enabled {
			get { return _enabled; }
			set { _enabled = value; _tool.Apply(); }
		}
	}

	public class InstanceProps {
		public string Caption;
		public bool IsFirstInGroup;
	}

	public abstract class ToolBase {
		protected ToolStripItem _item;
		internal UltraToolbarsManager Manager;
		public readonly string Key;
		public readonly SharedProps SharedProps;
		public readonly InstanceProps InstanceProps = new InstanceProps();

		protected ToolBase(string key) {
			Key = key;
			SharedProps = new SharedProps(this);
		}

		/// <summary>
		/// Null until the tool is on screen.
		/// </summary>
		public UIElement UIElement {
			get { return (_item != null && _item.Visible) ? new UIElement(_item) : null; }
		}

		internal ToolStripItem Item {
			get {
				if (_item == null) {
					_item = CreateItem();
					_item.Click += delegate { OnClick(); };
					Apply();
				}
				return _item;
			}
		}

		protected virtual ToolStripItem CreateItem() {
			return new ToolStripButton();
		}

		protected virtual void OnClick() {
			Manager.OnToolClick(this);
		}

		internal virtual void Apply() {
			if (_item == null) return;
			_item.Text = InstanceProps.Caption ?? SharedProps.Caption;
			_item.Image = SharedProps.AppearancesLarge.Appearance.Image;
			_item.ToolTipText = SharedProps.ToolTipText;
			_item.Enabled = SharedProps.Enabled;
		}
	}

	public class ButtonTool : ToolBase {
		public ButtonTool(string key) : base(key) { }
	}

	public class StateButtonTool : ToolBase {
		private bool _checked;
		public StateButtonTool(string key) : base(key) { }

		/// <summary>
		/// Shown at once; only a click by the user raises ToolClick.
		/// </summary>
		public bool Checked {
			get { return _checked; }
			set { _checked = value; Apply(); }
		}

		protected override void OnClick() {
			Checked = !Checked;
			base.OnClick();
		}

		internal override void Apply() {
			base.Apply();
			if (_item is ToolStripButton) ((ToolStripButton)_item).Checked = _checked;
		}
	}

	public class LabelTool : ToolBase {
		public LabelTool(string key) : base(key) { }
		protected override ToolStripItem CreateItem() {
			return new ToolStripLabel();
		}
	}

	/// <summary>
	/// Docks on its side of the form and shows the visible toolbars of that position.
	/// </summary>
	public class UltraToolbarsDockArea : Control {
		private readonly ToolStrip _strip = new ToolStrip();
		private DockedPosition _dockedPosition;
		private UltraToolbarsManager _manager;

		public UltraToolbarsDockArea() {
			_strip.Dock = DockStyle.Fill;
			_strip.GripStyle = ToolStripGripStyle.Hidden;
			_strip.RenderMode = ToolStripRenderMode.System;
			Controls.Add(_strip);
		}

		public DockedPosition DockedPosition {
			get { return _dockedPosition; }
			set {
				_dockedPosition = value;
				Dock = (value == DockedPosition.Left) ? DockStyle.Left : (value == DockedPosition.Right) ? DockStyle.Right
					: (value == DockedPosition.Top) ? DockStyle.Top : DockStyle.Bottom;
				_strip.LayoutStyle = (Dock == DockStyle.Left || Dock == DockStyle.Right)
					? ToolStripLayoutStyle.VerticalStackWithOverflow : ToolStripLayoutStyle.HorizontalStackWithOverflow;
			}
		}

		public UltraToolbarsManager ToolbarsManager {
			get { return _manager; }
			set {
				_manager = value;
				_manager.DockAreas.Add(this);
				Rebuild();
			}
		}

		internal void Rebuild() {
			_strip.Items.Clear();
			_strip.ImageScalingSize = _manager.UseLargeImagesOnToolbar ? new Size(32, 32) : new Size(16, 16);
			List<ToolStripItem> pushedRight = new List<ToolStripItem>();
			foreach (UltraToolbar toolbar in _manager.Toolbars) {
				if (!toolbar.Visible || toolbar.DockedPosition != _dockedPosition) continue;
				bool spring = false;
				foreach (ToolBase tool in toolbar.Tools) {
					List<ToolStripItem> items = spring ? pushedRight : null;
					if (tool.InstanceProps.IsFirstInGroup && _strip.Items.Count > 0) Place(new ToolStripSeparator(), items);
					ToolStripItem item = tool.Item;
					// Only ImageAndText shows captions here. Every other style, TextOnlyAlways
					// included, shows images alone, while Infragistics shows text alone for
					// TextOnlyAlways. The manager's ToolbarSettings value is never used as a
					// fallback for a toolbar's Default.
					item.DisplayStyle = (toolbar.Settings.ToolDisplayStyle == ToolDisplayStyle.ImageAndText)
						? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Image;
					item.TextImageRelation = TextImageRelation.ImageAboveText;
					Place(item, items);
					// A Spring tool keeps its own size, and the tools after it are pushed to the
					// far end. In Infragistics the spring tool itself stretches to fill the free
					// space.
					spring |= tool.SharedProps.Spring;
				}
			}
			// Right-aligned items are laid out from the far end, so the last one goes first.
			for (int i = pushedRight.Count - 1; i >= 0; i--) {
				pushedRight[i].Alignment = ToolStripItemAlignment.Right;
				_strip.Items.Add(pushedRight[i]);
			}
			_strip.BackColor = OrDefault(_manager.ToolbarSettings.Appearance.BackColor, SystemColors.Control);
			BackColor = OrDefault(_manager.DockAreaAppearance.BackColor, SystemColors.Control);
			// The strip's thickness is that of its largest item.
			bool across = Dock == DockStyle.Top || Dock == DockStyle.Bottom;
			int size = 0;
			foreach (ToolStripItem item in _strip.Items) {
				Size itemSize = item.GetPreferredSize(Size.Empty) + item.Margin.Size;
				size = Math.Max(size, (across ? itemSize.Height + _strip.Padding.Vertical : itemSize.Width + _strip.Padding.Horizontal) + 4);
			}
			if (across) Height = size;
			else Width = size;
		}

		private void Place(ToolStripItem item, List<ToolStripItem> pushedRight) {
			if (pushedRight != null) pushedRight.Add(item);
			else _strip.Items.Add(item);
		}

		private static Color OrDefault(Color color, Color otherwise) {
			return color.IsEmpty ? otherwise : color;
		}
	}
}
