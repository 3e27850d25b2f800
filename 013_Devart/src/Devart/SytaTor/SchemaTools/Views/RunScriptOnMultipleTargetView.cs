/*
 * Builds and runs a Windows Forms view for running a script against several targets of one chosen
 * connection, with its controls created in code in the constructor. OnLoad fills the connection
 * list from the presenter's view model, binds the grid to the view model's Targets, sets up the
 * check and name columns, and binds the file name box to ScriptFileName. User actions either go to
 * the presenter (refresh, connection change) or write straight to the view model (execution mode).
 * BeginWait and EndWait must be called in pairs around a reload, because BeginWait leaves a grid
 * data update open that only EndWait closes. The Execute button is enabled only while at least one
 * target is checked.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Windows.Forms;
using Devart.Windows.Forms.Data;
using Devart.Windows.Forms.XtraEditors;
using Devart.Windows.Forms.XtraGrid.Views.Grid;

#endregion

namespace Devart.SytaTor.SchemaTools.Views
{
	/// <summary>
	/// The view talks to its presenter only through the Presenter property, and reads and writes
	/// state through Presenter.ViewModel.
	/// </summary>
	public class RunScriptOnMultipleTargetView : ScalableControl, IRunScriptView
	{
		#region Fields

		/// <summary>
		/// Non-null only between BeginWait and EndWait; IsWaiting reads it, and EndWait hands it to
		/// WaitOverlayControl.Close by reference.
		/// </summary>
		private WaitOverlayControlHandle _waitHandle;
		/// <summary>
		/// Image list for the connection combo, keyed by category Guid strings and filled on demand
		/// by GetConnectionImageIndex.
		/// </summary>
		private readonly ImageCollection _serverIcons;
		private readonly DImageComboBoxEdit edConnection;
		private readonly DCheckEdit chkHideSystemDatabases;
		private readonly CustomGridControl gcDatabases;
		private readonly DButtonEdit edFileName;
		private readonly FilterEdit edFilterControl;
		private readonly CheckColumnGridView gvDatabases;
		private readonly DSimpleButton btRefresh;
		private readonly DSimpleButton btExecute;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="RunScriptOnMultipleTargetView"/> class.
		/// </summary>
		public RunScriptOnMultipleTargetView()
		{
			this.edConnection = new DImageComboBoxEdit();
			this.chkHideSystemDatabases = new DCheckEdit();
			this.gcDatabases = new CustomGridControl();
			this.gvDatabases = new CheckColumnGridView();
			this.edFileName = new DButtonEdit();
			// The two execution-mode radios are locals: only the series radio has a handler, and
			// the mode is derived from that radio's new value.
			var rbExecuteInParallel = new DCheckEdit();
			var rbExecuteInSeries = new DCheckEdit();
			var layoutControl = new DTableLayoutPanel();
			var tlpMain = new DTableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.gcDatabases)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvDatabases)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edConnection.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(rbExecuteInParallel.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(rbExecuteInSeries.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHideSystemDatabases.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edFileName.Properties)).BeginInit();
			// Layout stays suspended until all child controls are configured, and is resumed in
			// reverse order at the end of the constructor.
			tlpMain.SuspendLayout();
			layoutControl.SuspendLayout();
			SuspendLayout();
			// 
			// lbConnection
			// 
			var lbConnection = new DLabelControl
			{
				Text = SchemaToolsSR.RunScriptOnMultipleTargetView_lblConnection_Text,
			};
			lbConnection.Name = "lbConnection";
			lbConnection.Stick(AnchorStyles.Top | AnchorStyles.Left);
			// 
			// lbFileName
			// 
			var lbFileName = new DLabelControl
			{
				Text = SchemaToolsSR.RunScriptOnMultipleTargetView_lblFileName_Text,
			};
			lbFileName.Name = "lbFileName";
			lbFileName.Stick(AnchorStyles.Left);
			// 
			// lbScriptExecutionMode
			// 
			var lbScriptExecutionMode = new DLabelControl
			{
				Text = SchemaToolsSR.RunScriptOnMultipleTargetView_lblScriptExecutionMode_Text,
			};
			lbScriptExecutionMode.Name = "lbScriptExecutionMode";
			lbScriptExecutionMode
				.Stick(AnchorStyles.Left)
				.Indent(AnchorStyles.Top);
			tlpMain.SetColumnSpan(lbScriptExecutionMode, 2);
			// 
			// edFilterControl
			// 
			this.edFilterControl = new FilterEdit
			{
				Anchor = AnchorStyles.Right | AnchorStyles.Top,
				Name = "edFilterControl",
				ShowCount = true,
				Size = new System.Drawing.Size(243, 20),
			};
			tlpMain.SetColumnSpan(this.edFilterControl, 3);
			// Every filter request from the search box goes through edSearch_ApplyFilter, which
			// also adds the hide-system clause.
			this.edFilterControl.ApplyFilter += this.edSearch_ApplyFilter;
			this.edFilterControl.Stick(AnchorStyles.Left | AnchorStyles.Right);
			// 
			// btRefresh
			// 
			this.btRefresh = new DSimpleButton
			{
				Name = "btRefresh",
				Text = SchemaToolsSR.RunScriptOnMultipleTargetView_btRefresh_Text,
			};
			this.btRefresh.Click += this.btRefresh_Click;
			this.btRefresh.Stick(AnchorStyles.Left | AnchorStyles.Right);
			// 
			// lineControl
			// 
			var lineControl = new LineControl
			{
				Anchor = AnchorStyles.Right | AnchorStyles.Left | AnchorStyles.Top,
				Margin = System.Windows.Forms.Padding.Empty,
			};
			lineControl.Name = "lineControl";
			tlpMain.SetColumnSpan(lineControl, 3);
			// 
			// btExecute
			// 
			this.btExecute = new DSimpleButton
			{
				DialogResult = DialogResult.OK,
				Margin = System.Windows.Forms.Padding.Empty,
				Name = "btExecute",
				Text = SchemaToolsSR.RunScriptOnMultipleTargetView_btExecute_Text,
			};
			// 
			// btClose
			// 
			var btClose = new DSimpleButton
			{
				DialogResult = DialogResult.Cancel,
				Margin = System.Windows.Forms.Padding.Empty,
				Text = SchemaToolsSR.RunScriptOnMultipleTargetView_btClose_Text,
			};
			btClose.Name = "btClose";
			btClose.Indent(AnchorStyles.Left);
			// 
			// rbExecuteInSeries
			// 
			rbExecuteInSeries.EditValue = true;
			// Series is the initial mode, since this radio starts with EditValue true and the
			// parallel one with false.
			rbExecuteInSeries.Name = "rbExecuteInSeries";
			rbExecuteInSeries.Properties.CheckStyle = CheckStyles.Radio;
			rbExecuteInSeries.Properties.RadioGroupIndex = 1;
			rbExecuteInSeries.Text = SchemaToolsSR.RunScriptOnMultipleTargetView_rbExecuteInSeries_Text;
			// Both radios share RadioGroupIndex 1, so picking parallel clears this radio, and this
			// handler then sees a new value of false.
			rbExecuteInSeries.EditValueChanging += this.OnExecutionModeChanging;
			rbExecuteInSeries.Stick(AnchorStyles.Bottom);
			tlpMain.SetColumnSpan(rbExecuteInSeries, 2);
			// 
			// rbExecuteInParallel
			// 
			rbExecuteInParallel.EditValue = false;
			rbExecuteInParallel.Name = "rbExecuteInParallel";
			rbExecuteInParallel.Properties.CheckStyle = CheckStyles.Radio;
			rbExecuteInParallel.Properties.RadioGroupIndex = 1;
			rbExecuteInParallel.Text = SchemaToolsSR.RunScriptOnMultipleTargetView_rbExecuteInParallel_Text;
			tlpMain.SetColumnSpan(rbExecuteInParallel, 2);
			// 
			// tlpMain
			// 
			tlpMain.ColumnCount = 3;
			// Columns are auto, fill and auto, so the middle column takes all spare width.
			tlpMain.ColumnStyles.Add(new ColumnStyle());
			tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tlpMain.ColumnStyles.Add(new ColumnStyle());
			// Rows: 0 connection, 1 file, 2 filter, 3 grid, 4 hide-system check and Refresh, 5
			// mode label, 6 series, 7 parallel, 8 separator, 9 buttons.
			tlpMain.Controls.Add(this.gcDatabases, 0, 3);
			tlpMain.Controls.Add(lbConnection, 0, 0);
			tlpMain.Controls.Add(lbFileName, 0, 1);
			tlpMain.Controls.Add(this.edConnection, 1, 0);
			tlpMain.Controls.Add(lbScriptExecutionMode, 0, 5);
			tlpMain.Controls.Add(rbExecuteInParallel, 0, 7);
			tlpMain.Controls.Add(rbExecuteInSeries, 0, 6);
			tlpMain.Controls.Add(this.chkHideSystemDatabases, 0, 4);
			tlpMain.Controls.Add(this.edFileName, 1, 1);
			tlpMain.Controls.Add(this.edFilterControl, 0, 2);
			tlpMain.Controls.Add(this.btRefresh, 2, 4);
			tlpMain.Controls.Add(lineControl, 0, 8);
			tlpMain.Controls.Add(layoutControl, 1, 9);
			tlpMain.Name = "tlpMain";
			tlpMain.RowCount = 10;
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			// Only row 3, the grid, is percent-sized, so the grid absorbs any extra height when
			// the view is resized.
			tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			tlpMain.RowStyles.Add(new RowStyle());
			// 
			// gcDatabases
			// 
			this.gcDatabases.Dock = DockStyle.Fill;
			this.gcDatabases.MainView = this.gvDatabases;
			this.gcDatabases.Margin = Paddings.DefaultMargin;
			this.gcDatabases.Name = "gcDatabases";
			this.gcDatabases.Stick(AnchorStyles.Left | AnchorStyles.Right);
			tlpMain.SetColumnSpan(this.gcDatabases, 3);
			this.gcDatabases.ViewCollection.AddRange(new BaseView[] {
			this.gvDatabases});
			// 
			// gvDatabases
			// 
			this.gvDatabases.AlwaysShowHint = true;
			this.gvDatabases.FocusRectStyle = DrawFocusRectStyle.None;
			this.gvDatabases.GridControl = this.gcDatabases;
			this.gvDatabases.Name = "gvDatabases";
			this.gvDatabases.OptionsCustomization.AllowColumnMoving = false;
			this.gvDatabases.OptionsCustomization.AllowGroup = false;
			this.gvDatabases.OptionsMenu.EnableColumnMenu = false;
			this.gvDatabases.OptionsMenu.EnableFooterMenu = false;
			this.gvDatabases.OptionsMenu.EnableGroupPanelMenu = false;
			this.gvDatabases.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.gvDatabases.OptionsView.RowAutoHeight = true;
			this.gvDatabases.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
			this.gvDatabases.OptionsView.ShowGroupPanel = false;
			this.gvDatabases.OptionsView.ShowIndicator = false;
			this.gvDatabases.CheckChanged += this.gvDatabases_CheckChanged;
			// 
			// _serverIcons
			// 
			this._serverIcons = new ImageCollection
			{
				ImageSize = ServiceManager.Images.ImageSize,
			};
			// 
			// edConnection
			// 
			this.edConnection.Name = "cbConnection";
			this.edConnection.Properties.Buttons.Add(new EditorButton(ButtonPredefines.Combo));
			// Image indices returned by GetConnectionImageIndex index into this shared collection.
			this.edConnection.Properties.SmallImages = _serverIcons;
			this.edConnection.SelectedValueChanged += this.edConnection_SelectedValueChanged;
			this.edConnection.Stick(AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
			tlpMain.SetColumnSpan(this.edConnection, 2);
			// 
			// chkHideSystemDatabases
			// 
			this.chkHideSystemDatabases.Anchor = AnchorStyles.Bottom | AnchorStyles.Top | AnchorStyles.Left;
			this.chkHideSystemDatabases.Name = "chkHideSystemDatabases";
			this.chkHideSystemDatabases.Properties.Caption = SchemaToolsSR.RunScriptOnMultipleTargetView_chkHideSystemDatabases_Properties_Caption;
			this.chkHideSystemDatabases.CheckedChanged += this.chkHideSystemDatabases_CheckedChanged;
			tlpMain.SetColumnSpan(this.chkHideSystemDatabases, 2);
			// 
			// edFileName
			// 
			this.edFileName.Name = "edFileName";
			this.edFileName.Properties.Buttons.Add(new EditorButton());
			// This placeholder is replaced in OnLoad by the document name; an empty file name
			// means the current script, which Validate accepts.
			this.edFileName.Properties.NullValuePrompt = "<Current Script>";
			this.edFileName.Properties.NullValuePromptShowForEmptyValue = true;
			this.edFileName.ButtonClick += this.edFileName_ButtonClick;
			this.edFileName.Stick(AnchorStyles.Left | AnchorStyles.Right);
			tlpMain.SetColumnSpan(this.edFileName, 2);
			// 
			// layoutControl
			// 
			layoutControl.Anchor = AnchorStyles.Right | AnchorStyles.Top;
			layoutControl.ColumnCount = 2;
			layoutControl.ColumnStyles.Add(new ColumnStyle());
			layoutControl.ColumnStyles.Add(new ColumnStyle());
			layoutControl.Controls.Add(this.btExecute, 0, 0);
			layoutControl.Controls.Add(btClose, 1, 0);
			layoutControl.Name = "tlpButtons";
			layoutControl.RowCount = 1;
			layoutControl.RowStyles.Add(new RowStyle());
			tlpMain.SetColumnSpan(layoutControl, 2);
			// 
			// RunScriptOnMultipleTargetView
			// 
			this.Controls.Add(tlpMain);
			this.Name = "RunScriptOnMultipleTargetView";
			this.Size = new System.Drawing.Size(300, 400);
			((System.ComponentModel.ISupportInitialize)(this.gcDatabases)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvDatabases)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edConnection.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(rbExecuteInParallel.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(rbExecuteInSeries.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHideSystemDatabases.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edFileName.Properties)).EndInit();
			tlpMain.ResumeLayout(false);
			layoutControl.ResumeLayout(false);
			ResumeLayout();
		}

		#endregion

		#region IRunScriptView Members

		/// <summary>
		/// Must be set before the control loads, because OnLoad and the handlers use it without a
		/// null check.
		/// </summary>
		public IRunScriptViewPresenter Presenter { get; set; }

		public bool IsWaiting => _waitHandle != null;

		#endregion

		#region Protected Methods

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The presenter is notified first; everything after this line reads
			// Presenter.ViewModel.
			Presenter.OnViewReady();

			var items = this.edConnection.Properties.Items;
			// EndUpdate sits in finally so the item list is not left locked if reading a
			// connection throws.
			items.BeginUpdate();
			try
			{
				foreach (IDataConnectionSupport connection in Presenter.ViewModel.AvailableConnections)
				{
					// Each item shows the connection name, holds the connection itself as its
					// value, and uses -1 as its image index when the connection has no category
					// image.
					items.Add(new ImageComboBoxItem(connection.Name, connection, this.GetConnectionImageIndex(connection)));
				}
			}
			finally
			{
				items.EndUpdate();
			}

			// The selection is set only after the items exist, so the value can match one of them.
			this.edConnection.EditValue = Presenter.ViewModel.SelectedConnection;
			this.gcDatabases.DataSource = Presenter.ViewModel.Targets;

			// The fixed indices below assume the target items give at least three columns, with
			// the check state first and the name third.
			if (this.gvDatabases.Columns.Count == 0)
				this.gvDatabases.PopulateColumns();

			GridColumn check = this.gvDatabases.Columns[0];
			check.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
			check.OptionsColumn.AllowSize = false;
			// The 20-pixel check column width is scaled to the current display scaling.
			check.Width = WinUtils.Scale(20);
			check.OptionsColumn.FixedWidth = true;
			check.OptionsColumn.AllowSort = DefaultBoolean.False;
			check.OptionsFilter.AllowFilter = false;
			check.OptionsColumn.ShowCaption = false;
			check.ToolTip = CompareSR.ExcludeIncludeAll + GlossaryRes.Objects.ToLower();
			this.gvDatabases.AddCheckColumn(check);
			// The second column is hidden, leaving only the check and name columns visible.
			this.gvDatabases.Columns[1].Visible = false;
			GridColumn clmnName = this.gvDatabases.Columns[2];
			clmnName.Caption = Presenter.ViewModel.TargetName;
			clmnName.OptionsColumn.AllowSize = true;
			clmnName.OptionsColumn.AllowEdit = false;
			clmnName.OptionsColumn.AllowFocus = true;
			clmnName.OptionsColumn.AllowSort = DefaultBoolean.False;
			clmnName.OptionsFilter.AllowFilter = false;
			clmnName.OptionsColumn.ReadOnly = true;

			// With an empty file name the box shows the document name, so the user can see which
			// script will run.
			this.edFileName.Properties.NullValuePrompt = Presenter.ViewModel.DocumentName;
			// A file picked in the dialog is written to Text and reaches ScriptFileName through
			// this binding.
			this.edFileName.DataBindings.Add("Text", Presenter.ViewModel, nameof(IRunScriptViewModel.ScriptFileName));
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Disables the controls that could start another load, empties the grid, and covers it
		/// with a wait overlay until EndWait.
		/// </summary>
		public void BeginWait()
		{
			this.btRefresh.Enabled = this.btExecute.Enabled =
			this.edConnection.Enabled = false;

			this.gvDatabases.BeginDataUpdate();
			// Clearing inside its own data update makes the grid refresh once, so the old targets
			// disappear before the overlay is shown.
			Presenter.ViewModel.Targets.Clear();
			this.gvDatabases.EndDataUpdate();

			// This data update is left open on purpose; EndWait closes it after the targets have
			// been reloaded.
			this.gvDatabases.BeginDataUpdate();
			this.gcDatabases.SuspendLayout();
			_waitHandle = WaitOverlayControl.Show(this.gcDatabases, WaitOverlayControl.SplashScreenPosition.TopLeft);
			this.gcDatabases.ResumeLayout();
		}

		public void EndWait()
		{
			WaitOverlayControl.Close(ref _waitHandle);
			// Matches the BeginDataUpdate that BeginWait left open, so the grid shows the reloaded
			// targets in one refresh.
			this.gvDatabases.EndDataUpdate();
			// edSearch_ApplyFilter does nothing while IsWaiting holds, so the filter is reapplied
			// here, after the overlay handle is closed.
			this.edFilterControl.UpdateFilter();
			this.edConnection.Enabled = this.btRefresh.Enabled = true;
			// Execute stays disabled when the reload produced no targets or none of them is
			// checked.
			this.btExecute.Enabled = Presenter.ViewModel.Targets.Count > 0 && HasChecked();
			this.gcDatabases.Focus();
		}

		/// <summary>
		/// Passes when the file name is empty, meaning the current script, or names an existing
		/// file; on success the error text is cleared.
		/// </summary>
		public bool Validate()
		{
			bool result = string.IsNullOrEmpty(this.edFileName.Text) || File.Exists(this.edFileName.Text);
			this.edFileName.ErrorText = result ? string.Empty : SR.FileDoesNotExistVerify;
			return result;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns -1 when the connection has no category. Otherwise it looks up the category Guid
		/// string in _serverIcons, and on a miss asks the category's image provider, adds the image
		/// under that key and returns its new index. If the provider returns null, the -1 from the
		/// failed lookup is returned.
		/// </summary>
		private int GetConnectionImageIndex(IDataConnectionSupport connection)
		{
			CategoryHelper categoryHelper = CategoryHelper.Instances[connection.Provider];
			Guid cat = categoryHelper.GetConnectionCategory(connection.ServerIdentity, connection.Database);

			if (cat == Guid.Empty)
			{
				return -1;
			}
			else
			{
				string guidString = cat.ToString();
				int index = this._serverIcons.Images.Keys.IndexOf(guidString);
				if (index < 0)
				{
					var image = categoryHelper.ImageProvider.GetImage(cat);
					if (image != null)
					{
						this._serverIcons.AddImage(image, guidString);
						return this._serverIcons.Images.Keys.IndexOf(guidString);
					}
				}
				return index;
			}
		}

		/// <summary>
		/// Requests that arrive during a reload are ignored; EndWait reapplies the filter once
		/// loading ends.
		/// </summary>
		private void edSearch_ApplyFilter(object sender, ApplyFilterEventArgs e)
		{
			if (!IsWaiting)
			{
				this.gvDatabases.ActiveFilterString = FilterQuery(e.FilterValue);
				FilterControlUtils.ApplyGridFilter(this.gvDatabases, e, false);
			}
		}

		private void btRefresh_Click(object sender, EventArgs e)
		{
			Presenter.OnRefresh();
		}

		/// <summary>
		/// SelectedConnection is set before awaiting, so the presenter sees the new connection; an
		/// edit value that is not a connection becomes null.
		/// </summary>
		private async void edConnection_SelectedValueChanged(object sender, EventArgs e)
		{
			Presenter.ViewModel.SelectedConnection = edConnection.EditValue as IDataConnectionSupport;
			await Presenter.OnConnectionChanged();
		}

		/// <summary>
		/// Returns an empty filter when there are no targets. Example: with hide-system checked and
		/// search text ab'c the result is [IsSystem] == false AND ([Name] Like '%ab''c%'); with the
		/// box unchecked and no text it is empty.
		/// </summary>
		private string FilterQuery(string searchText)
		{
			if (Presenter.ViewModel.Targets.Count > 0)
			{
				var filterString = new System.Text.StringBuilder();

				bool isSystemHided = this.chkHideSystemDatabases.Checked;
				if (isSystemHided)
				{
					filterString.Append("[IsSystem] == false");
				}

				if (!string.IsNullOrEmpty(searchText))
				{
					filterString.AppendFormat(isSystemHided ? " AND " : string.Empty);
					// Single quotes are doubled so the search text stays inside the quoted Like
					// pattern.
					filterString.AppendFormat("([Name] Like '%{0}%')", searchText.Replace("'", "''"));
				}

				return filterString.ToString();
			}

			return string.Empty;
		}

		/// <summary>
		/// Stops at the first checked target and returns false for an empty list.
		/// </summary>
		private bool HasChecked()
		{
			for (int i = 0; i < Presenter.ViewModel.Targets.Count; i++)
			{
				if (Presenter.ViewModel.Targets[i].Checked)
				{
					return true;
				}
			}
			return false;
		}

		private void chkHideSystemDatabases_CheckedChanged(object sender, EventArgs e)
		{
			// FilterQuery reads this checkbox, so refiltering adds or drops the IsSystem clause to
			// match it.
			this.edFilterControl.UpdateFilter();
		}

		private void edFileName_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			// The dialog opens on the current script file; FilterIndex 1 selects the first entry,
			// the SQL file filter.
			using (var dialog = new OpenFileDialog
			{
				FileName = Presenter.ViewModel.ScriptFileName,
				Filter = DbStringsRes.SqlFileFilter + "|" + GlossaryRes.AnyFileFilter,
				FilterIndex = 1,
			})
			{
				// Cancelling leaves the file name as it was.
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					this.edFileName.Text = dialog.FileName;
				}
			}
		}

		private void gvDatabases_CheckChanged(object sender, CheckChangedEventArgs e)
		{
			// A newly checked row is enough to enable Execute; an unchecked row needs a full scan,
			// since other rows may still be checked.
			if (e.CheckState == CheckState.Checked)
			{
				this.btExecute.Enabled = true;
			}
			else
			{
				this.btExecute.Enabled = HasChecked();
			}
		}

		private void OnExecutionModeChanging(object sender, ChangingEventArgs e)
		{
			// e.NewValue is the series radio's new state: true gives Series and false gives
			// Parallel.
			Presenter.ViewModel.ExecutionMode = (bool)e.NewValue ? RunScriptMode.Series : RunScriptMode.Parallel;
		}

		#endregion
	}
}
