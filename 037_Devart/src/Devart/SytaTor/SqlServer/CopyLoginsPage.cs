/*
 * A wizard page that lets the user choose whether SQL Server logins are copied (none, all or
 * selected) and edit each login's destination name in a grid bound to a DataTable.
 * LoadStateInternal reads the wizard's CopyDatabasesSettings on first show and asks
 * CopyLoginsPageController for logins. The controller reports back through FillGrid, UpdateRow and
 * UpdatePageStatus. SaveState writes the mode, the show-all flag and the chosen logins back to the
 * settings. Each row keeps an IncludeInfo for the visible checkbox plus a hidden bool holding the
 * user's last choice, so a mode switch can blank checkboxes and later restore them.
 */
namespace Devart.SytaTor.SqlServer
{
	using System;
	using System.Data;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
    using DevExpress.Data;
    using DevExpress.LookAndFeel;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.ViewInfo;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Drawing;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Layout;
    using DevExpress.XtraGrid.Views.BandedGrid;
    using Devart.Shell;
    using Devart.Shell.Controls;
    using Devart.Shell.Wizards;
    using Devart.Shell.Design;
	using Devart.SytaTor.DataCommon;
	using Devart.SytaTor.Data;
	using Devart.SytaTor.Data.DbObjects;
	
	
	internal class CopyLoginsPage: WizardPage, IWaitContainer
	{
		/// <summary>
		/// Set while LoadStateInternal sets up controls, so that checkbox and radio events fired by
		/// those assignments do not start extra refreshes through RefreshLogins.
		/// </summary>
		private bool fInitializing = false;
		/// <summary>
		/// Validity reported by the controller via UpdatePageStatus; CanContinue adds the
		/// Selected-mode rule on top of it.
		/// </summary>
		private bool fCanContinue = false;
		private WaitControl fWaitControl;
		private RepositoryItemCheckableEdit fRepositoryItemCheck;
		private RepositoryItemTextEdit fRepositoryItemDestName;
		private System.Data.DataTable dataTable1;
		private System.Data.DataColumn colCheck;
		/// <summary>
		/// Remembers a row's check state while its visible checkbox holds null, so returning to
		/// Selected mode restores the earlier choice.
		/// </summary>
		private System.Data.DataColumn colCheckHidden;
		private System.Data.DataColumn colLogin;
		private System.Data.DataColumn colDestName;
		private System.Data.DataColumn colDestStatus;
		/// <summary>
		/// Holds the controller's LoginInfo object itself; the column is hidden and is read back by
		/// SaveState, UpdateRow and the editor handlers.
		/// </summary>
		private System.Data.DataColumn colInfo;

		private CopyDatabasesSettings Settings;
		private bool Initialized = false;
		private CopyLoginsPageController Controller;
		private System.ComponentModel.IContainer components = null;

		private DevExpress.XtraEditors.CheckEdit chkShowAll;
		private DevExpress.XtraEditors.RadioGroup rgCopyChoice;
		private DevExpress.XtraEditors.SimpleButton btRefresh;
		private System.Windows.Forms.TableLayoutPanel tlpMainPanel;
		private CustomGridControl gridControl;
		private CheckColumnGridView gridView;

		#region Constructors
		public CopyLoginsPage(IWizard wizard)
			: base(wizard)
		{
			InitializeComponent();
			InitializeComponent2();
			this.fWaitControl = WaitControl.PlaceStandardWaitControl(this, CommonServicesSR.PleaseWait);

			Controller = new CopyLoginsPageController(this);
			this.components = new System.ComponentModel.Container();
			// The container is created after the designer code, and the grid view is added so
			// Dispose releases it with the container.
			this.components.Add(this.gridView);

			// These fixed names replace both the designer names and the resource names set in
			// InitializeComponent2. Every string lookup such as "columnCheck" depends on them, and
			// they must be set before InitializeComponent3 builds the grid columns.
			colCheck.ColumnName = "columnCheck";
			colCheckHidden.ColumnName = "columnCheckHidden";
			colLogin.ColumnName = "columnLogin";
			colDestName.ColumnName = "columnDestName";
			colDestStatus.ColumnName = "columnDestStatus";
			colInfo.ColumnName = "columnInfo";

			// Must run before any code casts rgCopyChoice.EditValue to CopyLoginsMode.
			FillCopyChoiceItems();
			InitializeComponent3();

			// If the style service is there, subscribe to the  StyleChanged event
			IVisualStyleService vsService = ServiceManager.TryGetService<IVisualStyleService>();
			if (vsService != null)
			{
				vsService.StyleChanged += new EventHandler(VisualStyleService_StyleChanged);
				// Applies the accent color once now, because StyleChanged only reports later
				// changes.
				UpdateStatusColors(vsService);
			}
		}
		#endregion

