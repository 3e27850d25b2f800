/*
 * Shows a modal dialog that lists the SQL history, newest first, in a read-only grid. The user can
 * delete entries, clear the list, copy a statement, or pick one entry to replace or append.
 * EditHistory gives the dialog a clone of the history, so edits touch only the copy until the
 * dialog reports a change. Each grid row r maps to history index RowCount - r - 1. Every edit path
 * goes through that mapping, and keeps the history and the DataTable in step. A custom memo editor
 * shows each statement in three lines or fewer.
 */
using System;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.Common.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using System.Data;
using DevExpress.XtraGrid.Views.Base;
using Devart.Shell;
using Col=Devart.SytaTor.Utils.DbHelpKeywords.Columns;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using SR = Devart.SytaTor.ProviderSR;
using RR = Devart.SytaTor.ProviderRes;
using HelpRes = Devart.SytaTor.Utils.DbHelpKeywords;

#pragma warning disable 1591

namespace Devart.SytaTor
{
	/// <summary>
	/// Dialog that lets the user browse and edit the SQL history.
	/// </summary>
	internal class SqlHistoryForm : SizeableDialog
	{
		private DevExpress.XtraEditors.SimpleButton btCancel;
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.SimpleButton btEdit;
		private DevExpress.XtraEditors.SimpleButton btAppend;
		private DevExpress.XtraEditors.SimpleButton btHelp;
		private DevExpress.XtraGrid.GridControl sqlGrid;
		private DevExpress.XtraGrid.Views.Grid.GridView sqlGridView;
		private DevExpress.XtraGrid.Columns.GridColumn colStatus;
		private GridColumn colText;
		private GridColumn colTimestamp;
		private GridColumn colExecutionTimes;
		private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit pictureEditItem;
		private RepositoryItemSqlEdit sqlEditItem;
		private PopupMenu contextMenu;
		private BarButtonItem miEdit;
		private BarButtonItem miCopy;
		private BarButtonItem miDelete;
		private BarButtonItem miClear;
		private StyledBarAndDockingController barAndDockingController;

		/// <summary>
		/// Rows mirror the history in reverse order. Column 0 holds the status image, then text,
		/// timestamp and execution count, all stored as strings.
		/// </summary>
		private DataTable sqlTable;
		private SqlHistory history;
		/// <summary>
		/// Set only through the Modified property, so the buttons are refreshed on every change.
		/// </summary>
		private bool modified;

		// Static public functions

		public static EditHistoryResult EditHistory(ref SqlHistory history)
		{
			// Working on a clone keeps the caller's history untouched unless the dialog reports a
			// modification.
			SqlHistory _history = (SqlHistory)history.Clone();
			using(SqlHistoryForm dialog = new SqlHistoryForm(_history))
			{
				DialogResult dr = dialog.ShowDialog(ServiceManager.MainWindow);
				// This check is independent of the dialog result. Deletions or a cleared history
				// are kept even when the dialog is closed with the Cancel button.
				if(dialog.Modified)
					history = _history;
				// btEdit returns OK, which means Replace. btAppend returns Yes, and any other
				// non-Cancel result falls through to Append.
				return dr == DialogResult.Cancel ?
					EditHistoryResult.Cancel :
					dr == DialogResult.OK ?
					EditHistoryResult.Replace :
					EditHistoryResult.Append;
			}
		}

		// Private constructor

		private SqlHistoryForm(SqlHistory history)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// This must run before the captions below. It rebinds the grid and reassigns the four
			// column fields to the newly populated columns.
			InitSqlHistory(history);
			colExecutionTimes.ToolTip = SR.SqlHistoryForm_colExecutionTimes_ToolTip;
			colExecutionTimes.Caption = SR.SqlHistoryForm_colExecutionTimes_Caption;
			colTimestamp.Caption = SR.SqlHistoryForm_colTimestamp_Caption;
			colTimestamp.ToolTip = SR.SqlHistoryForm_colTimestamp_ToolTip;
			colStatus.ToolTip = SR.SqlHistoryForm_colStatus_ToolTip;
			colText.ToolTip = SR.SqlHistoryForm_colText_ToolTip;
			colStatus.Caption = SR.SqlHistoryForm_colStatus_Caption;
			colText.Caption = SR.SqlHistoryForm_colText_Caption;
			InitializeStrings();

