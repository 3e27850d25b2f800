/*
 * Builds a form for entering repository connection settings (server URL, SSL, credentials,
 * repository, database folder and name) and binds every field to a RepositoryEditorVaultViewModel
 * through a DevExpress MVVMContext. The constructor lays out the controls, creates the context
 * with the IoC container and repository info as view-model constructor arguments, and then wires
 * two-way bindings, enabled-state bindings and error-text triggers. The view model is reached
 * through the context rather than stored, so the ViewModel property and both popup handlers read
 * it through ViewModelGetter. The context and the error provider belong to this view and are
 * released in Dispose.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using Devart.SytaTor.VersionControl;

namespace R2m5
{
    internal class RepositoryEditorVaultView : r2r1
    {
        /// <summary>
        /// Holds the view model and all bindings made in the constructor; both ViewModelGetter and
        /// Dispose depend on it being set there.
        /// </summary>
        private readonly MVVMContext context;
        /// <summary>
        /// Shows the error icons for the server URL, user name, repository, database folder and
        /// name fields, driven by the view model's error-text properties.
        /// </summary>
        private readonly DXErrorProvider errorProvider;

        public RepositoryEditorVaultView(IIocContainer container, IRepositoryInfo repositoryInfo)
        {
            Name = "RepositoryEditorVault";
            Dock = DockStyle.Fill;

            var tlpMain = new DTableLayoutPanel { Name = "tlpMain" };
            tlpMain.SuspendLayout();
            // Two equal 50% columns; most rows span both, while the SSL check box, user name and
            // password share row 2–4 side by side.
            tlpMain.InitColumnStyles(2, (0, new ColumnStyle(SizeType.Percent, 50)), (1, new ColumnStyle(SizeType.Percent, 50)));
            // Of twelve rows, only row 7 is given a 100% share and receives no control, so it
            // absorbs spare height and pushes the database folder and repository name fields to
            // the bottom.
            tlpMain.InitRowStyles(12, (7, new RowStyle(SizeType.Percent, 100)));

            var lbServerUrl = new DLabelControl { Name = "lbServerUrl", Text = VersionControlSR.ServerUrl };
            tlpMain.SetColumnSpan(lbServerUrl, 2);
            tlpMain.Controls.Add(lbServerUrl, 0, 0);

            var cbServerUrl = new DComboBoxEdit { Name = "cbServerUrl" };
            // The item list is filled on demand when the dropdown is about to open, not here.
            cbServerUrl.QueryPopUp += OnServerUrlQueryPopUp;
            cbServerUrl.Properties.NullValuePrompt = VersionControlSR.ServerUrlExampleVault;
            tlpMain.SetColumnSpan(cbServerUrl, 2);
            tlpMain.Controls.Add(cbServerUrl.Stick(AnchorStyles.Top), 0, 1);

            var chkUseSsl = new DCheckEdit { Name = "chkUseSsl", Text = VersionControlSR.VaultUseSslText };
            tlpMain.Controls.Add(chkUseSsl, 0, 2);

            var lbUserName = new DLabelControl { Name = "lbUserName", Text = VersionControlSR.UserName };
            tlpMain.Controls.Add(lbUserName, 0, 3);

            var lbPassword = new DLabelControl { Name = "lbPassword", Text = VersionControlSR.Password };
            tlpMain.Controls.Add(lbPassword, 1, 3);

            var cbUserName = new DComboBoxEdit { Name = "cbUserName" };
            cbUserName.QueryPopUp += OnUserNameQueryPopUp;
            tlpMain.Controls.Add(cbUserName.Stick(AnchorStyles.Top), 0, 4);

            var edPassword = new DPasswordEdit { Name = "edPassword" };
            tlpMain.Controls.Add(edPassword.Stick(AnchorStyles.Top), 1, 4);

            var lbRepository = new DLabelControl { Name = "lbRepository", Text = VersionControlSR.VaultRepositoryText };
            tlpMain.SetColumnSpan(lbRepository, 2);
            tlpMain.Controls.Add(lbRepository, 0, 5);

            var edRepository = new DTextEdit { Name = "edRepository" };
            tlpMain.SetColumnSpan(edRepository, 2);
            tlpMain.Controls.Add(edRepository.Stick(AnchorStyles.Top), 0, 6);

            var lbDatabaseFolder = new DLabelControl { Name = "lbDatabaseFolder", Text = VersionControlSR.DatabaseFolder };
            tlpMain.SetColumnSpan(lbDatabaseFolder, 2);
            tlpMain.Controls.Add(lbDatabaseFolder, 0, 8);

            var edDatabaseFolder = new DButtonEdit { Name = "edDatabaseFolder" };
            edDatabaseFolder.Properties.NullValuePrompt = VersionControlSR.DatabaseFolderExampleVault;
            tlpMain.SetColumnSpan(edDatabaseFolder, 2);
            tlpMain.Controls.Add(edDatabaseFolder.Stick(AnchorStyles.Top), 0, 9);

            var lbRepositoryName = new DLabelControl { Name = "lbRepositoryName", Text = VersionControlSR.RepositoryName };
            tlpMain.SetColumnSpan(lbRepositoryName, 2);
            tlpMain.Controls.Add(lbRepositoryName, 0, 10);

            var edRepositoryName = new DTextEdit { Name = "edRepositoryName" };
            tlpMain.SetColumnSpan(edRepositoryName, 2);
            tlpMain.Controls.Add(edRepositoryName.Stick(AnchorStyles.Top), 0, 11);

            // Layout was suspended while all controls were added so the panel lays them out once.
            tlpMain.ResumeLayout();
            Controls.Add(tlpMain);

            errorProvider = new DXErrorProvider();

            // The container and repositoryInfo are passed positionally as constructor arguments of
            // the view model, so their order must match its constructor.
            var mvvmContext = new MVVMContext
            {
                ContainerControl = this,
                ViewModelType = typeof(RepositoryEditorVaultViewModel),
                ViewModelConstructorParameters = new object[] { container, repositoryInfo },
            };

            context = mvvmContext;

            var viewModelTyped = context.OfType<RepositoryEditorVaultViewModel>();

            viewModelTyped.SetBinding(cbServerUrl, cb => cb.Text, viewModel => viewModel.Server);
            // Server, SSL, repository, database folder and name are disabled while
            // IsNotModifyingExistingLink is false; user name and password get no Enabled binding
            // and stay editable.
            viewModelTyped.SetBinding(cbServerUrl, cb => cb.Enabled, viewModel => viewModel.IsNotModifyingExistingLink);

            // Set once from the current value so an error already present at construction is
            // shown; the trigger below then updates the icon each time the text changes. The same
            // pair is repeated for each validated field.
            errorProvider.SetError(cbServerUrl, viewModelTyped.ViewModel.ServerUriErrorText);
            viewModelTyped.SetTrigger(viewModel => viewModel.ServerUriErrorText, val => errorProvider.SetError(cbServerUrl, val));

            viewModelTyped.SetBinding(chkUseSsl, chk => chk.Checked, viewModel => viewModel.UseSsl);
            viewModelTyped.SetBinding(chkUseSsl, chk => chk.Enabled, viewModel => viewModel.IsNotModifyingExistingLink);

            viewModelTyped.SetBinding(cbUserName, cb => cb.Text, viewModel => viewModel.AuthenticationViewModel.User);

            errorProvider.SetError(cbUserName, viewModelTyped.ViewModel.AuthenticationViewModel.UserErrorText);
            viewModelTyped.SetTrigger(viewModel => viewModel.AuthenticationViewModel.UserErrorText, val => errorProvider.SetError(cbUserName, val));

            // Explicit type arguments pair the editor's object-typed EditValue with the string
            // Password property.
            viewModelTyped.SetBinding<DPasswordEdit, object, string>(edPassword, ed => ed.EditValue, viewModel => viewModel.AuthenticationViewModel.Password, null, null);

            viewModelTyped.SetBinding(edRepository, ed => ed.Text, viewModel => viewModel.Repository);
            viewModelTyped.SetBinding(edRepository, ed => ed.Enabled, viewModel => viewModel.IsNotModifyingExistingLink);

            errorProvider.SetError(edRepository, viewModelTyped.ViewModel.RepositoryErrorText);
            viewModelTyped.SetTrigger(viewModel => viewModel.RepositoryErrorText, val => errorProvider.SetError(edRepository, val));

            viewModelTyped.SetBinding(edDatabaseFolder, ed => ed.Text, viewModel => viewModel.DatabaseFolderViewModel.Folder);
            viewModelTyped.SetBinding(edDatabaseFolder, ed => ed.Enabled, viewModel => viewModel.IsNotModifyingExistingLink);

            // Binds the first button of the folder editor to BrowseDatabaseFolder; the null in the
            // expression only marks the parameter slot, and the argument actually passed is the
            // form found by FindForm at execution time.
            viewModelTyped.BindCommand(edDatabaseFolder.Properties.Buttons[0], viewModel => viewModel.BrowseDatabaseFolder(null), viewModel => FindForm());

            errorProvider.SetError(edDatabaseFolder, viewModelTyped.ViewModel.DatabaseFolderViewModel.FolderErrorText);
            viewModelTyped.SetTrigger(viewModel => viewModel.DatabaseFolderViewModel.FolderErrorText, val => errorProvider.SetError(edDatabaseFolder, val));

            viewModelTyped.SetBinding(edRepositoryName, ed => ed.Text, viewModel => viewModel.NameViewModel.Name);
            viewModelTyped.SetBinding(edRepositoryName, ed => ed.Enabled, viewModel => viewModel.IsNotModifyingExistingLink);

            errorProvider.SetError(edRepositoryName, viewModelTyped.ViewModel.NameViewModel.NameErrorText);
            viewModelTyped.SetTrigger(viewModel => viewModel.NameViewModel.NameErrorText, val => errorProvider.SetError(edRepositoryName, val));
        }

        /// <summary>
        /// Exposes the specific view model through the base class's RepositoryEditorViewModel
        /// property by asking the context each time.
        /// </summary>
        public override RepositoryEditorViewModel ViewModel => ViewModelGetter();

        private RepositoryEditorVaultViewModel ViewModelGetter() => context.GetViewModel<RepositoryEditorVaultViewModel>();

        protected override void Dispose(bool disposing)
        {
            // Only on explicit disposal are the owned context and error provider released; the
            // base class is disposed last in either case.
            if (disposing)
            {
                context.Dispose();
                errorProvider.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Rebuilds the server URL dropdown just before it opens, so it lists Urls as they are at
        /// that moment; an empty Urls leaves the list empty. The popup is never cancelled.
        /// </summary>
        private void OnServerUrlQueryPopUp(object sender, CancelEventArgs e)
        {
            var editor = (DComboBoxEdit)sender;
            // BeginUpdate/EndUpdate batch the clear and the adds so the list is redrawn once.
            editor.Properties.Items.BeginUpdate();
            editor.Properties.Items.Clear();

            foreach (var item in ViewModelGetter().Urls)
            {
                editor.Properties.Items.Add(item);
            }

            editor.Properties.Items.EndUpdate();
        }

        /// <summary>
        /// Same refresh as for server URLs, filled from the view model's Users list each time the
        /// user name dropdown is about to open.
        /// </summary>
        private void OnUserNameQueryPopUp(object sender, CancelEventArgs e)
        {
            var editor = (DComboBoxEdit)sender;
            editor.Properties.Items.BeginUpdate();
            editor.Properties.Items.Clear();

            foreach (var item in ViewModelGetter().Users)
            {
                editor.Properties.Items.Add(item);
            }

            editor.Properties.Items.EndUpdate();
        }
    }
}