		#region Overrides
		protected override bool CanContinue
		{
			get
			{
				if (!fCanContinue)
					return false;

				// Index 2 is Selected, the third item added by FillCopyChoiceItems. Example: rows
				// with Included null, false and true give true; rows that are only null or false
				// give false.
				if (rgCopyChoice.SelectedIndex == 2)
				{
					foreach (DataRow row in dataTable1.Rows)
					{
						bool? val = ((IncludeInfo)row[colCheck.ColumnName]).Included;
						if (val.HasValue && val.Value)
						{
							return true;
						}
					}
					return false;
				}

				return true;
			}
			set
			{
				fCanContinue = value;
				// Refreshes the wizard buttons so they reflect the new value.
				this.UpdateButtons();
			}
		}

		protected override void LoadStateInternal(bool firstTime)
		{
			fInitializing = true;
			if (firstTime)
			{
				CopyObjectsWizard p = (CopyObjectsWizard)Wizard;
				Settings = p.CDSettings;

				// The show-all box is both enabled and checked only when the saved flag is set.
				chkShowAll.Enabled = chkShowAll.Checked = Settings.ShowAllServerLogins;

				// Compare mode restores the saved mode. Otherwise the default is None when source
				// and target connection strings match exactly (ordinal), and All when they differ.
				if (p.CompareMode())
					rgCopyChoice.EditValue = Settings.CopyLoginsMode;
				else if (String.Equals(Settings.CDSource.ConnectionString, Settings.CDTarget.ConnectionString, StringComparison.Ordinal))
					rgCopyChoice.EditValue = CopyLoginsMode.None;
				else
					rgCopyChoice.EditValue = CopyLoginsMode.All;

				// In None mode the whole grid is disabled, not just the checkboxes.
				gridView.GridControl.Enabled = (CopyLoginsMode)rgCopyChoice.EditValue != CopyLoginsMode.None;

				Controller.RefreshData(Settings, chkShowAll.Checked);
			}
			fInitializing = false;
		}

		public override void SaveState()
		{
			base.SaveState();


			CopyLoginsMode copyLoginsMode = (CopyLoginsMode)rgCopyChoice.EditValue;
			Settings.CopyLoginsMode = copyLoginsMode;
			Settings.ShowAllServerLogins = chkShowAll.Checked;
			// The list is rebuilt from scratch, so in None mode it stays empty.
			Settings.Logins.Clear();

			if (copyLoginsMode == CopyLoginsMode.None)
				return;

			foreach (DataRow row in dataTable1.Rows)
			{
				IncludeInfo include = (IncludeInfo)row[colCheck];
				CopyLoginsPageController.LoginInfo info = (CopyLoginsPageController.LoginInfo)row["columnInfo"];
				// In All mode every copyable login is saved whatever its checkbox shows. In
				// Selected mode, and for non-copyable rows in All mode, a row is saved only when
				// its checkbox is enabled and checked.
				if (copyLoginsMode != CopyLoginsMode.All || !info.CanCopy)
				{
					if (!include.Enabled || !include.Included.Value)
						continue;
				}
				CDLoginInfo li = new CDLoginInfo();
				li.SourceName = (string)row[colLogin];
				li.DestinationName = (string)row[colDestName];
				li.Status = ((CopyLoginsPageController.LoginInfo)row["columnInfo"]).Status;
				Settings.Logins.Add(li);
			}
		}

