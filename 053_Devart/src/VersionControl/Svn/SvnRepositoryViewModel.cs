/*
 * Backs the Subversion repository editor by keeping one repository info, the server address, a
 * repository name, a database folder and the login in step. Assigning RepositoryInfo is the entry
 * point, and it has to happen before ServerUri or BrowseFolder are used, because both read the
 * info and the path translator it creates. Setting the address stores the parsed Uri in the info,
 * re-derives the name while it is still synced, and can pick a stored user. Folder and name
 * changes are watched so that the name follows the folder's server path until the user types a
 * different name. Successful validation for create or edit, and successful connection tests,
 * record the address and user in the shared connection settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AuthenticationViewModel = P2c4.AuthenticationViewModel;
using ConnectionTesting;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using DatabaseFolderViewModel = Devart.SytaTor.VersionControl.ViewModels.RepositoryDatabaseFolderViewModel;
using Devart.SytaTor.VersionControl.ViewModels;
using RepositoryEditors;
using ServerModels;
using System.Windows.Forms;

namespace VersionControl.Svn
{
  internal class SvnRepositoryViewModel : ConnectionViewModelBase
  {
    private RepositoryEditorSvn owner;
    private SvnRepositoryInfo svnRepositoryInfo;
    private string errorText;
    private RepositoryNameViewModel nameViewModel;
    private IVersionControlPath path;
    private DatabaseFolderViewModel databaseFolderViewModel;
    private ConnectionSettings worker;
    private AuthenticationViewModel authenticationViewModel;

    public override IRepositoryInfo RepositoryInfo
    {
      get { return svnRepositoryInfo; }
      set
      {
        // A null value, or a value of another info type, gives null here and is rejected with
        // ArgumentException.
        svnRepositoryInfo = value as SvnRepositoryInfo;
        if (svnRepositoryInfo == null)
        {
          throw new ArgumentException("repositoryInfo should implement SvnRepositoryInfo type");
        }
        path = VersionControlFactory.CreatePath(svnRepositoryInfo);
        // The name model takes the info first: the folder's change sets the name.
        DatabaseFolderViewModel.RepositoryInfo = NameViewModel.RepositoryInfo = svnRepositoryInfo;
        GetAuthentication().SetAuthenticationInfo(svnRepositoryInfo.AuthenticationInfo);
        // The settings are loaded before the address is applied, because ServerUri reads and
        // writes through them.
        worker.Load(svnRepositoryInfo);
        if (svnRepositoryInfo.ServerUri != null)
        {
          // Assigning through the property, not the field, re-derives the name and the stored
          // user.
          ServerUri = svnRepositoryInfo.ServerUri.ToString();
        }
        else
        {
          InitilializeSubversionRepositoryUrl();
        }
      }
    }

    [Bindable(true)]
    public string ServerUri
    {
      // The raw text lives in the connection settings, while the info holds only the parsed Uri,
      // which is null for unparsable text.
      get { return worker.ServerUri; }
      set { SetServerUriInternal(value); }
    }

    [Bindable(true)]
    public string ServerUriErrorText
    {
      get { return errorText; }
      set
      {
        // PropertyChanged is raised only for a real change, so clearing an already empty error
        // causes no binding traffic.
        if (errorText != value)
        {
          errorText = value;
          OnPropertyChanged(() => ServerUriErrorText);
        }
      }
    }

    public RepositoryNameViewModel NameViewModel
    {
      get { return nameViewModel; }
      private set { nameViewModel = value; }
    }

    public AuthenticationViewModel GetAuthentication()
    {
      return authenticationViewModel;
    }

    private void SetAuthentication(AuthenticationViewModel value)
    {
      authenticationViewModel = value;
    }

    public DatabaseFolderViewModel DatabaseFolderViewModel
    {
      get { return databaseFolderViewModel;}
      private set { databaseFolderViewModel =value;}
    }

    public ICollection<string> GetServerUris()
    {
      return worker.Items;
    }

    public ICollection<string> GetUsers()
    {
      return worker.UsersCollection;
    }

    /// <summary>
    /// Neither the info nor the path translator exists yet, so the owning editor must assign
    /// RepositoryInfo before the address is touched; ownerWindow later parents the folder dialog.
    /// </summary>
    public SvnRepositoryViewModel(IIocContainer container, RepositoryEditorSvn ownerWindow)
      : base(container)
    {
      owner = ownerWindow;
      NameViewModel = new RepositoryNameViewModel();
      SetAuthentication(new AuthenticationViewModel());
      DatabaseFolderViewModel = new DatabaseFolderViewModel();
      worker = new ConnectionSettings(GetIocContainer());
      DatabaseFolderViewModel.PropertyChanged += DatabaseFolderViewModel_PropertyChanged;
      NameViewModel.PropertyChanged += NameViewModel_PropertyChanged;
    }

    public override void TestConnectionAsync(params Action<bool>[] callbacks)
    {
      // Array.Resize gives the local parameter a new, longer array, so the caller's array is left
      // alone; two callbacks passed in reach the base class as three.
      Array.Resize(ref callbacks, callbacks.Length + 1);
      callbacks[callbacks.Length - 1] = isSuccess =>
      {
        if (isSuccess)
        {
          worker.Add(ServerUri, GetAuthentication().User, svnRepositoryInfo);
        }
      };
      base.TestConnectionAsync(callbacks);
    }

    public override bool Validate(ValidationType validationType)
    {
      // Both checks always run, so the name error and the address error are refreshed together
      // even when the first one fails.
      bool success = NameViewModel.Validate(validationType);
      Uri uri;
      // Only an absolute address passes: a bare host name without a scheme makes TryCreate fail
      // and sets the error text.
      ServerUriErrorText = Uri.TryCreate(ServerUri, UriKind.Absolute, out uri)
                ? null
                : SourceControlSR.ErrorNoValidUrlEntered;
      success &= string.IsNullOrEmpty(ServerUriErrorText);
      // Browse validation checks without storing, so only Create and Edit add the address to the
      // remembered list.
      if (success && (validationType == ValidationType.Create || validationType == ValidationType.Edit))
      {
        worker.Add(ServerUri, GetAuthentication().User, svnRepositoryInfo);
      }
      return success;
    }

    public void BrowseFolder()
    {
      // Browsing needs a parsable address, and ValidationType.Browse keeps this check from storing
      // anything.
      if (!Validate(ValidationType.Browse))
      {
        return;
      }
      using (var form = new DatabaseScriptsFolderForm(GetIocContainer(), RepositoryInfo))
      {
        if (form.ShowDialog(owner) == DialogResult.OK)
        {
          // The folder the dialog returns is translated into its local-or-repository form, and a
          // cancelled dialog leaves the folder unchanged.
          DatabaseFolderViewModel.Folder = path.TranslatePath(form.SelectedFolder, RepositoryPathType.LocalOrRepository);
        }
      }
    }

    private void SetServerUriInternal(string value)
    {
      // The early return needs both the settings text and the info's Uri text to match, and
      // Uri.ToString can normalize, so writing a bare host URL without its trailing slash still
      // runs the full update.
      if (worker.ServerUri == value && svnRepositoryInfo.ServerUri != null && svnRepositoryInfo.ServerUri.ToString() == value)
      {
        return;
      }
      worker.ServerUri = value;
      Uri uri = null;
      Uri.TryCreate(value, UriKind.Absolute, out uri);
      // Unparsable text still reaches the settings, but the info's ServerUri becomes null.
      svnRepositoryInfo.ServerUri = uri;
      if (IsNameSynced)
      {
        NameViewModel.Name = path.TranslatePath(DatabaseFolderViewModel.Folder, RepositoryPathType.ServerAbsolute);
      }
      if (worker.Items.Contains(value))
      {
        // A known address switches the login to the first user in the settings' user list, or to
        // null if that list is empty.
        GetAuthentication().User = worker.UsersCollection.FirstOrDefault();
      }
      // Typing clears any earlier error, and Validate sets it again if the text is still not an
      // absolute URI.
      ServerUriErrorText = null;
      OnPropertyChanged(() => ServerUri);
    }

    private void InitilializeSubversionRepositoryUrl()
    {
      if (string.IsNullOrEmpty(ServerUri))
      {
        // With no stored address, a fixed default address is applied through the property, which
        // also re-derives the name.
        ServerUri = "https://svn.server.com/svn/MyRepository";
      }
      else
      {
        // Reapplying the current text fills in the info's Uri and the name; the early return does
        // not stop this while the info's Uri is still null.
        SetServerUriInternal(ServerUri);
      }
    }

    private void DatabaseFolderViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == BindingHelper.Name(() => DatabaseFolderViewModel.Folder))
      {
        // The name follows the repository's address (a new repository has no local folder yet).
        if (IsNameSynced)
        {
          NameViewModel.Name = path.TranslatePath(DatabaseFolderViewModel.Folder, RepositoryPathType.ServerAbsolute);
        }
      }
    }

    void NameViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == BindingHelper.Name(() => NameViewModel.Name))
      {
        // The name stays tied to the folder while it is empty or still equals the name the address
        // gives; any other edit stops it following the folder.
        IsNameSynced = string.IsNullOrEmpty(NameViewModel.Name) || NameViewModel.Name == path.TranslatePath(DatabaseFolderViewModel.Folder, RepositoryPathType.ServerAbsolute);
      }
    }
  }
}
