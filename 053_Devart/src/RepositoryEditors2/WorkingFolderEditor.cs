/*
 * A WinForms control that collects a working folder path and a repository name and connects both
 * editors to a view model provider through bindings. The constructor builds the layout and
 * replaces the designer label texts with resource strings. It then creates the provider, passing
 * itself, and binds each editor's Text and ErrorText to the folder and name view models, so
 * validation messages show on the editors. Pressing the folder editor's button hands folder
 * selection and naming to the provider.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using DevExpress.Utils;
using DatabaseFolderViewModel = Devart.SytaTor.VersionControl.ViewModels.RepositoryDatabaseFolderViewModel;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.SytaTor.VersionControl;
using ConnectionTesting;
using Nw43kaEU4kxEth0OvB;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;

namespace RepositoryEditors2
{
	internal class WorkingFolderEditor : ScalableControl, IViewModelHolder
	{
		private System.Windows.Forms.TableLayoutPanel tlpDatabaseFolderAndName;
		private DevExpress.XtraEditors.LabelControl lbDatabaseFolder;
		private DevExpress.XtraEditors.ButtonEdit edDatabaseFolder;
		private DevExpress.XtraEditors.LabelControl lbRepositoryName;
		private DevExpress.XtraEditors.TextEdit edRepositoryName;
		private DevExpress.XtraEditors.LabelControl lbDatabaseFolderExample;
		private DevExpress.XtraEditors.LabelControl lbDescription;
		private WorkingFolderViewModelProvider viewModel;

		public WorkingFolderEditor()
		{
			InitializeComponent();
			// Runs after InitializeComponent because it overwrites the hard-coded label texts set
			// there; in the reverse order the designer strings would stay.
			InitializeResources();
			viewModel = new WorkingFolderViewModelProvider(this);

			// The bindings read the provider's child view models, so they must come after the
			// provider is created.
			BindingHelper.Bind<ButtonEdit, DatabaseFolderViewModel, string>(edDatabaseFolder, c => c.Text,
                viewModel.DatabaseFolderViewModel, m => m.Folder);
			BindingHelper.Bind<ButtonEdit, DatabaseFolderViewModel, string>(edDatabaseFolder, c => c.ErrorText,
                viewModel.DatabaseFolderViewModel, m => m.FolderErrorText);
            BindingHelper.Bind<TextEdit, RepositoryNameViewModel, string>(edRepositoryName, c => c.Text,
                viewModel.NameViewModel, m => m.Name);
			BindingHelper.Bind<TextEdit, RepositoryNameViewModel, string>(edRepositoryName, c => c.ErrorText,
                viewModel.NameViewModel, m => m.NameErrorText);
		}

        /// <summary>
        /// Exposes the provider to IViewModelHolder callers through its ConnectionViewModelBase
        /// type.
        /// </summary>
        public ConnectionViewModelBase ViewModel
        {
            get { return viewModel; }
        }

		private void InitializeComponent()
		{
			this.lbDescription = new DevExpress.XtraEditors.LabelControl();
			this.tlpDatabaseFolderAndName = new System.Windows.Forms.TableLayoutPanel();
			this.lbDatabaseFolder = new DevExpress.XtraEditors.LabelControl();
			this.edDatabaseFolder = new DevExpress.XtraEditors.ButtonEdit();
			this.lbRepositoryName = new DevExpress.XtraEditors.LabelControl();
			this.edRepositoryName = new DevExpress.XtraEditors.TextEdit();
			this.lbDatabaseFolderExample = new DevExpress.XtraEditors.LabelControl();
			this.tlpDatabaseFolderAndName.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lbDescription
			// 
			this.lbDescription.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
			this.lbDescription.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			this.lbDescription.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			this.lbDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lbDescription.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbDescription.Location = new System.Drawing.Point(0, 0);
			this.lbDescription.Margin = new System.Windows.Forms.Padding(0);
			this.lbDescription.Name = "lbDescription";
			this.lbDescription.Padding = new System.Windows.Forms.Padding(4, 4, 4, 0);
			this.lbDescription.Size = new System.Drawing.Size(387, 189);
			this.lbDescription.TabIndex = 100;
			this.lbDescription.Text = "A working folder contains SQL scripts files that represent your database. It allows you to script database changes to a database folder. After saving changes the database working folder can be source-controlled with your version control system in the same way you version-control other files.";
			// 
			// tlpDatabaseFolderAndName
			// 
			this.tlpDatabaseFolderAndName.AutoSize = true;
			this.tlpDatabaseFolderAndName.ColumnCount = 2;
			this.tlpDatabaseFolderAndName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpDatabaseFolderAndName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpDatabaseFolderAndName.Controls.Add(this.lbDatabaseFolder, 0, 0);
			this.tlpDatabaseFolderAndName.Controls.Add(this.edDatabaseFolder, 0, 1);
			this.tlpDatabaseFolderAndName.Controls.Add(this.lbRepositoryName, 0, 2);
			this.tlpDatabaseFolderAndName.Controls.Add(this.edRepositoryName, 0, 3);
			this.tlpDatabaseFolderAndName.Controls.Add(this.lbDatabaseFolderExample, 1, 0);
			this.tlpDatabaseFolderAndName.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.tlpDatabaseFolderAndName.Location = new System.Drawing.Point(0, 189);
			this.tlpDatabaseFolderAndName.Margin = new System.Windows.Forms.Padding(0);
			this.tlpDatabaseFolderAndName.Name = "tlpDatabaseFolderAndName";
			this.tlpDatabaseFolderAndName.RowCount = 5;
			this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpDatabaseFolderAndName.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpDatabaseFolderAndName.Size = new System.Drawing.Size(387, 94);
			this.tlpDatabaseFolderAndName.TabIndex = 7;
			// 
			// lbDatabaseFolder
			// 
			this.lbDatabaseFolder.Location = new System.Drawing.Point(0, 8);
			this.lbDatabaseFolder.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.lbDatabaseFolder.Name = "lbDatabaseFolder";
			this.lbDatabaseFolder.Size = new System.Drawing.Size(81, 13);
			this.lbDatabaseFolder.TabIndex = 0;
			this.lbDatabaseFolder.Text = "Database &folder:";
			// 
			// edDatabaseFolder
			// 
			this.tlpDatabaseFolderAndName.SetColumnSpan(this.edDatabaseFolder, 2);
			this.edDatabaseFolder.Dock = System.Windows.Forms.DockStyle.Fill;
			this.edDatabaseFolder.Location = new System.Drawing.Point(0, 25);
			this.edDatabaseFolder.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.edDatabaseFolder.Name = "edDatabaseFolder";
			this.edDatabaseFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton()});
			this.edDatabaseFolder.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.DatabaseFolderEdit_ButtonClick);
			this.edDatabaseFolder.Size = new System.Drawing.Size(387, 20);
			this.edDatabaseFolder.TabIndex = 2;
			// 
			// lbRepositoryName
			// 
			this.lbRepositoryName.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
			this.tlpDatabaseFolderAndName.SetColumnSpan(this.lbRepositoryName, 2);
			this.lbRepositoryName.Location = new System.Drawing.Point(0, 55);
			this.lbRepositoryName.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.lbRepositoryName.Name = "lbRepositoryName";
			this.lbRepositoryName.Size = new System.Drawing.Size(85, 13);
			this.lbRepositoryName.TabIndex = 3;
			this.lbRepositoryName.Text = "Repository &name:";
			// 
			// edRepositoryName
			// 
			this.tlpDatabaseFolderAndName.SetColumnSpan(this.edRepositoryName, 2);
			this.edRepositoryName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.edRepositoryName.Location = new System.Drawing.Point(0, 72);
			this.edRepositoryName.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.edRepositoryName.Name = "edRepositoryName";
			this.edRepositoryName.Size = new System.Drawing.Size(387, 20);
			this.edRepositoryName.TabIndex = 4;
			// 
			// lbDatabaseFolderExample
			// 
			this.lbDatabaseFolderExample.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
			this.lbDatabaseFolderExample.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			this.lbDatabaseFolderExample.Enabled = false;
			this.lbDatabaseFolderExample.Location = new System.Drawing.Point(85, 8);
			this.lbDatabaseFolderExample.Margin = new System.Windows.Forms.Padding(4, 8, 0, 0);
			this.lbDatabaseFolderExample.Name = "lbDatabaseFolderExample";
			this.lbDatabaseFolderExample.Size = new System.Drawing.Size(106, 13);
			this.lbDatabaseFolderExample.TabIndex = 1;
			this.lbDatabaseFolderExample.Text = "(e.g. D:/MyDatabase)";
			// 
			// WorkingFolderEditor
			// 
			this.Controls.Add(this.lbDescription);
			this.Controls.Add(this.tlpDatabaseFolderAndName);
			this.Name = "RepositoryEditorWorkingFolder";
			this.Size = new System.Drawing.Size(387, 283);
			this.tlpDatabaseFolderAndName.ResumeLayout(false);
			this.tlpDatabaseFolderAndName.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edDatabaseFolder)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void InitializeResources()
		{
			lbDatabaseFolder.Text = VersionControlRes.RepositoryEditorWorkingFolder_lbDatabaseFolder_Text;
			lbRepositoryName.Text = VersionControlRes.RepositoryEditorWorkingFolder_lbRepositoryName_Text;
			lbDatabaseFolderExample.Text = VersionControlRes.RepositoryEditorWorkingFolder_lbDatabaseFolderExample_Text;
			lbDescription.Text = VersionControlRes.RepositoryEditorWorkingFolder_lbDescription_Text;
		}

		/// <summary>
		/// Handles a click on any button of the folder editor, and only one button is added to it.
		/// </summary>
		private void DatabaseFolderEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
            viewModel.SelectDatabaseFolderAndSetName();
		}
	}
}
