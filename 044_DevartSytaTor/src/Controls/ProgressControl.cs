/*
 * Shows a progress panel with a title, a thin bar, a grid of task rows and Cancel/OK buttons,
 * coloured by the shell's visual style service. The presenter must be set before EndUpdate, which
 * reads its DataSource and adds two rows per task: the task and then its Progress item,
 * subscribing to both. EndUpdate only appends, so BeginUpdate, which unsubscribes and clears those
 * rows, comes first whenever the list is rebuilt. Row property changes drive the bar, scroll the
 * grid to the active task and resize the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Base.ViewInfo;

namespace Devart.SytaTor.Controls
{
	public class ProgressControl : ScalableControl
	{
		private IProgressControlPresenter presenter;

		private Font activeTaskFont;
		private Font activeSubTaskFont;

		private BindingList<ProgressItemViewModel> dataSource;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tlpLayout;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView;
		private DevExpress.XtraGrid.Columns.GridColumn colDescription;
		private DevExpress.XtraEditors.ProgressBarControl progressBar;
		private DevExpress.XtraGrid.Columns.GridColumn colImage;
		private ProgressGridControl grid;
		private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit repositoryItemPictureEdit;
		private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit;
		private DevExpress.XtraEditors.SimpleButton btnCancel;
		private DevExpress.XtraEditors.SimpleButton btnOk;
		private DevExpress.XtraEditors.LabelControl lbTitle;

		public ProgressControl()
		{
			this.InitializeComponent();

			InitializeStrings();

			this.activeTaskFont = VisualStyleConstants.FontUIBold;
			// Created here, so Dispose releases it.
			this.activeSubTaskFont = new Font(VisualStyleConstants.FontUI.FontFamily, 7);

			this.lbTitle.Font = new Font(VisualStyleConstants.FontUI.FontFamily, 14);

			this.gridView.RowHeight = Devart.Shell.ServiceManager.Images.Images.ImageSize.Height + 2;
			var visualService = Devart.Shell.ServiceManager.GetService<Devart.Shell.IVisualStyleService>();
			if (visualService != null)
			{
				OnDefaultStyleChanged(visualService);
				visualService.StyleChanged += new EventHandler(this.visualService_StyleChanged);
			}

			this.dataSource = new BindingList<ProgressItemViewModel>();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// activeTaskFont is the shared FontUIBold instance and is not owned here.
				this.activeSubTaskFont.Dispose();

				if (this.components != null)
				{
					this.components.Dispose();
					this.components = null;
				}

				// A new delegate removes the handler because delegates for the same target and
				// method compare equal. Without the removal, the service would keep calling into a
				// disposed control.
				var visualService = Devart.Shell.ServiceManager.TryGetService<Devart.Shell.IVisualStyleService>();
				if (visualService != null)
				{
					visualService.StyleChanged -= new EventHandler(this.visualService_StyleChanged);
				}
			}
			base.Dispose(disposing);
		}

		public string Title
		{
			get { return this.lbTitle.Text; }
			set { this.lbTitle.Text = value; }
		}

		public bool CancelEnabled
		{
			get { return this.btnCancel.Enabled; }
			set { this.btnCancel.Enabled = value; }
		}

		public IProgressControlPresenter Presenter
		{
			set
			{
				this.presenter = value;

				// Column field names are bound here, when a presenter is assigned.
				this.colImage.FieldName = ProgressItemViewModel.ImageProperty;
				this.colDescription.FieldName = ProgressItemViewModel.DescriptionProperty;
			}
		}

		public void SetOkVisible()
		{
			this.btnCancel.Visible = false;
			this.btnOk.Visible = true;
		}

		public void BeginUpdate()
		{
			// Handlers come off while the old rows are still reachable through the list.
			foreach (var item in this.dataSource)
			{
				item.PropertyChanged -= item_PropertyChanged;
			}
			this.dataSource.Clear();

			this.progressBar.Position = 0;
			this.progressBar.DataBindings.Clear();
		}

		public void EndUpdate()
		{
			foreach (var task in this.presenter.DataSource)
			{
				this.dataSource.Add(task);
				task.PropertyChanged += item_PropertyChanged;

				// Each Progress item is a separate row; gridView_RowCellStyle tells it apart from
				// the task row by type.
				this.dataSource.Add(task.Progress);
				task.Progress.PropertyChanged += item_PropertyChanged;
			}

			this.grid.DataSource = this.dataSource;

			this.UpdateHeight();
		}

		public void UpdateHeight()
		{
			if (IsDisposed)
			{
				return;
			}

			BaseViewInfo viewInfo = this.grid.MainView.GetViewInfo();
			if (viewInfo.IsNull)
			{
				return;
			}

			// Measures the full height in an area 1,000,000 pixels tall, then caps it at 80% of
			// the parent and shows the scrollbar. A 500-pixel parent caps the grid at 400.
			int height = viewInfo.CalcRealViewHeight(new Rectangle(0, 0, this.grid.Width,  1000000));
			if ((Parent != null) && (height > Parent.Height * 0.8))
			{
				height = (int)(Parent.Height * 0.8);
				this.gridView.VertScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;
			}
			else
			{
				this.gridView.VertScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;
			}
			this.grid.Height = height;
			this.gridView.LayoutChanged();
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);

			this.UpdateHeight();
		}

		private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// One handler serves task rows and progress rows; the Status and Position branches
			// cast the sender to TaskViewModel.
			if (e.PropertyName == TaskViewModel.StatusProperty)
			{
				TaskViewModel task = (TaskViewModel)sender;

				this.progressBar.Visible = false;

				// If the task row is off screen, scrolling restarts at the top and moves down a
				// row at a time. It stops when the row is visible or the last row is at the top.
				int index = this.dataSource.IndexOf(task);
				int row = this.gridView.GetRowHandle(index);
				if (this.gridView.IsRowVisible(row) != RowVisibleState.Visible)
				{
					this.gridView.TopRowIndex = 0;
				}

				while (this.gridView.IsRowVisible(row) != RowVisibleState.Visible && this.gridView.TopRowIndex != this.gridView.RowCount - 1)
				{
					this.gridView.TopRowIndex++;
					if (this.gridView.TopRowIndex == 0)
					{
						break;
					}
				}
			}

			if (e.PropertyName == TaskViewModel.PositionProperty)
			{
				TaskViewModel task = (TaskViewModel)sender;

				// At position 0 the bar is left unchanged, so it appears only once a task reports
				// progress.
				if (task.Position > 0)
				{
					this.progressBar.Visible = true;

					this.progressBar.Properties.Maximum = task.Maximum;
					this.progressBar.Properties.Minimum = task.Minimum;
					this.progressBar.Position = task.Position;
				}
			}

			// With RowAutoHeight, a changed description can change the row height.
			if (e.PropertyName == ProgressItemViewModel.DescriptionProperty)
			{
				UpdateHeight();
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.presenter.Cancel();
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			if (this.OkClick != null)
			{
				this.OkClick(this, EventArgs.Empty);
			}
			// Returns the buttons to the Cancel state that SetOkVisible replaced.
			this.btnOk.Visible = false;
			this.btnCancel.Visible = true;
		}

		private void gridView_RowCellStyle(object sender, RowCellStyleEventArgs e)
		{
			if (e.Column != this.colDescription)
			{
				return;
			}

			ProgressItemViewModel data = (ProgressItemViewModel)((System.Collections.IList)this.grid.DataSource)[this.gridView.GetDataSourceRowIndex(e.RowHandle)];
			TaskViewModel task = data as TaskViewModel;
			Font font = null;

			// A progress row takes its owner's status and the small font, while task rows use the
			// bold one. Pending rows get the disabled colour and Started rows the chosen font.
			if (task == null)
			{
				font = this.activeSubTaskFont;
				task = data.Owner;
			}
			else
			{
				font = this.activeTaskFont;
			}

			if (task.Status == TaskState.Pending)
			{
				e.Appearance.ForeColor = ServiceManager.VisualStyle.GetColor(SkinColors.ItemDisabledForeText);
			}
			else
			{
				if (task.Status == TaskState.Started)
				{
					e.Appearance.Font = font;
				}
			}
		}

		public event EventHandler OkClick;

		private void OnDefaultStyleChanged(Devart.Shell.IVisualStyleService visualStyleService)
		{
			this.tlpLayout.BackColor = visualStyleService.GetColor(Devart.Shell.SkinColors.Background);
			this.tlpLayout.ForeColor = visualStyleService.GetColor(Devart.Shell.SkinColors.ButtonText);
			// This colour shows as a thin frame around tlpLayout, which sits at (1, 1).
			this.BackColor = visualStyleService.GetColor(Devart.Shell.SkinColors.FormBorder);
		}

		private void visualService_StyleChanged(object sender, EventArgs e)
		{
			var visualStyleService = (Devart.Shell.IVisualStyleService)sender;
			this.OnDefaultStyleChanged(visualStyleService);
		}

		private void InitializeComponent()
		{
			this.repositoryItemPictureEdit = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
			this.repositoryItemMemoEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
			this.grid = new ProgressGridControl();
			this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colImage = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colDescription = new DevExpress.XtraGrid.Columns.GridColumn();
			this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
			this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
			this.btnOk = new DevExpress.XtraEditors.SimpleButton();
			this.lbTitle = new DevExpress.XtraEditors.LabelControl();
			this.progressBar = new DevExpress.XtraEditors.ProgressBarControl();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
			this.tlpLayout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.progressBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.progressBar.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// repositoryItemPictureEdit
			// 
			this.repositoryItemPictureEdit.Name = "repositoryItemPictureEdit";
			this.repositoryItemPictureEdit.NullText = " ";
			this.repositoryItemPictureEdit.PictureAlignment = System.Drawing.ContentAlignment.TopCenter;
			// 
			// repositoryItemMemoEdit
			// 
			this.repositoryItemMemoEdit.Name = "repositoryItemMemoEdit";
			// 
			// grid
			// 
			this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tlpLayout.SetColumnSpan(this.grid, 2);
			this.grid.Location = new System.Drawing.Point(16, 61);
			this.grid.MainView = this.gridView;
			this.grid.Margin = new System.Windows.Forms.Padding(0);
			this.grid.Name = "grid";
			this.grid.Size = new System.Drawing.Size(394, 127);
			this.grid.TabIndex = 2;
			this.grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
				this.gridView});
			// 
			// gridView
			// 
			this.gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
				this.colImage,
				this.colDescription});
			this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			this.gridView.GridControl = this.grid;
			this.gridView.Name = "gridView";
			this.gridView.OptionsBehavior.Editable = false;
			this.gridView.OptionsBehavior.ReadOnly = true;
			this.gridView.OptionsDetail.ShowDetailTabs = false;
			this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
			this.gridView.OptionsSelection.EnableAppearanceHideSelection = false;
			this.gridView.OptionsView.AnimationType = DevExpress.XtraGrid.Views.Base.GridAnimationType.NeverAnimate;
			this.gridView.OptionsView.RowAutoHeight = true;
			this.gridView.OptionsView.ShowColumnHeaders = false;
			this.gridView.OptionsView.ShowDetailButtons = false;
			this.gridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.gridView.OptionsView.ShowGroupPanel = false;
			this.gridView.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
			this.gridView.OptionsView.ShowIndicator = false;
			this.gridView.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
			this.gridView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.gridView_RowCellStyle);
			// 
			// colImage
			// 
			this.colImage.ColumnEdit = this.repositoryItemPictureEdit;
			this.colImage.MaxWidth = 24;
			this.colImage.MinWidth = 24;
			this.colImage.Name = "colImage";
			this.colImage.Visible = true;
			this.colImage.VisibleIndex = 0;
			this.colImage.Width = 24;
			// 
			// colDescription
			// 
			this.colDescription.ColumnEdit = this.repositoryItemMemoEdit;
			this.colDescription.Name = "colDescription";
			this.colDescription.Visible = true;
			this.colDescription.VisibleIndex = 1;
			this.colDescription.Width = 152;
			// 
			// tlpLayout
			// 
			this.tlpLayout.AutoSize = true;
			this.tlpLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpLayout.ColumnCount = 2;
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tlpLayout.Controls.Add(this.grid, 0, 2);
			this.tlpLayout.Controls.Add(this.btnCancel, 1, 5);
			this.tlpLayout.Controls.Add(this.btnOk, 1, 4);
			this.tlpLayout.Controls.Add(this.lbTitle, 0, 0);
			this.tlpLayout.Controls.Add(this.progressBar, 0, 0);
			this.tlpLayout.Location = new System.Drawing.Point(1, 1);
			this.tlpLayout.Margin = new System.Windows.Forms.Padding(1);
			this.tlpLayout.Name = "tlpLayout";
			this.tlpLayout.Padding = new System.Windows.Forms.Padding(16);
			this.tlpLayout.RowCount = 6;
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.Size = new System.Drawing.Size(426, 258);
			this.tlpLayout.TabIndex = 3;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.Location = new System.Drawing.Point(335, 219);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(0);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.Location = new System.Drawing.Point(335, 196);
			this.btnOk.Margin = new System.Windows.Forms.Padding(0);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 0;
			this.btnOk.Text = "OK";
			this.btnOk.Visible = false;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// lbTitle
			// 
			this.lbTitle.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.tlpLayout.SetColumnSpan(this.lbTitle, 2);
			this.lbTitle.Location = new System.Drawing.Point(213, 16);
			this.lbTitle.Margin = new System.Windows.Forms.Padding(0, 0, 0, 12);
			this.lbTitle.Name = "lbTitle";
			this.lbTitle.Size = new System.Drawing.Size(0, 13);
			this.lbTitle.TabIndex = 3;
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tlpLayout.SetColumnSpan(this.progressBar, 2);
			this.progressBar.Location = new System.Drawing.Point(16, 41);
			this.progressBar.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.progressBar.Name = "progressBar";
			this.progressBar.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.progressBar.Properties.Step = 1;
			this.progressBar.Size = new System.Drawing.Size(394, 4);
			this.progressBar.TabIndex = 5;
			this.progressBar.Visible = false;
			// 
			// ProgressControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.tlpLayout);
			this.Name = "ProgressControl";
			this.Size = new System.Drawing.Size(428, 260);
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
			this.tlpLayout.ResumeLayout(false);
			this.tlpLayout.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.progressBar.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.progressBar)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		/// <summary>
		/// Runs after InitializeComponent so resource strings replace the designer captions.
		/// </summary>
		private void InitializeStrings()
		{
			this.btnCancel.Text = UIRes.ProgressControl_btnCancel_Text;
			this.btnOk.Text = UIRes.ProgressControl_btnOk_Text;
		}
	}
}