		public void FillGrid(List<CopyLoginsPageController.LoginInfo> logins)
		{
			gridControl.Focus();
			gridControl.DataSource = null;
			// Old checkbox states are keyed by login name so they survive a refresh; login names
			// in the table must be unique, since Dictionary.Add throws on a repeated key.
			Dictionary<string, IncludeInfo> includes = new Dictionary<string, IncludeInfo>();
			foreach (DataRow row in dataTable1.Rows)
			{
				includes.Add((string)row["columnLogin"], (IncludeInfo)row["columnCheck"]);
			}

			// The grid is detached while rows are rebuilt, and it is reattached in the finally
			// block even if adding a row fails.
			dataTable1.BeginLoadData();
			try
			{
				dataTable1.Rows.Clear();
				if (logins != null && logins.Count > 0)
				{
					for (int i = 0; i < logins.Count; i++)
					{
						IncludeInfo inc = null;
						includes.TryGetValue(logins[i].LoginName, out inc);
						AddRow(logins[i], inc);
					}
				}
			}
			finally
			{
				dataTable1.EndLoadData();
				gridControl.DataSource = dataTable1;
			}
			dataTable1.AcceptChanges();

			// Registers the check column with the view again after it was rebound.
			if (gridView.Columns["columnCheck"] != null)
			{
				gridView.AddCheckColumn(gridView.Columns["columnCheck"]);
			}
		}

		public void UpdateRow(int rowHandle, CopyLoginsPageController.LoginInfo info)
		{
			DataRow row = gridView.GetDataRow(rowHandle);
			dataTable1.BeginLoadData();
			try
			{
				// Updates the existing LoginInfo in place instead of replacing it, so columnInfo
				// keeps the same object.
				CopyLoginsPageController.LoginInfo dataInfo = row["columnInfo"] as CopyLoginsPageController.LoginInfo;
				dataInfo.Status = info.Status;
				dataInfo.CanCopy = info.CanCopy;
				dataInfo.HasDest = info.HasDest;
				// A login that can't be copied and has no destination gets a null checkbox.
				// Otherwise the hidden value comes back; for example, hidden true gives Included
				// true.
				if(!dataInfo.CanCopy && !dataInfo.HasDest)
					((IncludeInfo)row["columnCheck"]).Included = null;
				else
					((IncludeInfo)row["columnCheck"]).Included = (bool)row["columnCheckHidden"];
				row["columnDestStatus"] = dataInfo.StatusMessage;
			}
			finally
			{
				dataTable1.EndLoadData();
			}
			dataTable1.AcceptChanges();
		}

		public void UpdatePageStatus(bool isValid)
		{
			CanContinue = isValid;
		}

