/*
 * Builds the repository editor page for the working folder: a description, a database folder
 * editor with a browse button, and a repository name editor, stacked in one column. An MVVMContext
 * creates a RepositoryEditorWorkingFolderViewModel from the repository info passed in and binds
 * both editors' text and enabled state to it. Error texts from the view model reach an error
 * provider, once at construction and then through triggers on each change. The context and error
 * provider belong to this control and are disposed with it.
 */
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;

namespace wI
{
	internal class RepositoryEditorWorkingFolderControl : ndW
	{
		private readonly MVVMContext mvvmContext;
		private readonly DXErrorProvider errorProvider;
		/// <summary>
		/// The view model is created by the context with info as its constructor argument, so info
		/// must suit RepositoryEditorWorkingFolderViewModel's constructor.
		/// </summary>
		public RepositoryEditorWorkingFolderControl(Devart.SytaTor.VersionControl.IRepositoryInfo info)
		{
			DTableLayoutPanel tableLayoutPanel = new DTableLayoutPanel();
			DLabelControl dLabelControl = new DLabelControl(true);
			DLabelControl dLabelControl2 = new DLabelControl();
			DLabelControl dLabelControl3 = new DLabelControl();
			DTextEdit dTextEdit = new DTextEdit();
			DButtonEdit dButtonEdit = new DButtonEdit();
			((RepositoryItemTextEdit)dButtonEdit.Properties).NullValuePrompt = VersionControlRes.RepositoryEditorWorkingFolder_lbDatabaseFolderExample_Text;
			base.Name = "RepositoryEditorWorkingFolder";
			Dock = DockStyle.Fill;
			errorProvider = new DXErrorProvider();
			mvvmContext = new MVVMContext
			{
				ContainerControl = this,
				ViewModelType = typeof(RepositoryEditorWorkingFolderViewModel),
				ViewModelConstructorParameter = info
			};
			dButtonEdit.Name = "edDatabaseFolder";
			dTextEdit.Name = "edRepositoryName";
			dLabelControl.Name = "lbDescription";
			dLabelControl.Text = VersionControlRes.RepositoryEditorWorkingFolder_lbDescription_Text;
			dLabelControl2.Name = "lbRepositoryName";
			dLabelControl2.Text = VersionControlSR.RepositoryName_Text;
			dLabelControl3.Name = "lbDatabaseFolder";
			dLabelControl3.Text = VersionControlRes.RepositoryEditorWorkingFolder_lbDatabaseFolder_Text;
			tableLayoutPanel.Name = "tlpDatabaseFolderAndName";
			tableLayoutPanel.Dock = DockStyle.Fill;
			// Layout is suspended while the five rows are added, in order: description, folder
			// label, folder editor, name label, name editor.
			tableLayoutPanel.SuspendLayout();
			tableLayoutPanel.InitColumnStyles(1, (0, new ColumnStyle(SizeType.Percent, 100f)));
			tableLayoutPanel.InitRowStyles(5, (0, new RowStyle(SizeType.Percent, 100f)));
			tableLayoutPanel.Controls.Add(dLabelControl, 0, 0);
			tableLayoutPanel.Controls.Add(dLabelControl3, 0, 1);
			tableLayoutPanel.Controls.Add(Paddings.Stick(dButtonEdit, AnchorStyles.Top), 0, 2);
			tableLayoutPanel.Controls.Add(dLabelControl2, 0, 3);
			tableLayoutPanel.Controls.Add(Paddings.Stick(dTextEdit, AnchorStyles.Top), 0, 4);
			tableLayoutPanel.ResumeLayout();
			Controls.Add(tableLayoutPanel);
			MVVMContextFluentAPI<RepositoryEditorWorkingFolderViewModel> fluent = mvvmContext.OfType<RepositoryEditorWorkingFolderViewModel>();
			fluent.SetBinding(dButtonEdit, ed => ed.Text, viewModel => viewModel.DatabaseFolderViewModel.Folder);
			// Both editors are disabled while IsNotModifyingExistingLink is false, so the folder
			// and name of an existing link cannot be changed here.
			fluent.SetBinding(dButtonEdit, ed => ed.Enabled, viewModel => viewModel.IsNotModifyingExistingLink);
			fluent.SetBinding(dTextEdit, ed => ed.Text, viewModel => viewModel.NameViewModel.Name);
			fluent.SetBinding(dTextEdit, ed => ed.Enabled, viewModel => viewModel.IsNotModifyingExistingLink);
			// The browse command sits on the button edit's first button; its parameter comes from
			// FindForm(), so the folder dialog is owned by the form hosting this control.
			EditorButton browseButton = ((ButtonEdit)dButtonEdit).Properties.Buttons[0];
			fluent.BindCommand((ISupportCommandBinding)browseButton, viewModel => viewModel.BrowseDatabaseFolder((Form)null), viewModel => FindForm());
			// Initial errors are set directly because the triggers below react only to later
			// changes.
			errorProvider.SetError(dButtonEdit, fluent.ViewModel.DatabaseFolderViewModel.FolderErrorText);
			errorProvider.SetError(dTextEdit, fluent.ViewModel.NameViewModel.NameErrorText);
			fluent.SetTrigger(viewModel => viewModel.NameViewModel.NameErrorText, errorText =>
			{
				errorProvider.SetError(dTextEdit, errorText);
			});
			fluent.SetTrigger(viewModel => viewModel.DatabaseFolderViewModel.FolderErrorText, errorText =>
			{
				errorProvider.SetError(dButtonEdit, errorText);
			});
		}

		/// <summary>
		/// Disposes the owned context and error provider before the base control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				mvvmContext.Dispose();
				errorProvider.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the context's view model as the base editor type that callers use.
		/// </summary>
		public override RepositoryEditorViewModel ViewModel
		{
			get
			{
				return mvvmContext.GetViewModel<RepositoryEditorViewModel>();
			}
		}
	}
}
