/*
 * A resizable dialog that lists version-control repositories from a view model and lets the user
 * add, edit or delete them. Assigning the view model binds the image list box, the read-only info
 * memo and the Edit and Delete enabled states to view-model properties. It also selects the first
 * repository when none is current. New and Edit call into the view model. Delete gathers every
 * selected item and passes them to a shell command looked up by name. Each of the three actions
 * repaints the list afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using GSh7ompThVUs5l9x7G;

namespace Devart.SytaTor.VersionControl
{
	public class RepositoryManagerForm : SizeableDialog
	{
		public RepositoryManagerForm(RepositoryManagerViewModel viewModel)
		{
			InitializeComponent();
			// Overwrites the designer captions with resource strings, so it has to run after
			// InitializeComponent has created the controls.
			InitializeResources();
      
			this.lbRepositoryInfo.Font = VisualStyleConstants.FontUIBold;

			LayoutInfo = LayoutInfo.Resize | LayoutInfo.Maximize;
			
			// Goes through the private setter, which wires up all the bindings, so the controls
			// must already exist at this point.
			ViewModel = viewModel;
		}

		public RepositoryManagerViewModel ViewModel
		{
			get { return _viewModel; }
			private set
			{
			  _viewModel = value;
				lbxRepositories.ImageList = ViewModel.ImageList;
				lbxRepositories.DataSource = ViewModel.RepositoryViewModels;
				lbxRepositories.DisplayMember = "FullName";
				lbxRepositories.ImageIndexMember = "ImageIndex";
				// With OnPropertyChanged, changing the selection in the list writes the chosen
				// item straight back to ViewModel.RepositoryViewModel, keeping the view model's
				// current repository in step with the list.
				lbxRepositories.DataBindings.Add(BindingHelper.Name(() => lbxRepositories.SelectedValue), ViewModel, BindingHelper.Name(() => ViewModel.RepositoryViewModel), false, DataSourceUpdateMode.OnPropertyChanged);
        edRepositoryInfo.DataBindings.Add(BindingHelper.Name(() => edRepositoryInfo.Text), ViewModel, BindingHelper.Name(() => ViewModel.RepositoryInfoString), false, DataSourceUpdateMode.OnPropertyChanged);
				// Edit and Delete are both bound to CanEditRepository, so they are enabled and
				// disabled together.
				btEdit.DataBindings.Add(BindingHelper.Name(() => btEdit.Enabled), ViewModel, BindingHelper.Name(() => ViewModel.CanEditRepository), false, DataSourceUpdateMode.OnPropertyChanged);

				btDelete.DataBindings.Add(BindingHelper.Name(() => btDelete.Enabled), ViewModel, BindingHelper.Name(() => ViewModel.CanEditRepository), false, DataSourceUpdateMode.OnPropertyChanged);
				
				// Supplies a default selection: with three repositories and none current, item 0
				// becomes current. With an empty list nothing is selected.
				if(ViewModel.RepositoryViewModel == null && ViewModel.RepositoryViewModels.Count > 0)
					ViewModel.RepositoryViewModel = ViewModel.RepositoryViewModels[0];
			}
		}

		protected override string HelpKeyword { get { return HelpTopics.RepositoryManagerFormName; } }
	  
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// KeyPreview is set, so the form sees Escape before the focused control does. Setting
			// DialogResult then closes the dialog as cancelled.
			if (e.KeyCode == Keys.Escape) 
				this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		private void DeleteRepository()
		{
			// The command is found by name and category. If it is not registered, Delete does
			// nothing.
			ICommand deleteRepositoryCommand = ServiceManager.Commands.FindCommand("DeleteRepository", "VersionControl");
			if(deleteRepositoryCommand != null)
			{
				// The list allows extended multi-selection, so every selected repository is
				// collected, not just the current one.
				var items = new List<IRepositoryInfo>(lbxRepositories.SelectedItems.Count);
				foreach (RepositoryViewModel item in lbxRepositories.SelectedItems)
				{
					items.Add(item.RepositoryInfo);
				}

				ServiceManager.Commands.InvokeCommand(deleteRepositoryCommand, items);
			}
		}

  	private void lbxRepositories_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
  	{
			// A negative index means the pointer is not over any item, so no tooltip is shown.
			int hotIndex = lbxRepositories.IndexFromPoint(e.ControlMousePosition);
			if (hotIndex < 0)
				return;

			var repository = (RepositoryViewModel)lbxRepositories.GetItem(hotIndex);
  		e.Info = new ToolTipControlInfo(repository, repository.RepositoryInfo.ToString()) {Title = repository.Name};
  	}

  	private void lbxRepositories_MouseDoubleClick(object sender, MouseEventArgs e)
  	{
			// Only opens the editor when Edit is enabled, which matches the bound
			// CanEditRepository state.
			if (btEdit.Enabled)
					btEdit_Click(this.btOk, null);
  	}

	  /// <summary>
	  /// Attached to the list box's KeyDown. It maps the keypad plus key to New, Delete to Delete
	  /// and Space to Edit.
	  /// </summary>
	  private void RepositoryManagerForm_KeyDown(object sender, KeyEventArgs e)
	  {
			if (e.KeyCode == Keys.Add)
			{
				btNew_Click(this.btNew, null);
			}
			else if(e.KeyCode == Keys.Delete)
			{
				btDelete_Click(this.btDelete, null);
			}
			else if(e.KeyCode == Keys.Space)
			{
				btEdit_Click(this.btEdit, null);
			}
	  }

  	private void btDelete_Click(object sender, EventArgs e)
		{
			DeleteRepository();
			// Repaints the list so that any changed names or icons show up.
			this.lbxRepositories.Refresh();
		}

		private void btEdit_Click(object sender, EventArgs e)
		{
			_viewModel.EditRepository();
			this.lbxRepositories.Refresh();
		}

		private void btNew_Click(object sender, EventArgs e)
		{
			_viewModel.NewRepository();
			this.lbxRepositories.Refresh();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.lbRepositories = new LabelControl();
			this.lbxRepositories = new ImageListBoxControl();
			this.toolTipController = new ToolTipController(this.components);
			this.gbProperties = new GroupControl();
			this.tlpProperties = new TableLayoutPanel();
			this.lbRepositoryInfo = new LabelControl();
			this.edRepositoryInfo = new MemoEdit();
			this.btNew = new SimpleButton();
			this.btEdit = new SimpleButton();
			this.btDelete = new SimpleButton();
			this.btOk = new SimpleButton();
			this.tlpMain = new TableLayoutPanel();
			this.tlpButtons = new TableLayoutPanel();
			((ISupportInitialize)(this.lbxRepositories)).BeginInit();
			((ISupportInitialize)(this.gbProperties)).BeginInit();
			this.gbProperties.SuspendLayout();
			this.tlpProperties.SuspendLayout();
			((ISupportInitialize)(this.edRepositoryInfo)).BeginInit();
			((ISupportInitialize)(this.edRepositoryInfo.Properties)).BeginInit();
			this.tlpMain.SuspendLayout();
			this.tlpButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// lbRepositories
			// 
			this.lbRepositories.Dock = DockStyle.Fill;
			this.lbRepositories.Location = new Point(8, 8);
			this.lbRepositories.Margin = new Padding(0);
			this.lbRepositories.Name = "lbRepositories";
			this.lbRepositories.Size = new Size(63, 13);
			this.lbRepositories.TabIndex = 0;
			this.lbRepositories.Text = "&Repositories:";
			// 
			// lbxRepositories
			// 
			this.lbxRepositories.Dock = DockStyle.Fill;
			this.lbxRepositories.HorizontalScrollbar = true;
			this.lbxRepositories.Location = new Point(8, 25);
			this.lbxRepositories.Margin = new Padding(0, 4, 0, 0);
			this.lbxRepositories.Name = "lbxRepositories";
			this.lbxRepositories.SelectionMode = SelectionMode.MultiExtended;
			this.lbxRepositories.Size = new Size(366, 140);
			this.lbxRepositories.TabIndex = 1;
			this.lbxRepositories.ToolTipController = this.toolTipController;
			this.lbxRepositories.KeyDown += new KeyEventHandler(this.RepositoryManagerForm_KeyDown);
			this.lbxRepositories.MouseDoubleClick += new MouseEventHandler(this.lbxRepositories_MouseDoubleClick);
			// 
			// toolTipController
			// 
			this.toolTipController.GetActiveObjectInfo += new ToolTipControllerGetActiveObjectInfoEventHandler(this.lbxRepositories_GetActiveObjectInfo);
			// 
			// gbProperties
			// 
			this.gbProperties.Controls.Add(this.tlpProperties);
			this.gbProperties.Dock = DockStyle.Fill;
			this.gbProperties.Location = new Point(8, 173);
			this.gbProperties.Margin = new Padding(0, 8, 0, 0);
			this.gbProperties.Name = "gbProperties";
			this.gbProperties.Padding = new Padding(8);
			this.gbProperties.ShowCaption = false;
			this.gbProperties.Size = new Size(366, 80);
			this.gbProperties.TabIndex = 2;
			// 
			// tlpProperties
			// 
			this.tlpProperties.ColumnCount = 1;
			this.tlpProperties.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tlpProperties.Controls.Add(this.lbRepositoryInfo, 0, 0);
			this.tlpProperties.Controls.Add(this.edRepositoryInfo, 0, 1);
			this.tlpProperties.Dock = DockStyle.Fill;
			this.tlpProperties.Location = new Point(10, 10);
			this.tlpProperties.Margin = new Padding(0);
			this.tlpProperties.Name = "tlpProperties";
			this.tlpProperties.RowCount = 2;
			this.tlpProperties.RowStyles.Add(new RowStyle());
			this.tlpProperties.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tlpProperties.Size = new Size(346, 60);
			this.tlpProperties.TabIndex = 0;
			// 
			// lbRepositoryInfo
			// 
			this.lbRepositoryInfo.Dock = DockStyle.Fill;
			this.lbRepositoryInfo.Location = new Point(0, 0);
			this.lbRepositoryInfo.Margin = new Padding(0);
			this.lbRepositoryInfo.Name = "lbRepositoryInfo";
			this.lbRepositoryInfo.Size = new Size(75, 13);
			this.lbRepositoryInfo.TabIndex = 0;
			this.lbRepositoryInfo.Text = "Repository Info";
			// 
			// edRepositoryInfo
			// 
			this.edRepositoryInfo.Dock = DockStyle.Fill;
			this.edRepositoryInfo.Location = new Point(0, 17);
			this.edRepositoryInfo.Margin = new Padding(0, 4, 0, 0);
			this.edRepositoryInfo.Name = "edRepositoryInfo";
			this.edRepositoryInfo.Properties.BorderStyle = BorderStyles.NoBorder;
			this.edRepositoryInfo.Properties.ReadOnly = true;
			this.edRepositoryInfo.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.edRepositoryInfo.Size = new Size(346, 43);
			this.edRepositoryInfo.TabIndex = 1;
			this.edRepositoryInfo.UseOptimizedRendering = true;
			// 
			// btNew
			// 
			this.btNew.Dock = DockStyle.Fill;
			this.btNew.Location = new Point(0, 4);
			this.btNew.Margin = new Padding(0, 4, 0, 0);
			this.btNew.Name = "btNew";
			this.btNew.Size = new Size(75, 23);
			this.btNew.TabIndex = 0;
			this.btNew.Text = "&New";
			this.btNew.Click += new EventHandler(this.btNew_Click);
			// 
			// btEdit
			// 
			this.btEdit.Dock = DockStyle.Fill;
			this.btEdit.Enabled = false;
			this.btEdit.Location = new Point(0, 31);
			this.btEdit.Margin = new Padding(0, 4, 0, 0);
			this.btEdit.Name = "btEdit";
			this.btEdit.Size = new Size(75, 23);
			this.btEdit.TabIndex = 1;
			this.btEdit.Text = "&Edit";
			this.btEdit.Click += new EventHandler(this.btEdit_Click);
			// 
			// btDelete
			// 
			this.btDelete.Dock = DockStyle.Fill;
			this.btDelete.Enabled = false;
			this.btDelete.Location = new Point(0, 58);
			this.btDelete.Margin = new Padding(0, 4, 0, 0);
			this.btDelete.Name = "btDelete";
			this.btDelete.Size = new Size(75, 23);
			this.btDelete.TabIndex = 2;
			this.btDelete.Text = "&Delete";
			this.btDelete.Click += new EventHandler(this.btDelete_Click);
			// 
			// btOk
			// 
			this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOk.Dock = DockStyle.Fill;
			this.btOk.Location = new Point(0, 209);
			this.btOk.Margin = new Padding(0, 4, 0, 0);
			this.btOk.Name = "btOk";
			this.btOk.Size = new Size(75, 23);
			this.btOk.TabIndex = 3;
			this.btOk.Text = "OK";
			// 
			// tlpMain
			// 
			this.tlpMain.ColumnCount = 2;
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 87F));
			this.tlpMain.Controls.Add(this.lbRepositories, 0, 0);
			this.tlpMain.Controls.Add(this.lbxRepositories, 0, 1);
			this.tlpMain.Controls.Add(this.gbProperties, 0, 2);
			this.tlpMain.Controls.Add(this.tlpButtons, 1, 1);
			this.tlpMain.Dock = DockStyle.Fill;
			this.tlpMain.Location = new Point(0, 0);
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.Padding = new Padding(8);
			this.tlpMain.RowCount = 3;
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tlpMain.RowStyles.Add(new RowStyle());
			this.tlpMain.Size = new Size(469, 261);
			this.tlpMain.TabIndex = 0;
			// 
			// tlpButtons
			// 
			this.tlpButtons.ColumnCount = 1;
			this.tlpButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tlpButtons.Controls.Add(this.btNew, 0, 0);
			this.tlpButtons.Controls.Add(this.btEdit, 0, 1);
			this.tlpButtons.Controls.Add(this.btDelete, 0, 2);
			this.tlpButtons.Controls.Add(this.btOk, 0, 4);
			this.tlpButtons.Dock = DockStyle.Fill;
			this.tlpButtons.Location = new Point(386, 21);
			this.tlpButtons.Margin = new Padding(12, 0, 0, 0);
			this.tlpButtons.Name = "tlpButtons";
			this.tlpButtons.RowCount = 5;
			this.tlpMain.SetRowSpan(this.tlpButtons, 2);
			this.tlpButtons.RowStyles.Add(new RowStyle(SizeType.Absolute, 27F));
			this.tlpButtons.RowStyles.Add(new RowStyle(SizeType.Absolute, 27F));
			this.tlpButtons.RowStyles.Add(new RowStyle(SizeType.Absolute, 27F));
			this.tlpButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tlpButtons.RowStyles.Add(new RowStyle(SizeType.Absolute, 27F));
			this.tlpButtons.Size = new Size(75, 232);
			this.tlpButtons.TabIndex = 3;
			// 
			// RepositoryManagerForm
			// 
			this.AcceptButton = this.btOk;
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new Size(469, 261);
			this.Controls.Add(this.tlpMain);
			this.HelpButton = true;
			this.KeyPreview = true;
			this.MinimumSize = new Size(400, 250);
			this.Name = "RepositoryManagerForm";
			this.Text = "Repository Manager";
			((ISupportInitialize)(this.lbxRepositories)).EndInit();
			((ISupportInitialize)(this.gbProperties)).EndInit();
			this.gbProperties.ResumeLayout(false);
			this.tlpProperties.ResumeLayout(false);
			this.tlpProperties.PerformLayout();
			((ISupportInitialize)(this.edRepositoryInfo.Properties)).EndInit();
			((ISupportInitialize)(this.edRepositoryInfo)).EndInit();
			this.tlpMain.ResumeLayout(false);
			this.tlpMain.PerformLayout();
			this.tlpButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void InitializeResources()
		{
			this.lbRepositories.Text = VersionControlRes.RepositoryManagerForm_lbRepositories_Text;
			this.lbRepositoryInfo.Text = VersionControlRes.RepositoryManagerForm_lbRepositoryInfo_Text;
			this.btNew.Text = VersionControlRes.RepositoryManagerForm_btNew_Text;
			this.btEdit.Text = VersionControlRes.RepositoryManagerForm_btEdit_Text;
			this.btDelete.Text = VersionControlRes.RepositoryManagerForm_btDelete_Text;
			this.btOk.Text = VersionControlRes.RepositoryManagerForm_btOk_Text;
			this.Text = VersionControlRes.RepositoryManagerForm_this_Text;
		}

  	#region Fields
  	/// <summary>
  	/// Set once through the ViewModel setter in the constructor. The button handlers read it
  	/// directly.
  	/// </summary>
  	private RepositoryManagerViewModel _viewModel;
  	private IContainer components;
  	private LabelControl lbRepositories;
  	private ImageListBoxControl lbxRepositories;
  	private GroupControl gbProperties;
  	private LabelControl lbRepositoryInfo;
  	private MemoEdit edRepositoryInfo;
  	private SimpleButton btNew;
  	private SimpleButton btEdit;
  	private SimpleButton btDelete;
  	private SimpleButton btOk;
  	private ToolTipController toolTipController;
  	private TableLayoutPanel tlpMain;
  	private TableLayoutPanel tlpButtons;
  	private TableLayoutPanel tlpProperties;
  	#endregion
  }
}
