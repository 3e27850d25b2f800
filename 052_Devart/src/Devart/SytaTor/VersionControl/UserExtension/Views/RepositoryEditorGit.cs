/*
 * A user control for editing a Git repository link. It offers a folder editor with a browse button
 * and a name editor, both data-bound to a view model created in the constructor. Picking a folder
 * in the dialog writes the path to the view model.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor.VersionControl.UserExtension.ViewModels;
using Devart.SytaTor.Utils.Controls;
using Devart.Shell.Controls;

namespace Devart.SytaTor.VersionControl.UserExtension.Views
{
	internal class RepositoryEditorGit : ScalableControl, IViewForViewModel
	{
		private RepositoryEditorGitViewModel viewModel;
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.LabelControl lbRemote;
		private System.Windows.Forms.TableLayoutPanel tlpMain;
		private DevExpress.XtraEditors.TextEdit edRepositoryName;
		private DevExpress.XtraEditors.LabelControl lbRepName;
		private DevExpress.XtraEditors.ButtonEdit edLocal;

		public RepositoryEditorGit(Devart.Shell.IIocContainer container)
		{
			InitializeComponent();
			// This must run after InitializeComponent, because the labels are created there. It
			// replaces their designer captions with resource strings.
			InitializeTextPropertie();

			// The view model receives this control as its view.
			viewModel = new RepositoryEditorGitViewModel(container, this);
			// OnPropertyChanged pushes each edit into the view model at once, not on validation.
			edRepositoryName.DataBindings.Add("Text", viewModel.Link, "Name", false, DataSourceUpdateMode.OnPropertyChanged);
			edRepositoryName.DataBindings.Add("ErrorText", viewModel.Link, "NameErrorText", false, DataSourceUpdateMode.OnPropertyChanged);
			// The name editor is disabled unless the view model reports that no existing link is
			// being modified.
			edRepositoryName.DataBindings.Add("Enabled", viewModel, "IsNotModifyingExistingLink", false, DataSourceUpdateMode.OnPropertyChanged);
			edLocal.DataBindings.Add("Text", viewModel, "LocalFolder", false, DataSourceUpdateMode.OnPropertyChanged);
			edLocal.DataBindings.Add("ErrorText", viewModel, "ErrorText", false, DataSourceUpdateMode.OnPropertyChanged);
		}

		public IViewModel ViewModel => viewModel;

		private void OnLocalRepositoryFolderButtonClick(object sender, EventArgs e)
		{
			var fdb = new FolderBrowserDialogExtended();
			if (fdb.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
			{
				// LocalFolder is the view model property that the constructor binds to edLocal's
				// Text.
				viewModel.LocalFolder = fdb.DirectoryPath;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lbRemote = new DevExpress.XtraEditors.LabelControl();
			this.edRepositoryName = new DevExpress.XtraEditors.TextEdit();
			this.lbRepName = new DevExpress.XtraEditors.LabelControl();
			this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
			this.edLocal = new DevExpress.XtraEditors.ButtonEdit();
			((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).BeginInit();
			this.tlpMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edLocal)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edLocal.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lbRemote
			// 
			this.lbRemote.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbRemote.Location = new System.Drawing.Point(0, 0);
			this.lbRemote.Margin = new System.Windows.Forms.Padding(0);
			this.lbRemote.Name = "lbRemote";
			this.lbRemote.Size = new System.Drawing.Size(400, 13);
			this.lbRemote.Text = "Repository &folder";
			// 
			// edRepositoryName
			// 
			this.edRepositoryName.Dock = System.Windows.Forms.DockStyle.Top;
			this.edRepositoryName.Location = new System.Drawing.Point(0, 550);
			this.edRepositoryName.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.edRepositoryName.Name = "edRepositoryName";
			this.edRepositoryName.Size = new System.Drawing.Size(400, 20);
			this.edRepositoryName.TabIndex = 1;
			// 
			// lbRepName
			// 
			this.lbRepName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbRepName.Location = new System.Drawing.Point(0, 533);
			this.lbRepName.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.lbRepName.Name = "lbRepName";
			this.lbRepName.Size = new System.Drawing.Size(400, 13);
			this.lbRepName.Text = "Repository &name:";
			// 
			// tlpMain
			// 
			this.tlpMain.AutoSize = true;
			this.tlpMain.ColumnCount = 1;
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpMain.Controls.Add(this.lbRemote, 0, 0);
			this.tlpMain.Controls.Add(this.edLocal, 0, 1);
			this.tlpMain.Controls.Add(this.lbRepName, 0, 2);
			this.tlpMain.Controls.Add(this.edRepositoryName, 0, 3);
			this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpMain.Location = new System.Drawing.Point(0, 0);
			this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.RowCount = 4;
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.Size = new System.Drawing.Size(400, 570);
			// 
			// edLocal
			// 
			this.edLocal.Dock = System.Windows.Forms.DockStyle.Fill;
			this.edLocal.Location = new System.Drawing.Point(0, 17);
			this.edLocal.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.edLocal.Name = "edLocal";
			this.edLocal.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.edLocal.Size = new System.Drawing.Size(400, 20);
			this.edLocal.TabIndex = 0;
			this.edLocal.CausesValidation = false;
			this.edLocal.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.OnLocalRepositoryFolderButtonClick);
			this.edLocal.ErrorImageOptions.Alignment = System.Windows.Forms.ErrorIconAlignment.MiddleRight;
			// 
			// RepositoryEditorGit
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.tlpMain);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "RepositoryEditorGit";
			this.Size = new System.Drawing.Size(400, 570);
			((System.ComponentModel.ISupportInitialize)(this.edRepositoryName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edRepositoryName)).EndInit();
			this.tlpMain.ResumeLayout(false);
			this.tlpMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.edLocal.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edLocal)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void InitializeTextPropertie()
		{
			this.lbRemote.Text = VersionControlRes.RepositoryEditorGit_lbRepositoryFolder_Text;
			this.lbRepName.Text = VersionControlRes.RepositoryEditorGit_lbRepName_Text;
		}
	}
}