			sqlGrid.Font = VisualStyleConstants.FontMonotype;
			sqlGridView.Appearance.Row.Font = VisualStyleConstants.FontMonotype;
		
			UpdateButtons();

			// Locking sorting, moving and filtering keeps the row order fixed, which the reverse
			// index mapping depends on. Column 0, the status image, gets no caption and a width of
			// 16.
			for(int i = 0;i < sqlGridView.Columns.Count;i++)
			{
				sqlGridView.Columns[i].OptionsColumn.AllowEdit = false;
				sqlGridView.Columns[i].OptionsColumn.AllowFocus = false;
				sqlGridView.Columns[i].OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
				sqlGridView.Columns[i].OptionsColumn.AllowIncrementalSearch = false;
				sqlGridView.Columns[i].OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
				sqlGridView.Columns[i].OptionsColumn.AllowMove = false;
				sqlGridView.Columns[i].OptionsColumn.AllowSize = false;
				sqlGridView.Columns[i].OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
				sqlGridView.Columns[i].OptionsColumn.FixedWidth = true;
				sqlGridView.Columns[i].OptionsColumn.ReadOnly = true;
				if(i == 0)
				{
					sqlGridView.Columns[i].OptionsColumn.ShowCaption = false;
					sqlGridView.Columns[i].Width = 16;
				}
				sqlGridView.Columns[i].OptionsColumn.ShowInCustomizationForm = false;
				sqlGridView.Columns[i].OptionsFilter.AllowAutoFilter = false;
				sqlGridView.Columns[i].OptionsFilter.AllowFilter = false;
				sqlGridView.Columns[i].OptionsFilter.ImmediateUpdateAutoFilter = false;
				sqlGridView.Columns[i].Visible = true;
				sqlGridView.Columns[i].VisibleIndex = i;
			}

			pictureEditItem.CustomHeight = 16;
			pictureEditItem.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Clip;
			colStatus.ColumnEdit = pictureEditItem;
			colStatus.FieldName = "status";
			colStatus.Name = "colStatus";

			sqlEditItem = new RepositoryItemSqlEdit();
			sqlEditItem.Name = "sqlEditItem";
			colText.ColumnEdit = sqlEditItem;
			this.SuspendLayout();

			// The bar manager drives the context menu. Adding it to components disposes it
			// together with the form.
			this.barAndDockingController = new StyledBarAndDockingController(components);
			DevExpress.XtraBars.BarManager barMgr = new DevExpress.XtraBars.BarManager();
			barMgr.AllowQuickCustomization = false;
			barMgr.AllowCustomization = false;
			barMgr.AllowShowToolbarsPopup = false;
			barMgr.Controller = barAndDockingController;
			barMgr.DockingEnabled = false;
			barMgr.MenuAnimationType = DevExpress.XtraBars.AnimationType.Fade;
			barMgr.Form = this;
			barMgr.Images = ServiceManager.Images.ImageList;

			this.contextMenu.Manager = barMgr;
			this.miEdit.Manager = barMgr;
			this.miCopy.Manager = barMgr;
			this.miCopy.ImageIndex = ServiceManager.Images.GetImageIndex(6);
			this.miDelete.Manager = barMgr;
			this.miDelete.ImageIndex = ServiceManager.Images.GetImageIndex(8);
			this.miClear.Manager = barMgr;

			this.contextMenu.ItemLinks.Add(this.miEdit);
			this.contextMenu.ItemLinks.Add(this.miCopy).BeginGroup = true;
			this.contextMenu.ItemLinks.Add(this.miDelete).BeginGroup = true;
			this.contextMenu.ItemLinks.Add(this.miClear);

			components.Add(barMgr);
			components.Add(this.contextMenu);

			this.ResumeLayout(false);

			LayoutInfo = LayoutInfo.WidthMask |
				LayoutInfo.HeightMask | LayoutInfo.StartPosition;

