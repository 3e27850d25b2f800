/*
 * A user control that edits a TFS repository connection: server URL, user name and password or
 * Windows authentication, database folder and repository name. The constructor creates the TFS
 * view model first, then builds the designer controls, replaces their captions with resource
 * strings and binds control properties to view model properties through BindingHelper. The server
 * and user drop-down lists are rebuilt from the view model each time a popup is requested, and the
 * folder button hands browsing to the view model. Whether the input panels or the not-installed
 * message is shown depends on the view model's install flags.
 */
using ConnectionTesting;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using DevExpress.XtraEditors.Controls;
using System.ComponentModel;
using VersionControl.Tfs;

namespace TfsRepositoryEditor
{
  internal partial class RepositoryEditorTfs : ScalableControl, IRepositoryEditor
  {
    /// <summary>
    /// TfsViewModel must be assigned before BindControls runs, because every binding reads it or
    /// its child view models.
    /// </summary>
    public RepositoryEditorTfs(IIocContainer container)
    {
      TfsViewModel = new TfsRepositoryViewModel(container);
      InitializeComponent();
      LocalizeComponent();
      BindControls();
    }

    /// <summary>
    /// Returns the same instance held in TfsViewModel, typed as ConnectionViewModelBase.
    /// </summary>
    public ConnectionViewModelBase ViewModel
    {
      get { return TfsViewModel; }
    }

    private TfsRepositoryViewModel TfsViewModel { get; set; }

    /// <summary>
    /// Each editor gets a pair of bindings: Text to the value and ErrorText to its validation
    /// message. The user name, password and save-password controls are enabled only while
    /// IsStandardAuthentiactionUsed is true.
    /// </summary>
    private void BindControls()
    {
      BindingHelper.Bind(cbServerUrl, c => c.Text, TfsViewModel, m => m.ServerUri);
      BindingHelper.Bind(cbServerUrl, c => c.ErrorText, TfsViewModel, m => m.ServerUriErrorText);
      BindingHelper.Bind(edDatabaseFolder, c => c.Text, TfsViewModel.DatabaseFolderViewModel, m => m.Folder);
      BindingHelper.Bind(edDatabaseFolder, c => c.ErrorText, TfsViewModel.DatabaseFolderViewModel, m => m.FolderErrorText);
      BindingHelper.Bind(edRepositoryName, c => c.Text, TfsViewModel.NameViewModel, m => m.Name);
      BindingHelper.Bind(edRepositoryName, c => c.ErrorText, TfsViewModel.NameViewModel, m => m.NameErrorText);
      BindingHelper.Bind(lbUsername, c => c.Enabled, TfsViewModel, m => m.IsStandardAuthentiactionUsed);
      BindingHelper.Bind(cbUserName, c => c.Text, TfsViewModel.GetAuthentication(), m => m.User);
      BindingHelper.Bind(cbUserName, c => c.Enabled, TfsViewModel, m => m.IsStandardAuthentiactionUsed);
      BindingHelper.Bind(lbPassword, c => c.Enabled, TfsViewModel, m => m.IsStandardAuthentiactionUsed);
      BindingHelper.Bind(edPassword, c => c.Text, TfsViewModel.GetAuthentication(), m => m.Password);
      BindingHelper.Bind(edPassword, c => c.Enabled, TfsViewModel, m => m.IsStandardAuthentiactionUsed);
      BindingHelper.Bind(chkAllowSavingPassword, c => c.Checked, TfsViewModel.GetAuthentication(), m => m.SavePassword);
      BindingHelper.Bind(chkAllowSavingPassword, c => c.Enabled, TfsViewModel, m => m.IsStandardAuthentiactionUsed);
      BindingHelper.Bind(chkUseWindowsAuthentication, c => c.Checked, TfsViewModel, m => m.IsWindowsAuthenticationUsed);
      // The three input panels follow IsTfsInstalled, and the message label follows
      // IsTfsNotInstalled.
      BindingHelper.Bind(tlpAuthentication, c => c.Visible, TfsViewModel, m => m.IsTfsInstalled);
      BindingHelper.Bind(tlpServer, c => c.Visible, TfsViewModel, m => m.IsTfsInstalled);
      BindingHelper.Bind(tlpFolderAndName, c => c.Visible, TfsViewModel, m => m.IsTfsInstalled);
      BindingHelper.Bind(lbTfsNotInstalled, c => c.Visible, TfsViewModel, m => m.IsTfsNotInstalled);
    }

    private void LocalizeComponent()
    {
      lbServerUrl.Text = VersionControlRes.RepositoryEditorTfs_lbServerUrl_Text;
      lbServerUrlExample.Text = VersionControlRes.RepositoryEditorTfs_lbServerUrlExample_Text;
      lbUsername.Text = VersionControlRes.RepositoryEditorTfs_lbUsername_Text;
      lbPassword.Text = VersionControlRes.RepositoryEditorTfs_lbPassword_Text;
      chkUseWindowsAuthentication.Properties.Caption = VersionControlRes.RepositoryEditorTfs_chkUseWindowsAuthentication_Properties_Caption;
      chkAllowSavingPassword.Properties.Caption = VersionControlRes.RepositoryEditorTfs_chkAllowSavingPassword_Properties_Caption;
      lbDatabaseFolder.Text = VersionControlRes.RepositoryEditorTfs_lbDatabaseFolder_Text;
      lbDatabaseFolderExample.Text = VersionControlRes.RepositoryEditorTfs_lbDatabaseFolderExample_Text;
      lbRepositoryName.Text = VersionControlRes.RepositoryEditorTfs_lbRepositoryName_Text;
      lbTfsNotInstalled.Text = VersionControlRes.RepositoryEditorTfs_lbTfsNotInstalled_Text;
    }

    /// <summary>
    /// The view model decides what text the user name combo shows.
    /// </summary>
    private void OnCustomDisplayText(object sender, CustomDisplayTextEventArgs e)
    {
      TfsViewModel.ShowLoggedUserName(e);
    }

    private void OnServersQueryPopup(object sender, CancelEventArgs e)
    {
      // Clearing first keeps repeated popups from adding the same URIs again.
      cbServerUrl.Properties.Items.Clear();
      foreach (string uri in TfsViewModel.GetServerUris())
        cbServerUrl.Properties.Items.Add(uri);
    }

    private void OnUserNameQueryPopup(object sender, CancelEventArgs e)
    {
      // Cleared for the same reason as the server list, so each popup shows only the current
      // users.
      cbUserName.Properties.Items.Clear();
      foreach (string user in TfsViewModel.GetUsers())
        cbUserName.Properties.Items.Add(user);
    }

    /// <summary>
    /// Any button on the folder editor starts the view model's folder browse.
    /// </summary>
    private void OnDatabaseFolderButtonClick(object sender, ButtonPressedEventArgs e)
    {
      TfsViewModel.BrowseFolder();
    }
  }
}
