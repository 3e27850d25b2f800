/*
 * A WinForms control that shows a list of tasks in a DevExpress grid, with a title, a thin
 * progress bar, elapsed-time labels and a Skip button and a Cancel button. A presenter supplies
 * the task view models. EndUpdate flattens each task and its owned progress item into one binding
 * list, subscribes to their property changes, and starts a one-second timer when elapsed time is
 * enabled. Changes to Status, Position, CanSkip and Description then drive the progress bar, the
 * elapsed-time helper, row scrolling and the grid height. The control re-centers itself in its
 * parent and limits the grid to 80% of the parent's height, turning on a vertical scroll bar above
 * that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.SytaTor.Progress;
using Devart.SytaTor.UI;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Windows.Forms.XtraEditors;
using Devart.Windows.Forms.XtraEditors.Repository;
using Devart.Windows.Forms.XtraGrid.Views.Grid;

namespace Devart.SytaTor.Controls;

public class ProgressControl : ScalableControl
{
	/// <summary>
	/// Rows come in pairs: each task is followed by its OwnedProgress item. The grid handlers reach
	/// these items through GetDataSourceRowIndex.
	/// </summary>
	private readonly BindingList<ProgressItemViewModel> _items;
	private readonly ElapsedTimeHelper _elapsedTimeHelper;
	private Control containerControl;
	private Color _timeColor;
	private IProgressControlPresenter _presenter;
	private IContainer components;
	private TableLayoutPanel tlpLayout;
	private DGridView gridView;
	private GridColumn colDescription;
	private DProgressBarControl progressBar;
	private GridColumn colImage;
	private ProgressGrid grid;
	private RepositoryItemPictureEdit repositoryItemPictureEdit;
	private LabelControl lbTitle;
	private System.Windows.Forms.Timer timer;
	private DRepositoryItemButtonEdit repositoryItemButtonEdit;
	private SimpleButton btnSkip;
	private SimpleButton btCancel;
	private LabelControl lbElapsedTime;
	private LabelControl lbElapsedValue;
	/// <summary>
	/// Shown in the image column for started tasks. It is reloaded on each visual style change.
	/// </summary>
	private Image _loadingCircle = UiUtils.LoadingCircle;

	public ProgressControl()
	{
		InitializeComponent();
		InitLocalization();
		lbTitle.Appearance.FontSizeDelta = 6;
		// Fixes the column to a scaled 24 pixels, replacing the unscaled 24 set in
		// InitializeComponent.
		colImage.MinWidth = (colImage.Width = 24.Scale());
		colImage.MaxWidth = colImage.Width;
		colDescription.AppearanceCell.TextOptions.Trimming = Trimming.EllipsisPath;
		_items = new BindingList<ProgressItemViewModel>();
		_elapsedTimeHelper = new ElapsedTimeHelper(this);
		// Maps each task state to a glyph. Pending uses index -1, so no image appears. Started has
		// no entry because gridView_CustomUnboundColumnData replaces it with the loading circle.
		RepositoryItemImageComboBox repositoryItemImageComboBox = new RepositoryItemImageComboBox
		{
			SmallImages = ServiceManager.Images.ImageList
		};
		repositoryItemImageComboBox.Items.Add(new ImageComboBoxItem(TaskState.Pending, -1));
		repositoryItemImageComboBox.Items.Add(new ImageComboBoxItem(TaskState.Completed, ServiceManager.Images.GetImageIndex(70, SkinColors.Root)));
		repositoryItemImageComboBox.Items.Add(new ImageComboBoxItem(TaskState.Failed, ServiceManager.Images.GetImageIndex(20, SkinColors.Root)));
		repositoryItemImageComboBox.GlyphAlignment = HorzAlignment.Center;
		colImage.ColumnEdit = repositoryItemImageComboBox;
		colImage.FieldName = "TaskState";
		// The column type is Object so a cell can hold either a TaskState or an Image.
		colImage.UnboundType = DevExpress.Data.UnboundColumnType.Object;
		colDescription.FieldName = "Description";
		grid.RepositoryItems.Add(repositoryItemImageComboBox);
		gridView.CustomUnboundColumnData += gridView_CustomUnboundColumnData;
	}

	public event EventHandler OkClick;

	public bool ShowOverallProgress { get; set; } = false;

	public bool CancelEnabled
	{
		get
		{
			return btCancel.Enabled;
		}
		set
		{
			btCancel.Enabled = value;
		}
	}

	public bool CancelVisible
	{
		get
		{
			return btCancel.Visible;
		}
		set
		{
			btCancel.Visible = value;
		}
	}

	public bool ElapsedEnabled { get; set; }

	public bool IsPaused { get; private set; }

	public int MinTop { get; set; }

	/// <summary>
	/// This property is write-only. It must be set before EndUpdate, Cancel or Skip runs, because
	/// each of them dereferences it.
	/// </summary>
	public IProgressControlPresenter Presenter
	{
		set
		{
			_presenter = value;
		}
	}

	public string Title
	{
		get
		{
			return lbTitle.Text;
		}
		set
		{
			lbTitle.Text = value;
		}
	}

	internal string ElapsedText
	{
		get
		{
			return lbElapsedValue.Text;
		}
		set
		{
			lbElapsedValue.Text = value;
		}
	}

	internal bool SkipEnabled
	{
		get
		{
			return btnSkip.Enabled;
		}
		set
		{
			btnSkip.Enabled = value;
		}
	}

	internal bool SkipVisible
	{
		get
		{
			return btnSkip.Visible;
		}
		set
		{
			btnSkip.Visible = value;
		}
	}

	/// <summary>
	/// Drops the old rows and their handlers through Stop and clears the elapsed text. Call
	/// EndUpdate afterwards to load the new rows.
	/// </summary>
	public void BeginUpdate()
	{
		Stop();
		lbElapsedValue.Text = string.Empty;
	}

	public void EndUpdate()
	{
		bool showSkip = false;
		// DataSource must be an IEnumerable<TaskViewModel>. Otherwise the as-cast yields null and
		// the foreach throws.
		foreach (TaskViewModel taskViewModel in _presenter.DataSource as IEnumerable<TaskViewModel>)
		{
			// Skip is shown if at least one task allows skipping.
			showSkip |= taskViewModel.AllowSkip;
			_items.Add(taskViewModel);
			taskViewModel.PropertyChanged += cur_PropertyChanged;
			_items.Add(taskViewModel.OwnedProgress);
			taskViewModel.OwnedProgress.PropertyChanged += cur_PropertyChanged;
		}
        grid.DataSource = _items;
        btnSkip.Visible = showSkip;
        UpdateHeight();
        // The timer starts only when there is at least one row.
        if (ElapsedEnabled && _items.Count > 0)
        {
            timer.Start();
            _elapsedTimeHelper.StartMeasuring();
        }
    }

		/// <summary>
		/// The finally block ensures the grid is refilled even if clearing the old state throws.
		/// </summary>
		public void OnReady()
		{
			try
			{
				BeginUpdate();
			}
			finally
			{
				EndUpdate();
			}
		}

	public void Pause()
	{
		IsPaused = true;
		_elapsedTimeHelper.PauseTimer();
		// Skip is disabled only if it is visible. Resume does not enable it again.
		if (btnSkip.Visible)
		{
			SkipEnabled = false;
		}
	}

	public void Resume()
	{
		IsPaused = false;
		_elapsedTimeHelper.ContinueTimer();
	}

	public void SetHeight(int height)
	{
		// GrowOnly keeps auto-size from shrinking the control below this height. The argument is
		// in unscaled units.
		AutoSizeMode = AutoSizeMode.GrowOnly;
		Height = height.Scale();
	}

	public void SetOkVisible()
	{
		ConfigurateSuccessfulCompletion();
	}

	public void Stop()
	{
		if (ElapsedEnabled)
		{
			timer.Stop();
		}
		_elapsedTimeHelper.Dispose();
		foreach (ProgressItemViewModel progressItemViewModel in _items)
		{
			progressItemViewModel.PropertyChanged -= cur_PropertyChanged;
		}
		_items.Clear();
		grid.DataSource = null;
		SetProgressBarPosition(0);
		progressBar.DataBindings.Clear();
	}

	public void UpdateProgressBar(TaskViewModel task)
	{
		UpdateProgressBar(task.Minimum, task.Maximum, task.Position);
	}

	public void UpdateProgressBar(int min, int max, int position)
	{
		progressBar.Visible = true;
		// Each limit is written only when it differs from the current value.
		if (progressBar.Properties.Maximum != max)
		{
			progressBar.Properties.Maximum = max;
		}
		if (progressBar.Properties.Minimum != min)
		{
			progressBar.Properties.Minimum = min;
		}
		SetProgressBarPosition(position);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			Stop();
			components.Dispose();
			components = null;
			// Unsubscribes from the parent, so the parent's event no longer holds a reference to
			// this disposed control.
			if (containerControl != null)
			{
				containerControl.SizeChanged -= ContainerControl_ParentChanged;
				containerControl = null;
			}
		}
		base.Dispose(disposing);
	}

	protected override void OnParentChanged(EventArgs e)
	{
		base.OnParentChanged(e);
		if (Disposing || IsDisposed)
		{
			return;
		}
		// Moves the SizeChanged subscription from the old parent to the new one, so resizing the
		// parent re-centers the control and re-applies the height limit.
		if (containerControl != null)
		{
			containerControl.SizeChanged -= ContainerControl_ParentChanged;
		}
		containerControl = Parent;
		if (containerControl != null)
		{
			containerControl.SizeChanged += ContainerControl_ParentChanged;
		}
		UpdateHeight();
		AdjustLocation();
	}

	protected override void OnSizeChanged(EventArgs e)
	{
		base.OnSizeChanged(e);
		AdjustLocation();
	}

	protected override void OnVisibleChanged(EventArgs e)
	{
		base.OnVisibleChanged(e);
		if (Visible)
		{
			tlpLayout.SuspendLayout();
			// Each time the control is shown, the elapsed labels take their visibility from
			// ElapsedEnabled.
			lbElapsedTime.Visible = (lbElapsedValue.Visible = ElapsedEnabled);
			tlpLayout.ResumeLayout();
			Focus();
			btCancel.Focus();
		}
	}

	protected override void OnVisualStyleChanged(IVisualStyleService styleService)
	{
		base.OnVisualStyleChanged(styleService);
		tlpLayout.BackColor = styleService.GetColor(SkinColors.Root);
		tlpLayout.ForeColor = styleService.GetColor(SkinColors.TextColor);
		BackColor = styleService.GetColor(SkinColors.Window);
		// _timeColor is also used for the descriptions of pending tasks in DGridView_RowCellStyle.
		_timeColor = styleService.GetColor(SkinColors.WindowText);
		lbElapsedTime.ForeColor = (lbElapsedValue.ForeColor = _timeColor);
		_loadingCircle = UiUtils.LoadingCircle;
		// Refreshing the data lets started rows pick up the reloaded loading circle.
		gridView.RefreshData();
	}

	private void btCancel_Click(object sender, EventArgs e)
	{
		// One button serves as both Cancel and OK, and its current text decides which. After
		// ConfigurateSuccessfulCompletion the text reads OK, so a click raises OkClick and then
		// restores the Cancel text.
		if (btCancel.Text == GlossaryRes.CancelButton)
		{
			_presenter.Cancel();
			return;
		}
		OkClick?.Invoke(this, EventArgs.Empty);
		RestoreBtCancelText();
	}

	private void btnSkip_Click(object sender, EventArgs e)
	{
		_presenter.Skip();
	}

	private void timer_Tick(object sender, EventArgs e)
	{
		_elapsedTimeHelper.MeasureTime();
	}

	private void gridView_CalcRowHeight(object sender, RowHeightEventArgs e)
	{
		// Task rows get 95% of the default height and detail rows get 120%. For example, a default
		// of 20 becomes 19 for a task row and 24 for a detail row.
		e.RowHeight = ((_items[gridView.GetDataSourceRowIndex(e.RowHandle)] is TaskViewModel) ? ((int)((double)e.RowHeight * 0.95)) : ((int)((double)e.RowHeight * 1.2)));
	}

	private void gridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
	{
		// The loading circle is an Image, which the image combo box cannot draw, so such cells use
		// the picture editor.
		if (e.CellValue is System.Drawing.Image)
		{
			e.RepositoryItem = repositoryItemPictureEdit;
		}
	}

	private void gridView_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
	{
		if (e.Column == colImage && e.Row is TaskViewModel task)
		{
			TaskState status = task.Status;
			// A started task shows the loading image. Every other state is passed through as a
			// TaskState, so the image combo box picks its glyph.
			e.Value = ((status == TaskState.Started) ? _loadingCircle : ((object)status));
		}
	}

	private void DGridView_RowCellStyle(object sender, RowCellStyleEventArgs e)
	{
		if (e.Column != colDescription)
		{
			return;
		}
		ProgressItemViewModel progressItemViewModel = (ProgressItemViewModel)_items[gridView.GetDataSourceRowIndex(e.RowHandle)];
		TaskViewModel obj = progressItemViewModel as TaskViewModel;
		// A detail row has no task of its own. It is drawn top-aligned and one size smaller, and
		// it takes its pending color from the owning task.
		if (obj is null)
		{
			obj = progressItemViewModel.Owner;
			e.Appearance.TextOptions.VAlignment = VertAlignment.Top;
			e.Appearance.FontSizeDelta = -1;
		}
		else
		{
			e.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			if (obj.Status == TaskState.Started)
			{
				e.Appearance.FontStyleDelta = FontStyle.Bold;
			}
		}
		// Pending tasks and their detail rows are drawn in the muted time color.
		if (obj.Status == TaskState.Pending)
		{
			e.Appearance.ForeColor = _timeColor;
		}
	}

	private void cur_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "Status")
		{
			TaskViewModel task = (TaskViewModel)sender;
			_elapsedTimeHelper.ToggleTime(task);
			// When overall progress is off, the bar follows whichever task changed status last.
			if (!ShowOverallProgress)
			{
				UpdateProgressBar(task);
			}
			// Scrolling is needed only when UpdateHeight has capped the grid and turned the scroll
			// bar on.
			if (gridView.VertScrollVisibility == ScrollVisibility.Always)
			{
				int rowHandle = gridView.GetRowHandle(_items.IndexOf(task));
				gridView.MakeRowVisible(rowHandle, makeUniqueVisible: false);
			}
			gridView.LayoutChanged();
		}
		else if (e.PropertyName == "Position")
		{
			_elapsedTimeHelper.CalcEstimatedTime((TaskViewModel)sender);
		}
		else if (e.PropertyName == "CanSkip")
		{
			_elapsedTimeHelper.UpdateElapsedVisible((TaskViewModel)sender);
		}
		else
		{
			if (e.PropertyName != "Description")
			{
				return;
			}
			// A new description can change the grid's best height.
			UpdateHeight();
		}
	}

	private void ContainerControl_ParentChanged(object sender, EventArgs e)
	{
		UpdateHeight();
		AdjustLocation();
	}

	private void SetProgressBarPosition(int value)
	{
		progressBar.Position = value;
	}

	private void RestoreBtCancelText()
	{
		btCancel.Text = GlossaryRes.CancelButton;
	}

	private void ConfigurateSuccessfulCompletion()
	{
		btCancel.Text = GlossaryRes.OkButton;
		btCancel.Enabled = true;
	}

	private void UpdateHeight()
	{
		if (Disposing || IsDisposed)
		{
			return;
		}
		int num = gridView.CalcBestHeight();
		// The grid is capped at 80% of the parent's height. For example, with a parent height of
		// 500 and a best height of 450, the grid gets 400 and a scroll bar.
		if (Parent != null && (double)num > (double)Parent.Height * 0.8)
		{
			num = (int)((double)Parent.Height * 0.8);
			gridView.VertScrollVisibility = ScrollVisibility.Always;
		}
		else
		{
			gridView.VertScrollVisibility = ScrollVisibility.Never;
		}
		if (grid.Height != num)
		{
			grid.Height = num;
			gridView.LayoutChanged();
		}
	}

	private void AdjustLocation()
	{
		if (containerControl != null)
		{
			Left = (containerControl.ClientSize.Width - Width) / 2;
			// The control is centered, but its top never goes above MinTop. For example, a
			// container height of 300 and a control height of 237 give a top of 31, while a MinTop
			// of 50 raises it to 50.
			Top = Math.Max(MinTop, (containerControl.ClientSize.Height - Height) / 2);
		}
	}

	private void InitializeComponent()
	{
		components = new Container();
		repositoryItemPictureEdit = new RepositoryItemPictureEdit();
		tlpLayout = new TableLayoutPanel();
		lbTitle = new LabelControl();
		grid = new ProgressGrid();
		gridView = new DGridView();
		colImage = new GridColumn();
		colDescription = new GridColumn();
		repositoryItemButtonEdit = new DRepositoryItemButtonEdit();
		btnSkip = new SimpleButton();
		btCancel = new SimpleButton();
		lbElapsedTime = new LabelControl();
		lbElapsedValue = new LabelControl();
		progressBar = new DProgressBarControl();
		timer = new System.Windows.Forms.Timer(components);
		((ISupportInitialize)repositoryItemPictureEdit).BeginInit();
		tlpLayout.SuspendLayout();
		((ISupportInitialize)grid).BeginInit();
		((ISupportInitialize)gridView).BeginInit();
		((ISupportInitialize)repositoryItemButtonEdit).BeginInit();
		((ISupportInitialize)progressBar.Properties).BeginInit();
		SuspendLayout();
		repositoryItemPictureEdit.Name = "repositoryItemPictureEdit";
		repositoryItemPictureEdit.NullText = " ";
		repositoryItemPictureEdit.PictureAlignment = ContentAlignment.TopCenter;
		repositoryItemPictureEdit.ZoomAccelerationFactor = 1d;
		tlpLayout.AutoSize = true;
		tlpLayout.ColumnCount = 4;
		tlpLayout.ColumnStyles.Add(new ColumnStyle());
		tlpLayout.ColumnStyles.Add(new ColumnStyle());
		tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
		tlpLayout.ColumnStyles.Add(new ColumnStyle());
		tlpLayout.Controls.Add(lbTitle, 0, 0);
		tlpLayout.Controls.Add(grid, 0, 2);
		tlpLayout.Controls.Add(btnSkip, 2, 4);
		tlpLayout.Controls.Add(btCancel, 3, 4);
		tlpLayout.Controls.Add(lbElapsedTime, 0, 4);
		tlpLayout.Controls.Add(lbElapsedValue, 1, 4);
		tlpLayout.Controls.Add(progressBar, 0, 1);
		tlpLayout.Dock = DockStyle.Fill;
		tlpLayout.Location = new Point(1, 1);
		tlpLayout.Margin = new Padding(0);
		tlpLayout.Name = "tlpLayout";
		tlpLayout.Padding = new Padding(16);
		tlpLayout.RowCount = 5;
		tlpLayout.RowStyles.Add(new RowStyle());
		tlpLayout.RowStyles.Add(new RowStyle());
		tlpLayout.RowStyles.Add(new RowStyle());
		tlpLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 8f));
		tlpLayout.RowStyles.Add(new RowStyle());
		tlpLayout.Size = new Size(413, 235);
		tlpLayout.TabIndex = 0;
		lbTitle.Anchor = AnchorStyles.None;
		tlpLayout.SetColumnSpan(lbTitle, 4);
		lbTitle.Location = new Point(206, 16);
		lbTitle.Margin = new Padding(0, 0, 0, 12);
		lbTitle.Name = "lbTitle";
		lbTitle.Size = new Size(0, 13);
		lbTitle.TabIndex = 0;
		grid.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		tlpLayout.SetColumnSpan(grid, 4);
		grid.Location = new Point(16, 61);
		grid.MainView = gridView;
		grid.Margin = new Padding(0);
		grid.Name = "grid";
		grid.RepositoryItems.AddRange(new RepositoryItem[] { repositoryItemButtonEdit });
		grid.Size = new Size(381, 127);
		grid.TabIndex = 0;
		grid.TabStop = false;
		grid.ViewCollection.AddRange(new BaseView[] { gridView });
		gridView.BorderStyle = BorderStyles.NoBorder;
		gridView.Columns.AddRange(new GridColumn[] { colImage, colDescription });
		gridView.FocusRectStyle = DrawFocusRectStyle.None;
		gridView.GridControl = grid;
		gridView.Name = "gridView";
		gridView.OptionsBehavior.Editable = false;
		gridView.OptionsBehavior.ReadOnly = true;
		gridView.OptionsDetail.ShowDetailTabs = false;
		gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
		gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
		gridView.OptionsSelection.EnableAppearanceHideSelection = false;
		gridView.OptionsView.AnimationType = GridAnimationType.NeverAnimate;
		gridView.OptionsView.ShowColumnHeaders = false;
		gridView.OptionsView.ShowDetailButtons = false;
		gridView.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
		gridView.OptionsView.ShowGroupPanel = false;
		gridView.OptionsView.ShowHorizontalLines = DefaultBoolean.False;
		gridView.OptionsView.ShowIndicator = false;
		gridView.OptionsView.ShowVerticalLines = DefaultBoolean.False;
		gridView.OptionsBehavior.AllowPixelScrolling = DefaultBoolean.False;
		gridView.OptionsView.RowAutoHeight = false;
		gridView.RowCellStyle += DGridView_RowCellStyle;
		gridView.CalcRowHeight += gridView_CalcRowHeight;
		gridView.CustomRowCellEdit += gridView_CustomRowCellEdit;
		colImage.MaxWidth = 24;
		colImage.MinWidth = 24;
		colImage.Name = "colImage";
		colImage.Visible = true;
		colImage.VisibleIndex = 0;
		colImage.Width = 24;
		colDescription.ColumnEdit = repositoryItemButtonEdit;
		colDescription.Name = "colDescription";
		colDescription.OptionsColumn.ReadOnly = true;
		colDescription.Visible = true;
		colDescription.VisibleIndex = 1;
		colDescription.Width = 152;
		repositoryItemButtonEdit.Name = "repositoryItemButtonEdit";
		repositoryItemButtonEdit.AllowHtmlDraw = DefaultBoolean.True;
		btnSkip.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		btnSkip.Enabled = false;
		btnSkip.Location = new Point(243, 196);
		btnSkip.Margin = new Padding(0, 0, 4, 0);
		btnSkip.Name = "btnSkip";
		btnSkip.Size = new Size(75, 23);
		btnSkip.TabIndex = 1;
		btnSkip.Text = "&Skip";
		btnSkip.Visible = false;
		btnSkip.Click += btnSkip_Click;
		btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		btCancel.Location = new Point(322, 196);
		btCancel.Margin = new Padding(0);
		btCancel.Name = "btCancel";
		btCancel.Size = new Size(75, 23);
		btCancel.TabIndex = 0;
		btCancel.Text = "&Cancel";
		btCancel.Click += btCancel_Click;
		lbElapsedTime.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		lbElapsedTime.Appearance.Font = new Font("Tahoma", 7f, FontStyle.Regular, GraphicsUnit.Point, 204);
		lbElapsedTime.Appearance.Options.UseFont = true;
		lbElapsedTime.Location = new Point(16, 208);
		lbElapsedTime.Margin = new Padding(0, 1, 0, 0);
		lbElapsedTime.Name = "lbElapsedTime";
		lbElapsedTime.Size = new Size(35, 11);
		lbElapsedTime.TabIndex = 0;
		lbElapsedTime.Text = "Elapsed:";
		lbElapsedTime.Visible = false;
		lbElapsedValue.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		lbElapsedValue.Appearance.Font = new Font("Tahoma", 7f);
		lbElapsedValue.Appearance.Options.UseFont = true;
		lbElapsedValue.Location = new Point(55, 208);
		lbElapsedValue.Margin = new Padding(4, 0, 0, 0);
		lbElapsedValue.Name = "lbElapsedValue";
		lbElapsedValue.Size = new Size(0, 11);
		lbElapsedValue.TabIndex = 0;
		lbElapsedValue.Visible = false;
		tlpLayout.SetColumnSpan(progressBar, 4);
		progressBar.Dock = DockStyle.Fill;
		progressBar.Location = new Point(16, 41);
		progressBar.Margin = new Padding(0, 0, 0, 16);
		progressBar.Name = "progressBar";
		progressBar.Properties.BorderStyle = BorderStyles.NoBorder;
		progressBar.Properties.EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;
		progressBar.Properties.AllowAnimationOnValueChanged = DefaultBoolean.True;
		progressBar.Properties.FlowAnimationEnabled = true;
		progressBar.Properties.Step = 1;
		progressBar.Size = new Size(381, 4);
		progressBar.TabIndex = 5;
		timer.Interval = 1000;
		timer.Tick += timer_Tick;
		AutoScaleDimensions = new SizeF(6f, 13f);
		AutoScaleMode = AutoScaleMode.Font;
		AutoSize = true;
		AutoSizeMode = AutoSizeMode.GrowAndShrink;
		Controls.Add(tlpLayout);
		Name = "ProgressControl";
		Padding = new Padding(1);
		Size = new Size(415, 237);
		((ISupportInitialize)repositoryItemPictureEdit).EndInit();
		tlpLayout.ResumeLayout(false);
		tlpLayout.PerformLayout();
		((ISupportInitialize)grid).EndInit();
		((ISupportInitialize)gridView).EndInit();
		((ISupportInitialize)repositoryItemButtonEdit).EndInit();
		((ISupportInitialize)progressBar.Properties).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}

	private void InitLocalization()
	{
		// Localized texts replace the designer's default captions. lbElapsedValue gets none
		// because its text comes from ElapsedText.
		btCancel.Text = UIRes.ProgressControl_btCancel_Text;
		btnSkip.Text = UIRes.ProgressControl_btnSkip_Text;
		lbElapsedTime.Text = UIRes.ProgressControl_lbElapsedTime_Text;
	}
}