			HelpKeyword = HelpRes.SqlHistory;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitSqlHistory(SqlHistory history)
		{
			this.history = history;
			sqlTable = new DataTable("sqlTable");
			// The status column holds images, so it gets an empty caption and a null default.
			var c = sqlTable.Columns.Add("status", typeof(Bitmap));
			c.Caption = "";
			c.DefaultValue = null;
			sqlTable.Columns.Add("text", typeof(string));
			sqlTable.Columns.Add("timestamp", typeof(string));
			sqlTable.Columns.Add("executiontimes", typeof(string));
			sqlGrid.DataSource = sqlTable;

			Image wrong = ServiceManager.Images.GetImage(70);
			Image succ = ServiceManager.Images.GetImage(20);
			// Walking the history backwards puts the last history entry in grid row 0. For
			// example, with 5 entries, row 0 is history[4] and row 4 is history[0].
			for(int i = history.Count - 1;i >= 0;i--)
			{
				DataRow row = sqlTable.NewRow();
				// The status picture is chosen from the entry's IsWrong flag.
				if(history[i].IsWrong)
					row[0] = succ;
				else
					row[0] = wrong;
				row[1] = history[i].SqlStatement;
				row[2] = history[i].TimeStamp;
				row[3] = history[i].ExecutionTimes.ToString();
				sqlTable.Rows.Add(row);
			}
			// Focuses the row whose text equals the current statement. If none matches,
			// int.MinValue is returned and focus moves to the last row.
			int index = sqlGridView.LocateByValue(
				0, colText, history.Current.SqlStatement);
			if(index != int.MinValue)
				sqlGridView.FocusedRowHandle = index;
			else
				sqlGridView.MoveLast();

			// Regenerates the grid columns from the table. The old column fields are then replaced
			// so that later setup works on the visible columns.
			sqlGridView.PopulateColumns(sqlTable);
			colStatus = sqlGridView.Columns[0];
			colText = sqlGridView.Columns[1];
			colTimestamp = sqlGridView.Columns[2];
			colExecutionTimes = sqlGridView.Columns[3];
		}

		private bool Modified
		{
			get { return modified; }
			set
			{
				modified = value;
				UpdateButtons();
			}
		}

		private void UpdateButtons()
		{
			// Both actions need a focused row, so an empty grid disables them.
			btEdit.Enabled = sqlGridView.FocusedRowHandle != GridControl.InvalidRowHandle;
			btAppend.Enabled = sqlGridView.FocusedRowHandle != GridControl.InvalidRowHandle;
		}

		private void EditSelectedItem()
		{
			// Converts the focused row handle back to a history index. For example, with RowCount
			// 5 and focused row 1, this gives 5 - 1 - 1 = 3. The dialog closes with OK, which the
			// caller reads as Replace.
			history.EditItem(sqlGridView.RowCount - sqlGridView.FocusedRowHandle - 1);
			Modified = true;
			DialogResult = DialogResult.OK;
		}

		private void AppendSelectedItem()
		{
			// Uses the same index mapping as EditSelectedItem. The only difference is the Yes
			// result, which the caller reads as Append.
			history.EditItem(sqlGridView.RowCount - sqlGridView.FocusedRowHandle - 1);
			Modified = true;
			DialogResult = DialogResult.Yes;
		}

		private void CopySelectedItem()
		{
			int index = sqlGridView.FocusedRowHandle;
			if(index != GridControl.InvalidRowHandle)
				try
				{
					// Here the row handle is used directly as a DataTable row index. That works
					// because sorting and filtering are disabled. Clipboard failures are ignored.
					Clipboard.SetDataObject(sqlTable.Rows[index][1], true);
				}
				catch(Exception)
				{
					// handle silently
				}
		}

		private void DeleteSelectedItem()
		{
			int row = sqlGridView.FocusedRowHandle;
			if(row != GridControl.InvalidRowHandle)
			{
				// The history entry is removed before the table row. Removing the row first would
				// lower RowCount and shift the computed index by one.
				history.RemoveAt(sqlGridView.RowCount - row - 1);
				sqlTable.Rows.RemoveAt(row);
				// Focus moves to the previous row, or to row 0 when the first row was deleted.
				sqlGridView.FocusedRowHandle = --row < 0 ? 0 : row;
				Modified = true;
			}
		}

		private void ClearHistory()
		{
			history.Clear();
			sqlTable.Clear();
			Modified = true;
		}