		protected override void UpdateButtons()
		{
			base.UpdateButtons();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribing with a new delegate works because delegates compare equal by
				// target and method.
				IVisualStyleService vsService = ServiceManager.TryGetService<IVisualStyleService>();
				if (vsService != null)
					vsService.StyleChanged -= new EventHandler(VisualStyleService_StyleChanged);

				WaitControl.RemoveStandardWaitControl(this);

				if (components != null)
				{
					components.Dispose();
					components = null;
				}
				if (Controller != null)
				{
					Controller.Dispose();
					Controller = null;
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Helpers
		private void AddRow(CopyLoginsPageController.LoginInfo li, IncludeInfo is_include)
		{
			DataRow row = dataTable1.NewRow();
			// A checkbox gets a value only in Selected mode for a copyable login with no
			// destination. Its start value is whether the login is already in Settings.Logins;
			// other rows get null.
			IncludeInfo nInc = new IncludeInfo((CopyLoginsMode)rgCopyChoice.EditValue == CopyLoginsMode.Selected && li.CanCopy && !li.HasDest ? (bool?)IsLoginSelected(li.LoginName) : null);
			// Keeps the user's previous tick across a refresh when both the old and new checkbox
			// are enabled.
			if (is_include != null && is_include.Enabled && nInc.Enabled)
				nInc.Included = is_include.Included;
			row["columnCheck"] = nInc;
			// When the checkbox is null, the hidden value falls back to the saved selection, ready
			// for a later switch to Selected.
			row["columnCheckHidden"] = nInc.Included.HasValue ? nInc.Included.Value : IsLoginSelected(li.LoginName);
			row["columnLogin"] = li.LoginName;
			row["columnDestName"] = li.DestLoginName;
			row["columnDestStatus"] = li.StatusMessage;
			row["columnInfo"] = li;
			dataTable1.Rows.Add(row);
		}

		private bool IsLoginSelected(string loginName)
		{
			foreach (CDLoginInfo li in Settings.Logins)
			{
				// Matching is ordinal, so names differing only in case are different logins.
				if (String.CompareOrdinal(li.SourceName, loginName) == 0)
					return true;
			}
			return false;
		}

		private void RefreshLogins()
		{
			if (!fInitializing)
				this.Controller.RefreshData(this.Settings, chkShowAll.Checked);
		}

		private void chkShowAll_CheckedChanged(object sender, EventArgs e)
		{
			RefreshLogins();
		}

		#region IVisualStyleService style changed event handler
		private void VisualStyleService_StyleChanged(object sender, EventArgs e)
		{
			this.UpdateStatusColors((IVisualStyleService)sender);
		}
		#endregion
		#endregion

		#region UpdateStatusColors
		private void UpdateStatusColors(IVisualStyleService vsService)
		{
			this.rgCopyChoice.Properties.Appearance.Options.UseForeColor = true;
			this.rgCopyChoice.Properties.Appearance.ForeColor = vsService.GetColor(SkinColors.Accent);
		}
		#endregion

		private void gridView_CheckChanged(object sender, CheckChangedEventArgs e)
		{
			// Only an enabled checkbox is mirrored into the hidden column. UpdateButtons then
			// re-evaluates CanContinue.
			DataRow row = gridView.GetDataRow(e.RowHandle);
			IncludeInfo inc = row["columnCheck"] as IncludeInfo;
			dataTable1.BeginLoadData();
			try
			{
				if (inc.Enabled)
					row["columnCheckHidden"] = inc.Included.Value;
			}
			finally
			{
				dataTable1.EndLoadData();
			}
			dataTable1.AcceptChanges();
			UpdateButtons();
		}

		private void gridView_ShowingEditor(object sender, CancelEventArgs e)
		{
			GridView gv_view = sender as GridView;
			// Both the destination name and the checkbox are locked for logins that already exist
			// on the target.
			if (gv_view.FocusedColumn.FieldName == "columnDestName" || gv_view.FocusedColumn.FieldName == "columnCheck")
			{
				CopyLoginsPageController.LoginInfo li_info = gv_view.GetRowCellValue(gv_view.FocusedRowHandle, gv_view.Columns["columnInfo"]) as CopyLoginsPageController.LoginInfo;
				if (li_info.HasDest)
					e.Cancel = true;
			}
		}

		private void rgCopyChoice_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Show-all is allowed only in Selected mode. Leaving that mode unchecks it, which
			// fires CheckedChanged and reloads logins unless the page is initializing.
			if (chkShowAll.Checked)
			{
				chkShowAll.Checked = (CopyLoginsMode)rgCopyChoice.EditValue == CopyLoginsMode.Selected;
			}
			chkShowAll.Enabled = (CopyLoginsMode)rgCopyChoice.EditValue == CopyLoginsMode.Selected;

			dataTable1.BeginLoadData();
			try
			{
				foreach (DataRow row in dataTable1.Rows)
				{
					CopyLoginsPageController.LoginInfo li_info = row["columnInfo"] as CopyLoginsPageController.LoginInfo;
					bool e_enabled = ((CopyLoginsMode)rgCopyChoice.EditValue == CopyLoginsMode.Selected && li_info.CanCopy && !li_info.HasDest);
					IncludeInfo nInc = row["columnCheck"] as IncludeInfo;
					// Example: with hidden true, switching to All sets Included to null, and
					// switching back to Selected sets it to true again.
					bool? newValue = (e_enabled) ? (bool?)row["columnCheckHidden"] : null;
					nInc.Included = newValue;
				}
			}
			finally
			{
				dataTable1.EndLoadData();
			}
			dataTable1.AcceptChanges();
			// Refreshes the check states the view shows for the check column after the values
			// changed.
			gridView.UpdateCheckStates(gridView.Columns["columnCheck"]);
			gridView.GridControl.Enabled = (CopyLoginsMode)rgCopyChoice.EditValue != CopyLoginsMode.None;
			this.UpdateButtons();
		}

		private void txtDestName_EditValueChanged(object sender, EventArgs e)
		{
			string currName = (sender as TextEdit).Text;
			string sourseName = ((CopyLoginsPageController.LoginInfo)gridView.GetFocusedRowCellValue("columnInfo")).SourceName;
			// Fires through the editor's buffered EditValueChanged (500 ms delay), so validation
			// runs after typing pauses.
			this.Controller.ValidateDestName(currName, sourseName, this.gridView.FocusedRowHandle, Settings.CDTarget);
		}

		private void gridControl_EditorKeyDown(object sender, KeyEventArgs e)
		{
			// Escape reverts the editor, so the stored cell value is validated again to keep the
			// status in line with the reverted name.
			if (e.KeyData == Keys.Escape && gridView.FocusedColumn.FieldName == "columnDestName")
			{
				string currName = (string)gridView.GetFocusedRowCellValue("columnDestName");
				string sourseName = ((CopyLoginsPageController.LoginInfo)gridView.GetFocusedRowCellValue("columnInfo")).SourceName;
				this.Controller.ValidateDestName(currName, sourseName, this.gridView.FocusedRowHandle, Settings.CDTarget);
			}
		}

		private void btRefresh_Click(object sender, System.EventArgs e)
		{
			RefreshLogins();
		}

		public Devart.Shell.Controls.WaitControl WaitControl
		{
			get { return fWaitControl; }
		}
		bool IWaitContainer.Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
			}
		}

