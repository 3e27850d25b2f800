using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.DXErrorProvider;
using Devart.SytaTor.VersionControl.ViewModels;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors.Controls;
using System.Linq;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;

namespace Devart.SytaTor.VersionControl.UI
{
    internal class RepositoryEditorTfs : RepositoryEditorBase
    {
        private readonly MVVMContext mvvmContext;

        private readonly DXErrorProvider errorProvider;

        private readonly DTableLayoutPanel tlpMain;

        private readonly DTableLayoutPanel tlpBaseAuth;

        private readonly DTableLayoutPanel tlpTokenAuth;

        private readonly DTableLayoutPanel tlpWinAuth;

        private readonly DSimpleButton btClearWebCache;

        public RepositoryEditorTfs(Devart.Shell.IIocContainer iocContainer, IRepositoryInfo repositoryConnectionData)
        {
            Name = nameof(RepositoryEditorTfs);
            Dock = DockStyle.Fill;

            errorProvider = new DXErrorProvider();

            mvvmContext = new MVVMContext
            {
                ContainerControl = this,
                ViewModelType = typeof(RepositoryEditorTfsViewModel),
                ViewModelConstructorParameters = new object[] { iocContainer, repositoryConnectionData }
            };

            #region Design

            tlpMain = new DTableLayoutPanel { Name = nameof(tlpMain) };
            tlpMain.SuspendLayout();

            tlpMain.InitColumnStyles(1, (0, new ColumnStyle(SizeType.Percent, 100f)));
            tlpMain.InitRowStyles(9, (4, new RowStyle(SizeType.Percent, 100f)));

            var lbServerUrl = new DLabelControl
            {
                Name = nameof(lbServerUrl),
                Text = VersionControlSR.ServerUrl
            };
            tlpMain.Controls.Add(lbServerUrl, 0, 0);

            var cbServerUrl = new DComboBoxEdit
            {
                Name = nameof(cbServerUrl)
            };
            cbServerUrl.QueryPopUp += CbServerUrl_QueryPopUp;
            cbServerUrl.Properties.NullValuePrompt = VersionControlSR.ServerUrlExampleTfs;
            tlpMain.Controls.Add(cbServerUrl.Stick(AnchorStyles.Top), 0, 1);

            var lbAuthType = new DLabelControl
            {
                Name = nameof(lbAuthType),
                Text = VersionControlSR.TfsAuthType
            };
            tlpMain.Controls.Add(lbAuthType, 0, 2);

            var cbAuthType = new DImageComboBoxEdit
            {
                Name = nameof(cbAuthType)
            };
            cbAuthType.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            cbAuthType.Properties.Items.AddRange(new ImageComboBoxItem[]
            {
                new ImageComboBoxItem(VersionControlSR.TfsBaseAuthName, TfsAuthenticationType.TfsBase),
                new ImageComboBoxItem(VersionControlSR.TfsTokenAuthName, TfsAuthenticationType.TfsToken),
                new ImageComboBoxItem(VersionControlSR.TfsWinAuthName, TfsAuthenticationType.TfsWin),
                new ImageComboBoxItem(VersionControlSR.VstsTokenAuthName, TfsAuthenticationType.VstsToken),
                new ImageComboBoxItem(VersionControlSR.VstsWebAuthName, TfsAuthenticationType.VstsWeb),
                new ImageComboBoxItem(VersionControlSR.VstsBaseAuthName, TfsAuthenticationType.VstsBase),
            });
            tlpMain.Controls.Add(cbAuthType.Stick(AnchorStyles.Top), 0, 3);

            tlpBaseAuth = new DTableLayoutPanel { Name = nameof(tlpBaseAuth) };
            tlpBaseAuth.SuspendLayout();
            tlpBaseAuth.InitColumnStyles(2, (0, new ColumnStyle(SizeType.Percent, 50f)), (1, new ColumnStyle(SizeType.Percent, 50f)));
            tlpBaseAuth.InitRowStyles(2, (1, new RowStyle(SizeType.Percent, 100f)));
            var lbUserName = new DLabelControl
            {
                Name = nameof(lbUserName),
                Text = VersionControlSR.UserName
            };
            tlpBaseAuth.Controls.Add(lbUserName, 0, 0);
            var cbUserName = new DComboBoxEdit
            {
                Name = nameof(cbUserName),
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right
            };
            cbUserName.QueryPopUp += CbUserName_QueryPopUp;
            tlpBaseAuth.Controls.Add(cbUserName.Stick(AnchorStyles.Top), 0, 1);

            var lbPassword = new DLabelControl
            {
                Name = nameof(lbPassword),
                Text = VersionControlSR.Password
            };
            tlpBaseAuth.Controls.Add(lbPassword, 1, 0);
            var edPassword = new DPasswordEdit
            {
                Name = nameof(edPassword),
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right
            };
            tlpBaseAuth.Controls.Add(edPassword.Stick(AnchorStyles.Top), 1, 1);
            tlpBaseAuth.ResumeLayout();

            tlpMain.Controls.Add(tlpBaseAuth, 0, 4);

            tlpTokenAuth = new DTableLayoutPanel { Name = nameof(tlpTokenAuth) };
            tlpTokenAuth.SuspendLayout();
            tlpTokenAuth.InitColumnStyles(1, (0, new ColumnStyle(SizeType.Percent, 100f)));
            tlpTokenAuth.InitRowStyles(2, (1, new RowStyle(SizeType.Percent, 100f)));
            var lbToken = new DLabelControl
            {
                Name = nameof(lbToken),
                Text = VersionControlSR.TfsToken
            };
            tlpTokenAuth.Controls.Add(lbToken, 0, 0);
            var edToken = new DPasswordEdit
            {
                Name = nameof(edToken),
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right
            };
            tlpTokenAuth.Controls.Add(edToken.Stick(AnchorStyles.Top), 0, 1);
            tlpTokenAuth.ResumeLayout();

            tlpMain.Controls.Add(tlpTokenAuth, 0, 4);

            tlpWinAuth = new DTableLayoutPanel { Name = nameof(tlpWinAuth) };
            tlpWinAuth.SuspendLayout();
            tlpWinAuth.InitColumnStyles(2, (0, new ColumnStyle(SizeType.Percent, 50f)), (1, new ColumnStyle(SizeType.Percent, 50f)));
            tlpWinAuth.InitRowStyles(2, (1, new RowStyle(SizeType.Percent, 100f)));
            var lbWinUser = new DLabelControl
            {
                Name = nameof(lbWinUser),
                Text = VersionControlSR.TfsWinUser
            };
            tlpWinAuth.Controls.Add(lbWinUser, 0, 0);
            var edWinUser = new DTextEdit
            {
                Name = nameof(edWinUser),
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right,
                Enabled = false
            };
            tlpWinAuth.Controls.Add(edWinUser.Stick(AnchorStyles.Top), 0, 1);
            tlpWinAuth.ResumeLayout();

            tlpMain.Controls.Add(tlpWinAuth, 0, 4);

            btClearWebCache = new DSimpleButton
            {
                Name = nameof(btClearWebCache),
                Anchor = AnchorStyles.Left | AnchorStyles.Top,
                Text = VersionControlSR.TfsClearWebCache
            };
            tlpMain.Controls.Add(btClearWebCache, 0, 4);

            var lbDatabaseFolder = new DLabelControl
            {
                Name = nameof(lbDatabaseFolder),
                Text = VersionControlSR.DatabaseFolder
            };
            tlpMain.Controls.Add(lbDatabaseFolder, 0, 5);

            var edDatabaseFolder = new DButtonEdit
            {
                Name = nameof(edDatabaseFolder)
            };
            edDatabaseFolder.Properties.NullValuePrompt = VersionControlSR.DatabaseFolderExampleTfs;
            tlpMain.Controls.Add(edDatabaseFolder.Stick(AnchorStyles.Top), 0, 6);

            var lbRepositoryName = new DLabelControl
            {
                Name = nameof(lbRepositoryName),
                Text = VersionControlSR.RepositoryName
            };
            tlpMain.Controls.Add(lbRepositoryName, 0, 7);
            var edRepositoryName = new DTextEdit
            {
                Name = nameof(edRepositoryName)
            };
            tlpMain.Controls.Add(edRepositoryName.Stick(AnchorStyles.Top), 0, 8);

            tlpMain.ResumeLayout();
            TfsAuthenticationType_ValueChanged(ViewModelTfs.AuthenticationViewModel.AuthenticationType);

            Controls.Add(tlpMain);

            #endregion

            // Bind editors to view model properties

            var bindingConfiguration = mvvmContext.OfType<RepositoryEditorTfsViewModel>();

            bindingConfiguration.SetBinding(
                cbServerUrl,
                cb => cb.Text,
                viewModel => viewModel.ServerUri);


            bindingConfiguration.SetBinding(
                cbServerUrl,
                cb => cb.Enabled,
                viewModel => viewModel.IsNotModifyingExistingLink);

            errorProvider.SetError(cbServerUrl, bindingConfiguration.ViewModel.ServerUriErrorText);

            bindingConfiguration.SetTrigger(
                viewModel => viewModel.ServerUriErrorText,
                val => errorProvider.SetError(cbServerUrl, val));

            bindingConfiguration.SetBinding(
                cbAuthType,
                cb => cb.EditValue,
                viewModel => viewModel.AuthenticationViewModel.AuthenticationType);

            bindingConfiguration.SetBinding(
                cbAuthType,
                cb => cb.Enabled,
                viewModel => viewModel.IsNotModifyingExistingLink);

            errorProvider.SetError(cbAuthType, bindingConfiguration.ViewModel.AuthenticationTypeErrorText);

            bindingConfiguration.SetTrigger(
                viewModel => viewModel.AuthenticationTypeErrorText,
                val => errorProvider.SetError(cbAuthType, val));

            bindingConfiguration.SetTrigger(
                viewModel => viewModel.AuthenticationViewModel.AuthenticationType,
                TfsAuthenticationType_ValueChanged);

            bindingConfiguration.SetBinding(
                cbUserName,
                cb => cb.Text,
                viewModel => viewModel.AuthenticationViewModel.User);

            errorProvider.SetError(cbUserName, bindingConfiguration.ViewModel.AuthenticationViewModel.UserErrorText);

            bindingConfiguration.SetTrigger(
                viewModel => viewModel.AuthenticationViewModel.UserErrorText,
                val => errorProvider.SetError(cbUserName, val));

            bindingConfiguration.SetBinding(
                edPassword,
                ed => ed.EditValue,
                viewModel => viewModel.AuthenticationViewModel.Password);

            bindingConfiguration.SetBinding(
                edToken,
                ed => ed.EditValue,
                viewModel => viewModel.AuthenticationViewModel.Token);

            bindingConfiguration.SetBinding(
                edWinUser,
                ed => ed.Text,
                viewModel => viewModel.AuthenticationViewModel.WindowsUser);

            bindingConfiguration.SetBinding(
                btClearWebCache,
                bt => bt.Enabled,
                viewModel => viewModel.ClearWebCacheEnabled);

            bindingConfiguration.BindCommand(
                btClearWebCache,
                viewModel => viewModel.ClearWebAuthCache(null),
                viewModel => FindForm());

            bindingConfiguration.SetBinding(
                edDatabaseFolder,
                ed => ed.Text,
                viewModel => viewModel.DatabaseFolderViewModel.Folder);

            bindingConfiguration.SetBinding(
                edDatabaseFolder,
                ed => ed.Enabled,
                viewModel => viewModel.IsNotModifyingExistingLink);

            bindingConfiguration.BindCommand(
                edDatabaseFolder.Properties.Buttons[0],
                viewModel => viewModel.BrowseDatabaseFolder(null),
                viewModel => FindForm());

            errorProvider.SetError(edDatabaseFolder, bindingConfiguration.ViewModel.DatabaseFolderViewModel.FolderErrorText);

            bindingConfiguration.SetTrigger(
                viewModel => viewModel.DatabaseFolderViewModel.FolderErrorText,
                val => errorProvider.SetError(edDatabaseFolder, val));

            bindingConfiguration.SetBinding(
                edRepositoryName,
                ed => ed.Text,
                viewModel => viewModel.NameViewModel.Name);

            bindingConfiguration.SetBinding(
                edRepositoryName,
                ed => ed.Enabled,
                viewModel => viewModel.IsNotModifyingExistingLink);

            errorProvider.SetError(edRepositoryName, bindingConfiguration.ViewModel.NameViewModel.NameErrorText);

            bindingConfiguration.SetTrigger(
                viewModel => viewModel.NameViewModel.NameErrorText,
                val => errorProvider.SetError(edRepositoryName, val));
        }

