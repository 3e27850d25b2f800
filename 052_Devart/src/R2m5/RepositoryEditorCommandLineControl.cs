/*
 * Builds an editor panel for a command-line repository link, stacking a database folder box, a
 * preset combo, a SQL text editor and a repository name box in one column. Each editor is bound
 * through an MVVMContext to a RepositoryEditorCommandLineViewModel. A DXErrorProvider mirrors the
 * view model's folder and name error texts onto their boxes. Disposal releases the context and the
 * error provider.
 */
using System.Windows.Forms;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors.DXErrorProvider;
using Devart.Shell;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;

namespace R2m5 {
	internal class RepositoryEditorCommandLineControl: r2r1 {
		readonly MVVMContext mvvmContext;
		readonly DXErrorProvider errorProvider;
		public RepositoryEditorCommandLineControl(IIocContainer container, IRepositoryInfo repositoryInfo) {
			Name = "RepositoryEditorCommandLine";
			Dock = DockStyle.Fill;
			// One column at 100 percent width, seven rows; row index 4, the text editor's row,
			// gets the 100 percent row style so it takes the spare height.
			var table = new DTableLayoutPanel { Name = "tlpMain" }; table.SuspendLayout(); table.InitColumnStyles(1, (0, new ColumnStyle(SizeType.Percent, 100f))); table.InitRowStyles(7, (4, new RowStyle(SizeType.Percent, 100f)));
			var lbDatabaseFolder = new DLabelControl { Name = "lbDatabaseFolder", Text = VersionControlSR.DatabaseFolder }; table.Controls.Add(lbDatabaseFolder, 0, 0);
			var edDatabaseFolder = new DButtonEdit { Name = "edDatabaseFolder" }; edDatabaseFolder.Properties.NullValuePrompt = VersionControlSR.DatabaseFolderExampleCmd; table.Controls.Add(edDatabaseFolder.Stick(AnchorStyles.Top), 0, 1);
			var lbConfig = new DLabelControl { Name = "lbConfig", Text = VersionControlSR.CommandLineConfig }; table.Controls.Add(lbConfig, 0, 2);
			// HideTextEditor limits the combo to picking from the list. The items come from
			// RepositoryEditorCommandLineViewModel.x2hM, so a list position matches the index
			// bound below.
			var cbConfig = new DComboBoxEdit { Name = "cbConfig" }; cbConfig.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor; cbConfig.Properties.Items.AddRange(RepositoryEditorCommandLineViewModel.x2hM); table.Controls.Add(cbConfig.Stick(AnchorStyles.Top), 0, 3);
			// The editor instance is handed to the view model as a constructor argument, so the
			// view model works on this same control.
			var textEditor = (ITextEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.ObjectSqlTextEditor, null); textEditor.SetProperty("Inplaced", true);
			var textEditorControl = (Control)textEditor; textEditorControl.Margin = Paddings.DefaultMargin;
			table.Controls.Add(textEditorControl.Stick(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right), 0, 4);
			var lbRepositoryName = new DLabelControl { Name = "lbRepositoryName", Text = VersionControlSR.RepositoryName }; table.Controls.Add(lbRepositoryName, 0, 5);
			var edRepositoryName = new DTextEdit { Name = "edRepositoryName" }; table.Controls.Add(edRepositoryName.Stick(AnchorStyles.Top), 0, 6);
			table.ResumeLayout(); Controls.Add(table);
			errorProvider = new DXErrorProvider();
			MVVMContextFluentAPI<RepositoryEditorCommandLineViewModel> vmBindingAPI;
			// The constructor arguments are positional and must match the view model's constructor
			// order: text editor first, then repository info.
			var context = new MVVMContext {
				ContainerControl = this,
				ViewModelType = typeof(RepositoryEditorCommandLineViewModel),
				ViewModelConstructorParameters = new object[] { textEditor, repositoryInfo }
			};
			mvvmContext = context;
			var bindings = vmBindingAPI = mvvmContext.OfType<RepositoryEditorCommandLineViewModel>();
			// The error is set once from the current FolderErrorText because the trigger only
			// fires on later changes. Without that call, an error present at startup would not
			// show. The browse command receives the owning form as its parameter.
			bindings.SetBinding(edDatabaseFolder, ed => ed.Text, viewModel => viewModel.LocalFolderViewModel.Folder); bindings.SetBinding(edDatabaseFolder, ed => ed.Enabled, viewModel => viewModel.IsNotModifyingExistingLink); bindings.BindCommand(edDatabaseFolder.Properties.Buttons[0], viewModel => viewModel.BrowseDatabaseFolder(null), viewModel => FindForm()); errorProvider.SetError(edDatabaseFolder, vmBindingAPI.ViewModel.LocalFolderViewModel.FolderErrorText); bindings.SetTrigger(viewModel => viewModel.LocalFolderViewModel.FolderErrorText, (string val) => errorProvider.SetError(edDatabaseFolder, val));
			bindings.SetBinding(edRepositoryName, ed => ed.Text, viewModel => viewModel.NameViewModel.Name); bindings.SetBinding(edRepositoryName, ed => ed.Enabled, viewModel => viewModel.IsNotModifyingExistingLink); errorProvider.SetError(edRepositoryName, vmBindingAPI.ViewModel.NameViewModel.NameErrorText); bindings.SetTrigger(viewModel => viewModel.NameViewModel.NameErrorText, (string val) => errorProvider.SetError(edRepositoryName, val));
			// The binding is by index, so it relies on the combo items staying in x2hM order.
			bindings.SetBinding(cbConfig, cb => cb.SelectedIndex, viewModel => viewModel.PresetSelectedIndex);
		}
		/// <summary>
		/// The context's view model is returned typed as RepositoryEditorViewModel for the base
		/// control.
		/// </summary>
		public override RepositoryEditorViewModel ViewModel => mvvmContext.GetViewModel<RepositoryEditorViewModel>();
		protected override void Dispose(bool disposing) {
			// The owned objects are disposed only on explicit disposal, not from a finalizer.
			if(disposing) { mvvmContext.Dispose(); errorProvider.Dispose(); }
			base.Dispose(disposing);
		}
	}
}