		#region Component initialization
		/// <summary>
		/// Designer layout. The DataColumn names "ColumnN" set here are overwritten twice before
		/// the grid uses them.
		/// </summary>
		private void InitializeComponent()
		{
			this.rgCopyChoice = new DevExpress.XtraEditors.RadioGroup();
			this.chkShowAll = new DevExpress.XtraEditors.CheckEdit();
			this.btRefresh = new DevExpress.XtraEditors.SimpleButton();
			this.gridControl = new CustomGridControl();
			this.gridView = new CheckColumnGridView();
			this.fRepositoryItemCheck = new RepositoryItemCheckableEdit();
			this.fRepositoryItemDestName = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.dataTable1 = new System.Data.DataTable();
			this.colCheck = new System.Data.DataColumn();
			this.colCheckHidden = new System.Data.DataColumn();
			this.colLogin = new System.Data.DataColumn();
			this.colDestName = new System.Data.DataColumn();
			this.colDestStatus = new System.Data.DataColumn();
			this.colInfo = new System.Data.DataColumn();
			this.tlpMainPanel = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.rgCopyChoice)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rgCopyChoice.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowAll)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowAll.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.fRepositoryItemCheck)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.fRepositoryItemDestName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable1)).BeginInit();
			this.tlpMainPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// rgCopyChoice
			// 
			this.tlpMainPanel.SetColumnSpan(this.rgCopyChoice, 2);
			this.rgCopyChoice.Location = new System.Drawing.Point(0, 0);
			this.rgCopyChoice.Margin = new System.Windows.Forms.Padding(0);
			this.rgCopyChoice.Name = "rgCopyChoice";
			this.rgCopyChoice.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.rgCopyChoice.Properties.Appearance.Options.UseBackColor = true;
			this.rgCopyChoice.Properties.Appearance.Options.UseForeColor = true;
			this.rgCopyChoice.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.rgCopyChoice.Size = new System.Drawing.Size(350, 65);
			this.rgCopyChoice.TabIndex = 0;
			this.rgCopyChoice.SelectedIndexChanged += new System.EventHandler(this.rgCopyChoice_SelectedIndexChanged);
			// 
			// chkShowAll
			// 
			this.chkShowAll.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.chkShowAll.Enabled = false;
			this.chkShowAll.Location = new System.Drawing.Point(0, 269);
			this.chkShowAll.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.chkShowAll.Name = "chkShowAll";
			this.chkShowAll.Properties.AutoWidth = true;
			this.chkShowAll.Properties.Caption = "Show all server logins";
			this.chkShowAll.Size = new System.Drawing.Size(125, 19);
			this.chkShowAll.TabIndex = 1;
			this.chkShowAll.CheckedChanged += new System.EventHandler(this.chkShowAll_CheckedChanged);
			// 
			// btRefresh
			// 
			this.btRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btRefresh.Location = new System.Drawing.Point(440, 269);
			this.btRefresh.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.btRefresh.Name = "btRefresh";
			this.btRefresh.Size = new System.Drawing.Size(74, 25);
			this.btRefresh.TabIndex = 2;
			this.btRefresh.Text = "&Refresh";
			this.btRefresh.Click += new System.EventHandler(this.btRefresh_Click);
			// 
			// gridControl
			// 
			this.gridControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tlpMainPanel.SetColumnSpan(this.gridControl, 2);
			this.gridControl.CurrentPageOffset = 0;
			this.gridControl.EditImmediatelly = false;
			this.gridControl.Location = new System.Drawing.Point(0, 69);
			this.gridControl.MainView = this.gridView;
			this.gridControl.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.gridControl.Name = "gridControl";
			this.gridControl.PopupMenu = null;
			this.gridControl.Size = new System.Drawing.Size(514, 192);
			this.gridControl.TabIndex = 0;
			this.gridControl.UseDisabledStatePainter = false;
			this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
			this.gridView});
			this.gridControl.EditorKeyDown += new System.Windows.Forms.KeyEventHandler(this.gridControl_EditorKeyDown);
			// 
			// gridView
			// 
			this.gridView.AllowEditorNullInput = false;
			this.gridView.AllowReorderingDuringCustomization = false;
			this.gridView.AlwaysShowHint = true;
			this.gridView.BestFitMaxColumnsCount = 0;
			this.gridView.CustomizationHelpKeyword = "Devart.Shell.VisibleColumns";
			this.gridView.DoubleClickSupressesClick = false;
			this.gridView.GridControl = this.gridControl;
			this.gridView.KeepSelection = false;
			this.gridView.Name = "gridView";
			this.gridView.OptionsBehavior.AllowIncrementalSearch = true;
			this.gridView.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDown;
			this.gridView.OptionsBehavior.KeepFocusedRowOnUpdate = false;
			this.gridView.OptionsCustomization.AllowColumnMoving = false;
			this.gridView.OptionsCustomization.AllowFilter = false;
			this.gridView.OptionsCustomization.AllowGroup = false;
			this.gridView.OptionsMenu.EnableColumnMenu = false;
			this.gridView.OptionsMenu.EnableFooterMenu = false;
			this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
			this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.gridView.OptionsSelection.MultiSelect = true;
			this.gridView.OptionsView.RowAutoHeight = true;
			this.gridView.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
			this.gridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.gridView.OptionsView.ShowGroupPanel = false;
			this.gridView.OptionsView.ShowIndicator = false;
			this.gridView.RowHeight = 20;
			this.gridView.SimulateMultiCheck = true;
			this.gridView.UseGdiPlusPainter = false;
			this.gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
			this.gridView.CheckChanged += new System.EventHandler<CheckChangedEventArgs>(this.gridView_CheckChanged);
			this.gridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.gridView_ShowingEditor);
			// 
			// fRepositoryItemCheck
			// 
			this.fRepositoryItemCheck.Caption = "Check";
			this.fRepositoryItemCheck.Name = "repositoryItemCheck";
			// 
			// fRepositoryItemDestName
			// 
			this.fRepositoryItemDestName.EditValueChangedDelay = 500;
			this.fRepositoryItemDestName.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.fRepositoryItemDestName.Name = "repositoryItemDestName";
			this.fRepositoryItemDestName.EditValueChanged += new System.EventHandler(this.txtDestName_EditValueChanged);
			// 
			// dataTable1
			// 
			this.dataTable1.Columns.AddRange(new System.Data.DataColumn[] {
			this.colCheck,
			this.colCheckHidden,
			this.colLogin,
			this.colDestName,
			this.colDestStatus,
			this.colInfo});
			this.dataTable1.Locale = new System.Globalization.CultureInfo("");
			this.dataTable1.TableName = "logins";
			// 
			// colCheck
			// 
			this.colCheck.ColumnName = "Column1";
			this.colCheck.DataType = typeof(IncludeInfo);
			// 
			// colCheckHidden
			// 
			this.colCheckHidden.ColumnName = "Column2";
			this.colCheckHidden.DataType = typeof(bool);
			// 
			// colLogin
			// 
			this.colLogin.Caption = "Login";
			this.colLogin.ColumnName = "Column3";
			// 
			// colDestName
			// 
			this.colDestName.Caption = "Destination Name";
			this.colDestName.ColumnName = "Column4";
			// 
			// colDestStatus
			// 
			this.colDestStatus.Caption = "Destination Status";
			this.colDestStatus.ColumnName = "Column5";
			// 
			// colInfo
			// 
			this.colInfo.ColumnName = "Column6";
			this.colInfo.DataType = typeof(object);
			// 
			// tlpMainPanel
			// 
			this.tlpMainPanel.AutoSize = true;
			this.tlpMainPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpMainPanel.ColumnCount = 2;
			this.tlpMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpMainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
			this.tlpMainPanel.Controls.Add(this.rgCopyChoice, 0, 0);
			this.tlpMainPanel.Controls.Add(this.gridControl, 0, 1);
			this.tlpMainPanel.Controls.Add(this.chkShowAll, 0, 2);
			this.tlpMainPanel.Controls.Add(this.btRefresh, 1, 2);
			this.tlpMainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpMainPanel.Location = new System.Drawing.Point(8, 8);
			this.tlpMainPanel.Name = "tlpMainPanel";
			this.tlpMainPanel.RowCount = 3;
			this.tlpMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpMainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMainPanel.Size = new System.Drawing.Size(514, 294);
			this.tlpMainPanel.TabIndex = 0;
			// 
			// CopyLoginsPage
			// 
			this.Controls.Add(this.tlpMainPanel);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "CopyLoginsPage";
			this.Padding = new System.Windows.Forms.Padding(8);
			this.Size = new System.Drawing.Size(530, 310);
			((System.ComponentModel.ISupportInitialize)(this.rgCopyChoice.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rgCopyChoice)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowAll.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkShowAll)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.fRepositoryItemCheck)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.fRepositoryItemDestName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataTable1)).EndInit();
			this.tlpMainPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void InitializeComponent2()
		{
			// Localized captions and column names from resources. The column names are replaced
			// again by the constructor right after this runs.
			colLogin.Caption = MsSqlRes.CopyLoginsPage_colLogin_Caption;
			colDestName.Caption = MsSqlRes.CopyLoginsPage_colDestName_Caption;
			colDestStatus.Caption = MsSqlRes.CopyLoginsPage_colDestStatus_Caption;
			btRefresh.Text = MsSqlRes.CopyLoginsPage_btRefresh_Text;
			chkShowAll.Properties.Caption = MsSqlRes.CopyLoginsPage_chkShowAll_Properties_Caption;
			fRepositoryItemCheck.Caption = MsSqlRes.CopyLoginsPage_repositoryItemCheck_Caption;
			colCheck.ColumnName = MsSqlRes.CopyLoginsPage_colCheck_ColumnName;
			colCheckHidden.ColumnName = MsSqlRes.CopyLoginsPage_colCheckHidden_ColumnName;
			colLogin.ColumnName = MsSqlRes.CopyLoginsPage_colLogin_ColumnName;
			colDestName.ColumnName = MsSqlRes.CopyLoginsPage_colDestName_ColumnName;
			colDestStatus.ColumnName = MsSqlRes.CopyLoginsPage_colDestStatus_ColumnName;
			colInfo.ColumnName = MsSqlRes.CopyLoginsPage_colInfo_ColumnName;
		}

		private void InitializeComponent3()
		{
			gridControl.DataSource = dataTable1;
			// Builds grid columns from the table's columns, so the fixed column names must already
			// be in place.
			gridView.PopulateColumns(dataTable1);

			gridView.Columns["columnCheck"].Width = 20;
			gridView.Columns["columnCheckHidden"].Visible = false;
			gridView.Columns["columnLogin"].Width = 90;
			gridView.Columns["columnDestName"].Width = 90;
			gridView.Columns["columnDestStatus"].Width = 55;
			gridView.Columns["columnInfo"].Visible = false;

			// The check column has a fixed width and no sort or filter, and it edits through the
			// checkable repository item.
			GridColumn checkColumn = gridView.Columns["columnCheck"];
			checkColumn.OptionsColumn.AllowSize = false;
			checkColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
			checkColumn.OptionsColumn.FixedWidth = true;
			checkColumn.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
			checkColumn.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
			checkColumn.OptionsFilter.AllowFilter = false;
			checkColumn.ColumnEdit = fRepositoryItemCheck;

			GridColumn loginColumn = gridView.Columns["columnLogin"];
			loginColumn.OptionsColumn.AllowSize = false;
			loginColumn.OptionsColumn.AllowEdit = false;
			loginColumn.OptionsColumn.ReadOnly = true;
			loginColumn.OptionsColumn.AllowSort = DefaultBoolean.False;
			loginColumn.OptionsColumn.FixedWidth = false;
			loginColumn.OptionsFilter.AllowFilter = false;

			GridColumn destNameColumn = gridView.Columns["columnDestName"];
			destNameColumn.OptionsColumn.AllowEdit = true;
			destNameColumn.OptionsColumn.ReadOnly = false;
			destNameColumn.OptionsColumn.AllowFocus = true;
			destNameColumn.OptionsFilter.AllowFilter = false;
			destNameColumn.ColumnEdit = fRepositoryItemDestName;

			GridColumn destStatusColumn = gridView.Columns["columnDestStatus"];
			destStatusColumn.OptionsColumn.AllowEdit = false;
			destStatusColumn.OptionsColumn.AllowFocus = true;
			destStatusColumn.OptionsColumn.ReadOnly = true;

			dataTable1.AcceptChanges();

			// Copies each visible column's caption from its DataColumn caption, which holds the
			// localized text.
			foreach (GridColumn column in gridView.Columns)
			{
				if (column.Visible)
					column.Caption = dataTable1.Columns[column.FieldName].Caption;
			}
		}

		private void FillCopyChoiceItems()
		{
			// The array order fixes SelectedIndex: 0 is None, 1 is All, 2 is Selected, which is
			// the index CanContinue checks.
			CopyLoginsMode[] modes = new CopyLoginsMode[] { CopyLoginsMode.None, CopyLoginsMode.All, CopyLoginsMode.Selected };
			string[] texts = new string[] { MsSqlSR.CopyLoginsPage_CopyNone_Text, MsSqlSR.CopyLoginsPage_CopyAll_Text, MsSqlSR.CopyLoginsPage_CopySelected_Text };
			for (int i = 0; i < modes.Length; i++)
			{
				rgCopyChoice.Properties.Items.Add(new DevExpress.XtraEditors.Controls.RadioGroupItem(modes[i], texts[i]));
			}
		}
		#endregion
	}
}