        public override RepositoryEditorViewModel ViewModel => ViewModelTfs;

        private RepositoryEditorTfsViewModel ViewModelTfs => mvvmContext.GetViewModel<RepositoryEditorTfsViewModel>();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mvvmContext.Dispose();
                errorProvider.Dispose();
            }

            base.Dispose(disposing);
        }

        private void TfsAuthenticationType_ValueChanged(TfsAuthenticationType authType)
        {
            tlpMain.SuspendLayout();
            try
            {
                tlpBaseAuth.Visible = authType == TfsAuthenticationType.TfsBase || authType == TfsAuthenticationType.VstsBase;

                tlpTokenAuth.Visible =
                    authType == TfsAuthenticationType.VstsToken
                    || authType == TfsAuthenticationType.TfsToken;

                tlpWinAuth.Visible = authType == TfsAuthenticationType.TfsWin;

                btClearWebCache.Visible = authType == TfsAuthenticationType.VstsWeb;
            }
            finally
            {
                tlpMain.ResumeLayout();
            }
        }

        private void CbServerUrl_QueryPopUp(object sender, CancelEventArgs e)
        {
            var cb = (DComboBoxEdit)sender;
            cb.Properties.Items.Clear();
            foreach (string url in ViewModelTfs.Urls)
            {
                cb.Properties.Items.Add(url);
            }
        }

        private void CbUserName_QueryPopUp(object sender, CancelEventArgs e)
        {
            var cb = (DComboBoxEdit)sender;
            cb.Properties.Items.Clear();
            foreach (string user in ViewModelTfs.Users)
            {
                cb.Properties.Items.Add(user);
            }
        }

    }
}
