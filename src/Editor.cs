/*
 * Base class for the knowledge base editors. Each subclass sets RpcString and Title in its
 * constructor and implements UpdateGrid. This class loads the table through the BMXNet session,
 * records whether the load worked, and saves edits back. Bmx must be assigned before RefreshData
 * or SaveChanges, since both call through it.
 */
namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor {
	using System;
	using System.Data;
	using IndianHealthService.BMXNet;

	public abstract class Editor {
		private BMXNetSession _bmx;
		private DataTable _data;
		private string _bmxAdoString;
		private string _title;
		private string _dataIssueMessage = "";
		private bool _hasData;
		private KnowledgeBaseEditorWindow _mainWindow;
		private string _rpcString;

		public Editor() {
		}

		public BMXNetSession Bmx {
			get {
				return this._bmx;
			}
			set {
				this._bmx = value;
			}
		}

		#region 'SaveChanges'
		public virtual bool SaveChanges() {
			// The whole table is handed to the session, which decides what is sent.
			return Bmx.SaveChanges(this.Data);
		}
		#endregion

		#region 'HasChanges'
		public virtual bool HasChanges() {
			// GetChanges returns null when no row was added, edited or deleted, so null means
			// nothing to save; a table never loaded has nothing to save either.
			return (this.Data != null && this.Data.GetChanges() != null);
		}
		#endregion

		#region 'HasData'
		public bool HasData {
			get {
				return this._hasData;
			}
			set {
				this._hasData = value;
			}
		}
		#endregion

		#region 'DataIssueMessage'
		public string DataIssueMessage {
			get {
				return this._dataIssueMessage;
			}
			set {
				this._dataIssueMessage = value;
			}
		}
		#endregion

		#region 'Title'
		public string Title {
			get {
				return this._title;
			}
			set {
				this._title = value;
			}
		}
		#endregion

		#region 'RefreshData'
		public virtual DataTable RefreshData() {
			// The argument string is empty, and a null table is treated as a failed load.
			this.Data = Bmx.TableFromRPC(this.RpcString, "", "VEN RPC");
			this.HasData = (this.Data != null);
			if (!this.HasData) {
				// RpcResult is kept as the reason for the failure. After a successful load, any
				// earlier message stays as it was.
				this.DataIssueMessage = Bmx.RpcResult;
			}
			return this.Data;
		}
		#endregion

		#region 'UpdateGrid'
		abstract public void UpdateGrid(Infragistics.Win.UltraWinGrid.UltraGrid aGrid);
		#endregion

		#region 'Mutators'
		public override String ToString() {
			// Returns Title, so converting an editor to text shows its title.
			return this.Title;
		}
		public KnowledgeBaseEditorWindow MainWindow {
			get {
				return _mainWindow;
			}
			set {
				_mainWindow = value;
			}
		}
		public string BmxAdoString {
			get {
				return _bmxAdoString;
			}
			set {
				_bmxAdoString = value;
			}
		}
		public string RpcString {
			get {
				return _rpcString;
			}
			set {
				_rpcString = value;
			}
		}
		public DataTable Data {
			get {
				return this._data;
			}
			set {
				this._data = value;
			}
		}
		#endregion

	}
}