		/// <summary>
		/// Designer-style layout and event wiring. The button and menu texts set here are
		/// overwritten by InitializeStrings.
		/// </summary>
		private void InitializeComponent()
		{ 
			components = new System.ComponentModel.Container();
			btEdit = new DevExpress.XtraEditors.SimpleButton();
			btAppend = new DevExpress.XtraEditors.SimpleButton();
			btCancel = new DevExpress.XtraEditors.SimpleButton();
			btHelp = new DevExpress.XtraEditors.SimpleButton();
			sqlGrid = new DevExpress.XtraGrid.GridControl();
			sqlGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			pictureEditItem = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
			contextMenu = new PopupMenu();
			miEdit = new BarButtonItem();
			miCopy = new BarButtonItem();
			miDelete = new BarButtonItem();
			miClear = new BarButtonItem();
			((System.ComponentModel.ISupportInitialize)(this.sqlGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sqlGridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureEditItem)).BeginInit();
			this.SuspendLayout();
			// 
			// btEdit
			// 
			this.btEdit.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btEdit.DialogResult = DialogResult.OK;
			this.btEdit.Location = new System.Drawing.Point(228, 315);
			this.btEdit.Name = "btEdit";
			this.btEdit.Size = new System.Drawing.Size(75, 25);
			this.btEdit.TabIndex = 2;
			this.btEdit.Text = "Replace";
			this.btEdit.Click += new System.EventHandler(this.btEdit_Click);
			// 
			// btAppend
			// 
			this.btAppend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btAppend.DialogResult = DialogResult.Yes;
			this.btAppend.Location = new System.Drawing.Point(308, 315);
			this.btAppend.Name = "btAppend";
			this.btAppend.Size = new System.Drawing.Size(75, 25);
			this.btAppend.TabIndex = 2;
			this.btAppend.Text = "Append";
			this.btAppend.Click += new System.EventHandler(this.btAppend_Click);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(388, 315);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 25);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Close";
			// 
			// btHelp
			// 
			this.btHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btHelp.Location = new System.Drawing.Point(468, 315);
			this.btHelp.Name = "btHelp";
			this.btHelp.Size = new System.Drawing.Size(75, 25);
			this.btHelp.TabIndex = 4;
			this.btHelp.Text = "Help";
			this.btHelp.Click += new System.EventHandler(btHelp_Click);
			// 
			// sqlGrid
			// 
			this.sqlGrid.Anchor = AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
			this.sqlGrid.Location = new System.Drawing.Point(8, 8);
			this.sqlGrid.MainView = this.sqlGridView;
			this.sqlGrid.Name = "sqlGrid";
			this.sqlGrid.Size = new System.Drawing.Size(536, 290);
			this.sqlGrid.TabIndex = 0;
			this.sqlGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
																								   this.sqlGridView});
			this.sqlGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.sqlGrid_KeyDown);
			this.sqlGrid.KeyUp += new System.Windows.Forms.KeyEventHandler(this.sqlGrid_KeyUp);
			this.sqlGrid.DoubleClick += new EventHandler(this.sqlGrid_DoubleClick);
			this.sqlGrid.MouseUp += new MouseEventHandler(this.sqlGrid_MouseUp);
			// 
			// sqlGridView
			// 
			this.sqlGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			this.sqlGridView.GridControl = this.sqlGrid;
			this.sqlGridView.Name = "sqlGridView";
			this.sqlGridView.Appearance.Row.Options.UseFont = true;
			this.sqlGridView.OptionsBehavior.Editable = false;
			this.sqlGridView.OptionsCustomization.AllowColumnMoving = false;
			this.sqlGridView.OptionsCustomization.AllowFilter = false;
			this.sqlGridView.OptionsCustomization.AllowGroup = false;
			this.sqlGridView.OptionsCustomization.AllowSort = false;
			this.sqlGridView.OptionsMenu.EnableColumnMenu = false;
			this.sqlGridView.OptionsMenu.EnableFooterMenu = false;
			this.sqlGridView.OptionsMenu.EnableGroupPanelMenu = false;
			this.sqlGridView.OptionsNavigation.UseTabKey = false;
			this.sqlGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.sqlGridView.OptionsView.ColumnAutoWidth = true;
			this.sqlGridView.OptionsView.RowAutoHeight = true;
			this.sqlGridView.OptionsView.ShowDetailButtons = false;
			this.sqlGridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.sqlGridView.OptionsView.ShowGroupPanel = false;
			this.sqlGridView.OptionsView.ShowIndicator = false;
			this.sqlGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.sqlGridView_FocusedRowChanged);

			// 
			// contextMenu
			// 
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.Popup += new EventHandler(this.contextMenu_Popup);
			// 
			// miEdit
			// 
			this.miEdit.Caption = "&Edit";
			this.miEdit.Id = -1;
			this.miEdit.Name = "miEdit";
			this.miEdit.ItemClick += new ItemClickEventHandler(this.miEdit_Click);
			// 
			// miCopy
			// 
			this.miCopy.Caption = "&Copy";
			this.miCopy.Id = -1;
			this.miCopy.Name = "miCopy";
			this.miCopy.ItemClick += new ItemClickEventHandler(this.miCopy_Click);
			// 
			// miDelete
			// 
			this.miDelete.Caption = "&Delete";
			this.miDelete.Id = -1;
			this.miDelete.Name = "miDelete";
			this.miDelete.ItemClick += new ItemClickEventHandler(this.miDelete_Click);
			// 
			// miClear
			// 
			this.miClear.Caption = "C&lear History";
			this.miClear.Id = -1;
			this.miClear.Name = "miClear";
			this.miClear.ItemClick += new ItemClickEventHandler(this.miClear_Click);
			// 
			// SqlHistoryForm
			// 
			this.Text = "SQL History";
			this.AcceptButton = this.btEdit;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(552, 349);
			this.Controls.Add(this.btAppend);
			this.Controls.Add(this.sqlGrid);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btEdit);
			this.Controls.Add(this.btHelp);
			this.MinimumSize = new System.Drawing.Size(360, 168);
			this.Name = "SqlHistoryForm";
			this.StartPosition = FormStartPosition.Manual;
			((System.ComponentModel.ISupportInitialize)(this.sqlGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sqlGridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureEditItem)).EndInit();
			this.ResumeLayout(false);

		}
		/// <summary>
		/// Replaces the designer's fixed texts with resource strings.
		/// </summary>
		private void InitializeStrings()
		{
			this.btAppend.Text = RR.SqlHistoryForm_btAppend_Text;
			this.btEdit.Text = RR.SqlHistoryForm_btEdit_Text;
			this.btCancel.Text = RR.SqlHistoryForm_btCancel_Text;
			this.btHelp.Text = RR.SqlHistoryForm_btHelp_Text;
			this.miEdit.Caption = RR.SqlHistoryForm_miEdit_Caption;
			this.miCopy.Caption = RR.SqlHistoryForm_miCopy_Caption;
			this.miDelete.Caption = RR.SqlHistoryForm_miDelete_Caption;
			this.miClear.Caption = RR.SqlHistoryForm_miClear_Caption;
			this.Text = RR.SqlHistoryForm_this_Text;
		}

		private void btEdit_Click(object sender, System.EventArgs e)
		{
			EditSelectedItem();
		}

		private void btAppend_Click(object sender, System.EventArgs e)
		{
			AppendSelectedItem();
		}

		private void sqlGrid_KeyDown(object sender, KeyEventArgs e)
		{
			// Delete removes the focused entry. Ctrl+C or Ctrl+Insert without Shift copies its
			// statement.
			if(e.KeyCode == Keys.Delete)
				DeleteSelectedItem();
			else if((e.KeyCode == Keys.C || e.KeyCode == Keys.Insert)
				&& e.Control && !e.Shift)
				CopySelectedItem();
		}

		private void sqlGrid_KeyUp(object sender, KeyEventArgs e)
		{
			// The Apps key opens the context menu at the grid's top-left corner, because no mouse
			// position is available.
			if(e.KeyCode == Keys.Apps)
				contextMenu.ShowPopup(sqlGrid.PointToScreen(Point.Empty));
		}

		private void btHelp_Click(object sender, System.EventArgs e)
		{
			ShowHelp();
		}

		private void sqlGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			UpdateButtons();
		}

		private void sqlGrid_DoubleClick(object sender, EventArgs e)
		{
			// A double click acts like Replace only on a row cell, not on headers or empty space.
			// It does nothing while no row is focused.
			if(!btEdit.Enabled) return;
			// PerformClick goes through btEdit_Click, so the dialog result is set the same way as
			// with the button.
			if(sqlGridView.CalcHitInfo(
				sqlGrid.PointToClient(Cursor.Position)).HitTest ==
				DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.RowCell)
				btEdit.PerformClick();
		}

		private void sqlGrid_MouseUp(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Right)
				contextMenu.ShowPopup(
					sqlGrid.PointToScreen(new Point(e.X, e.Y)));
		}

		private void contextMenu_Popup(object sender, EventArgs e)
		{
			// Edit, Copy and Delete need a focused row. Clear needs at least one row.
			bool anyItem = sqlGridView.FocusedRowHandle !=
				DevExpress.XtraGrid.GridControl.InvalidRowHandle;
			miEdit.Enabled = anyItem;
			miCopy.Enabled = anyItem;
			miDelete.Enabled = anyItem;
			miClear.Enabled = sqlGridView.RowCount > 0;
		}

		private void miEdit_Click(object sender, ItemClickEventArgs e)
		{
			EditSelectedItem();
		}

		private void miCopy_Click(object sender, ItemClickEventArgs e)
		{
			CopySelectedItem();
		}

		private void miDelete_Click(object sender, ItemClickEventArgs e)
		{
			DeleteSelectedItem();
		}

		private void miClear_Click(object sender, ItemClickEventArgs e)
		{
			ClearHistory();
		}
	}

	#region RepositorySqlMemoEdit class

	// RepositorySqlMemoEdit class

	internal class RepositoryItemSqlEdit : RepositoryItemMemoEdit
		{
			/// <summary>
			/// The LinesCount of 3 caps the row height that SqlEditViewInfo.CalcHeight reports.
			/// </summary>
			public RepositoryItemSqlEdit()
			{
				// changes the memo editor 
				// quantity visible lines.
				LinesCount = 3;
			}

			/// <summary>
			/// Returns control edit class information
			/// This property is readonly
			/// </summary>
			protected override EditorClassInfo EditorClassInfo
			{
				// Returning the shared class info links this repository item to SqlEdit and
				// SqlEditViewInfo.
				get{ return SqlEditInfo.ClassInfo; }
			}

			/// <summary>
			/// Returns control edit name
			/// This property is readonly
			/// </summary>
			public override string EditorTypeName
			{
				// This must match the name registered in SqlEditInfo.
				get{ return "SqlEdit"; }
			}
		}

	/// <summary>
	/// Control edit class information
	/// </summary>
	public class SqlEditInfo
	{
		// Constructors

		static SqlEditInfo()
		{
			// Built once in the static constructor and shared by the repository item and the
			// editor. It pairs the editor, repository item and view info types with the standard
			// memo painter.
			classInfo = new EditorClassInfo("SqlEdit",
				typeof(SqlEdit), typeof(RepositoryItemSqlEdit),
				typeof(SqlEditViewInfo),
				new DevExpress.XtraEditors.Drawing.MemoEditPainter(),
				false, null);
		}

		// Properties
		
		/// <summary>
		/// Returns the control edit class information
		/// </summary>
		public static EditorClassInfo ClassInfo
		{
			get{ return classInfo; }
		}

		// Variables

		private static EditorClassInfo classInfo;
	}

	/// <summary>
	/// Control Edit
	/// </summary>
	internal class SqlEdit : MemoEdit
	{
		/// <summary>
		/// Returns control edit class information
		/// </summary>
		protected override EditorClassInfo EditorClassInfo
		{
			// Uses the same class info as RepositoryItemSqlEdit, so the standalone editor and the
			// grid's repository item resolve to the same types.
			get{ return SqlEditInfo.ClassInfo; }
		}

	}

	/// <summary>
	/// Control view information
	/// </summary>
	public class SqlEditViewInfo: DevExpress.XtraEditors.ViewInfo.MemoEditViewInfo,
		DevExpress.XtraEditors.ViewInfo.IHeightAdaptable
		{
			/// <param name="item"></param>
			public SqlEditViewInfo(DevExpress.XtraEditors.Repository.RepositoryItem item)
				: base(item) {}
			/// <summary>
			/// Lets auto-height grid rows size to the statement, up to LinesCount lines.
			/// </summary>
			int DevExpress.XtraEditors.ViewInfo.IHeightAdaptable.CalcHeight(DevExpress.Utils.Drawing.GraphicsCache cache, int width)
			{
				// Despite its name, minHeight serves as the upper bound. For example, with a font
				// height of 13 and 3 lines, it is (13 + 2) * 3 = 45.
				int minHeight = PaintAppearance.FontHeight + 2;
				if( Item.LinesCount > 0 )
					minHeight *= Item.LinesCount;
				// Measures the wrapped text at the content width. A one-line statement measuring
				// 13 gives 15, so Math.Min returns 15. A long statement measuring 100 gives 102,
				// which is capped at 45.
				int textHeight = CalcTextSizeCore(cache.Graphics, DisplayText, ContentRect.Width).Height + 2;
				return Math.Min(textHeight, minHeight);
			}
		}

	#endregion
}
