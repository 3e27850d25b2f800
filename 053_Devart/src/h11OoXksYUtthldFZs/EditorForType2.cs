/*
 * Builds a form for a Vault connection and links it to a VaultConnectionViewModel. The constructor
 * creates the designer layout, swaps the captions for localized resource strings, and then creates
 * the view model from the container and binds each editor to it. The two combo boxes refill their
 * lists from the view model each time they open. The folder button hands the browsing over to the
 * view model. Through IViewModelHolder, other code reaches the same view model instance.
 */
using DevExpress.XtraEditors;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq.Expressions;

namespace h11OoXksYUtthldFZs {
    internal partial class EditorForType2 : ScalableControl, Nw43kaEU4kxEth0OvB.IViewModelHolder {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EditorForType2(Devart.Shell.IIocContainer container) {
            // InitializeComponent must run first: it creates the controls that LocalizeComponent
            // and the bindings write to, so any other order would hit null fields.
            InitializeComponent();
            LocalizeComponent();
            // Binding runs last, after the controls exist and their captions are set.
            InitializeBindings(container);
        }
        public ConnectionTesting.ConnectionViewModelBase ViewModel {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                // Returns the instance stored by InitializeBindings, typed as the base class; it
                // is set before the constructor returns.
                return GetVaultViewModel();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeBindings(Devart.Shell.IIocContainer container) {
            // The view model is stored before any Bind call, because each call below reads it back
            // through GetVaultViewModel.
            SetVaultViewModel(new VaultConnection.VaultConnectionViewModel(container));
            // Each editor is bound twice, once for its value and once for ErrorText, both on the
            // same model object, so that validation messages show on the field they belong to.
            Devart.Shell.Common.BindingHelper.Bind(edDatabaseFolder, c => c.Text, GetVaultViewModel().DatabaseFolderViewModel, m => m.Folder);
            Devart.Shell.Common.BindingHelper.Bind(edDatabaseFolder, c => c.ErrorText, GetVaultViewModel().DatabaseFolderViewModel, m => m.FolderErrorText);
            Devart.Shell.Common.BindingHelper.Bind(edRepositoryName, c => c.Text, GetVaultViewModel().NameViewModel, m => m.Name);
            Devart.Shell.Common.BindingHelper.Bind(edRepositoryName, c => c.ErrorText, GetVaultViewModel().NameViewModel, m => m.NameErrorText);
            Devart.Shell.Common.BindingHelper.Bind(cbServerUrl, c => c.Text, GetVaultViewModel(), m => m.Server);
            Devart.Shell.Common.BindingHelper.Bind(cbServerUrl, c => c.ErrorText, GetVaultViewModel(), m => m.ServerUriErrorText);
            Devart.Shell.Common.BindingHelper.Bind(chkUseSsl, c => c.Checked, GetVaultViewModel(), m => m.UseSsl);
            Devart.Shell.Common.BindingHelper.Bind(edRepository, c => c.Text, GetVaultViewModel(), m => m.Repository);
            Devart.Shell.Common.BindingHelper.Bind(edRepository, c => c.ErrorText, GetVaultViewModel(), m => m.RepositoryErrorText);
            // The user, password and save-password fields bind to the object returned by
            // GetSettingsModel, not to the view model itself.
            Devart.Shell.Common.BindingHelper.Bind(cbUserName, c => c.Text, GetVaultViewModel().GetSettingsModel(), m => m.User);
            Devart.Shell.Common.BindingHelper.Bind(cbUserName, c => c.ErrorText, GetVaultViewModel().GetSettingsModel(), m => m.UserErrorText);
            Devart.Shell.Common.BindingHelper.Bind(edPassword, c => c.Text, GetVaultViewModel().GetSettingsModel(), m => m.Password);
            Devart.Shell.Common.BindingHelper.Bind(chkAllowSavingPassword, c => c.Checked, GetVaultViewModel().GetSettingsModel(), m => m.SavePassword);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void cbServerUrl_QueryPopUp(object sender, CancelEventArgs e) {
            // The list is cleared and read again on each popup, so it follows the current
            // GetServers result without piling up duplicates; if the result is empty, the list
            // stays empty.
            cbServerUrl.Properties.Items.Clear();
            foreach (string n in GetVaultViewModel().GetServers()) {
                cbServerUrl.Properties.Items.Add(n);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void cbUserName_QueryPopUp(object sender, CancelEventArgs e) {
            // The same refill pattern as the server list, fed by GetUsers.
            cbUserName.Properties.Items.Clear();
            foreach (string n in GetVaultViewModel().GetUsers()) {
                cbUserName.Properties.Items.Add(n);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void edDatabaseFolder_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e) {
            // The editor does nothing with the choice; browsing is left entirely to the view
            // model.
            GetVaultViewModel().BrowseFolder();
        }
    }
}
