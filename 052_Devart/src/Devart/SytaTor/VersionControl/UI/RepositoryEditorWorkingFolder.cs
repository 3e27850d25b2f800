/*
 * A WinForms control where the user enters a working folder path and a repository name, with both
 * editors bound to a view model that the constructor creates. The text and error text of each
 * editor are bound to objects returned by the view model's WorkingFolder() and RepositoryName().
 * Both editors are enabled only while the view model's IsNotModifyingExistingLink is true. The
 * folder editor's button forwards to the view model's SelectFolder.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


using Devart.Shell;
using Devart.Shell.UI;
using Devart.Shell.Controls;
using Devart.Shell.Common;

using Devart.SytaTor.VersionControl;


namespace Devart.SytaTor.VersionControl.UI
{
	class RepositoryEditorWorkingFolder : ScalableControl, IWindowComponent2
	{
		#region Private Fields
		private TableLayoutPanel tlpDatabaseFolderAndName;
		private DevExpress.XtraEditors.LabelControl lbDatabaseFolder;
		private DevExpress.XtraEditors.ButtonEdit edWorkingFolder;
		private DevExpress.XtraEditors.LabelControl lbRepositoryName;
		private DevExpress.XtraEditors.TextEdit edRepositoryName;
		private DevExpress.XtraEditors.LabelControl lbDatabaseFolderExample;
		private DevExpress.XtraEditors.LabelControl lbDescription;
		private RepositoryEditorWorkingFolderViewModel _repositoryEditorWorkingFolderViewModel;
		#endregion

		#region Public Constructors
		public RepositoryEditorWorkingFolder()
		{
			// InitializeComponent must run first because it creates the labels UpdateStrings
			// writes to, and the editors the bindings below attach to.
			InitializeComponent();
			// Resource strings replace the designer's literal label texts.
			UpdateStrings();
			// The view model is created before any binding, since every binding reads it or an
			// object it returns.
			RepositoryEditorWorkingFolderViewModel = new RepositoryEditorWorkingFolderViewModel(this);
			
			// OnPropertyChanged pushes each change of the editor's Text into the source at once,
			// instead of waiting for validation.
			edWorkingFolder.DataBindings.Add("Text", RepositoryEditorWorkingFolderViewModel.WorkingFolder(), "Folder", false, DataSourceUpdateMode.OnPropertyChanged);
			edWorkingFolder.DataBindings.Add("ErrorText", RepositoryEditorWorkingFolderViewModel.WorkingFolder(), "FolderErrorText", false, DataSourceUpdateMode.OnPropertyChanged);
			// Both editors share this one flag, so they are locked or unlocked together.
			edWorkingFolder.DataBindings.Add("Enabled", RepositoryEditorWorkingFolderViewModel, "IsNotModifyingExistingLink", false, DataSourceUpdateMode.OnPropertyChanged);

			edRepositoryName.DataBindings.Add("Text", RepositoryEditorWorkingFolderViewModel.RepositoryName(), "Name", false, DataSourceUpdateMode.OnPropertyChanged);
			edRepositoryName.DataBindings.Add("ErrorText", RepositoryEditorWorkingFolderViewModel.RepositoryName(), "NameErrorText", false, DataSourceUpdateMode.OnPropertyChanged);
			edRepositoryName.DataBindings.Add("Enabled", RepositoryEditorWorkingFolderViewModel, "IsNotModifyingExistingLink", false, DataSourceUpdateMode.OnPropertyChanged);
		}

		#endregion

		#region Public Properties
		/// <summary>
		/// Read-only public access; the view model is fixed for the control's lifetime.
		/// </summary>
		public RepositoryEditorWorkingFolderViewModel ViewModel { get { return RepositoryEditorWorkingFolderViewModel; } }

		#endregion //Public Properties

		#region Private Properties
		private RepositoryEditorWorkingFolderViewModel RepositoryEditorWorkingFolderViewModel
		{
			get { return _repositoryEditorWorkingFolderViewModel; }
			set { _repositoryEditorWorkingFolderViewModel = value; }
		}
		#endregion //Private Properties

		/// <summary>
		/// Layout is a two-column table docked at the bottom, under a description label that fills
		/// the rest of the control. Row 0 holds the folder label and its example, and the folder
		/// editor, name label and name editor follow in rows 1 to 3, spanning both columns.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryEditorWorkingFolder));
			lbDescription = new DevExpress.XtraEditors.LabelControl();
			tlpDatabaseFolderAndName = new TableLayoutPanel();
			lbDatabaseFolder = new DevExpress.XtraEditors.LabelControl();
			edWorkingFolder = new DevExpress.XtraEditors.ButtonEdit();
			lbRepositoryName = new DevExpress.XtraEditors.LabelControl();
			edRepositoryName = new DevExpress.XtraEditors.TextEdit();
			lbDatabaseFolderExample = new DevExpress.XtraEditors.LabelControl();
			tlpDatabaseFolderAndName.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)edWorkingFolder).BeginInit();
			((System.ComponentModel.ISupportInitialize)edWorkingFolder.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)edRepositoryName).BeginInit();
			((System.ComponentModel.ISupportInitialize)edRepositoryName.Properties).BeginInit();
			SuspendLayout();
			// 
			// lbDescription
			// 
			lbDescription.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
			lbDescription.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			lbDescription.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			lbDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			lbDescription.Dock = DockStyle.Fill;
			lbDescription.Location = new Point(0, 0);
			lbDescription.Margin = new Padding(0);
			lbDescription.Name = "lbDescription";
			lbDescription.Padding = new Padding(4, 4, 4, 0);
			lbDescription.Size = new Size(387, 189);
			lbDescription.TabIndex = 100;
			lbDescription.Text = "A working folder contains SQL scripts files that represent your database. It allows you to script database changes to a database folder. After saving changes the database working folder can be source-controlled with your version control system in the same way you version-control other files.";
			// 
			// tlpDatabaseFolderAndName
			// 
			tlpDatabaseFolderAndName.AutoSize = true;
			tlpDatabaseFolderAndName.ColumnCount = 2;
			tlpDatabaseFolderAndName.ColumnStyles.Add(new ColumnStyle());
			tlpDatabaseFolderAndName.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tlpDatabaseFolderAndName.Controls.Add(lbDatabaseFolder, 0, 0);
			tlpDatabaseFolderAndName.Controls.Add(edWorkingFolder, 0, 1);
			tlpDatabaseFolderAndName.Controls.Add(lbRepositoryName, 0, 2);
			tlpDatabaseFolderAndName.Controls.Add(edRepositoryName, 0, 3);
			tlpDatabaseFolderAndName.Controls.Add(lbDatabaseFolderExample, 1, 0);
			tlpDatabaseFolderAndName.Dock = DockStyle.Bottom;
			tlpDatabaseFolderAndName.Location = new Point(0, 189);
			tlpDatabaseFolderAndName.Margin = new Padding(0);
			tlpDatabaseFolderAndName.Name = "tlpDatabaseFolderAndName";
			tlpDatabaseFolderAndName.RowCount = 5;
			tlpDatabaseFolderAndName.RowStyles.Add(new RowStyle());
			tlpDatabaseFolderAndName.RowStyles.Add(new RowStyle());
			tlpDatabaseFolderAndName.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tlpDatabaseFolderAndName.RowStyles.Add(new RowStyle());
			tlpDatabaseFolderAndName.RowStyles.Add(new RowStyle());
			tlpDatabaseFolderAndName.Size = new Size(387, 94);
			tlpDatabaseFolderAndName.TabIndex = 7;
			// 
			// lbDatabaseFolder
			// 
			lbDatabaseFolder.Location = new Point(0, 8);
			lbDatabaseFolder.Margin = new Padding(0, 8, 0, 0);
			lbDatabaseFolder.Name = "lbDatabaseFolder";
			lbDatabaseFolder.Size = new Size(81, 13);
			lbDatabaseFolder.TabIndex = 0;
			lbDatabaseFolder.Text = "Database &folder:";
			// 
			// edWorkingFolder
			// 
			tlpDatabaseFolderAndName.SetColumnSpan(edWorkingFolder, 2);
			edWorkingFolder.Dock = DockStyle.Fill;
			edWorkingFolder.Location = new Point(0, 25);
			edWorkingFolder.Margin = new Padding(0, 4, 0, 0);
			edWorkingFolder.Name = "edDatabaseFolder";
			edWorkingFolder.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton()});
			edWorkingFolder.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(siSelectWorkingFolder_Click);
			edWorkingFolder.Size = new Size(387, 20);
			edWorkingFolder.TabIndex = 2;
			// 
			// lbRepositoryName
			// 
			lbRepositoryName.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
			tlpDatabaseFolderAndName.SetColumnSpan(lbRepositoryName, 2);
			lbRepositoryName.Location = new Point(0, 55);
			lbRepositoryName.Margin = new Padding(0, 8, 0, 0);
			lbRepositoryName.Name = "lbRepositoryName";
			lbRepositoryName.Size = new Size(85, 13);
			lbRepositoryName.TabIndex = 3;
			lbRepositoryName.Text = "Repository &name:";
			// 
			// edRepositoryName
			// 
			tlpDatabaseFolderAndName.SetColumnSpan(edRepositoryName, 2);
			edRepositoryName.Dock = DockStyle.Fill;
			edRepositoryName.Location = new Point(0, 72);
			edRepositoryName.Margin = new Padding(0, 4, 0, 0);
			edRepositoryName.Name = "edRepositoryName";
			edRepositoryName.Size = new Size(387, 20);
			edRepositoryName.TabIndex = 4;
			// 
			// lbDatabaseFolderExample
			// 
			lbDatabaseFolderExample.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
			lbDatabaseFolderExample.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			lbDatabaseFolderExample.Enabled = false;
			lbDatabaseFolderExample.Location = new Point(85, 8);
			lbDatabaseFolderExample.Margin = new Padding(4, 8, 0, 0);
			lbDatabaseFolderExample.Name = "lbDatabaseFolderExample";
			lbDatabaseFolderExample.Size = new Size(106, 13);
			lbDatabaseFolderExample.TabIndex = 1;
			lbDatabaseFolderExample.Text = "(e.g. D:/MyDatabase)";
			// 
			// RepositoryEditorWorkingFolder
			// 
			Controls.Add(lbDescription);
			Controls.Add(tlpDatabaseFolderAndName);
			Name = "RepositoryEditorWorkingFolder";
			Size = new Size(387, 283);
			tlpDatabaseFolderAndName.ResumeLayout(false);
			tlpDatabaseFolderAndName.PerformLayout();
			((System.ComponentModel.ISupportInitialize)edWorkingFolder.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)edWorkingFolder).EndInit();
			((System.ComponentModel.ISupportInitialize)edRepositoryName.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)edRepositoryName).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		private void UpdateStrings()
		{
			lbDatabaseFolder.Text = VersionControlRes.RepositoryEditorWorkingFolder_lbDatabaseFolder_Text;
			lbRepositoryName.Text = VersionControlRes.RepositoryEditorWorkingFolder_lbRepositoryName_Text;
			lbDatabaseFolderExample.Text = VersionControlRes.RepositoryEditorWorkingFolder_lbDatabaseFolderExample_Text;
			lbDescription.Text = VersionControlRes.RepositoryEditorWorkingFolder_lbDescription_Text;
		}

		#region Private Methods

		/// <summary>
		/// Only one editor button is added, so the handler does not check which button was pressed.
		/// </summary>
		private void siSelectWorkingFolder_Click(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			RepositoryEditorWorkingFolderViewModel.SelectFolder();
		}

		#endregion //Private Methods
	}
}
