/*
 * Backs the Team Foundation Server repository editor. It keeps the server address, repository
 * name, database folder, login and the Windows-or-standard authentication flag in step with one
 * repository info. The constructor assigns an empty info right away, so the info, the path
 * translator and the settings are usable from the start. Assigning RepositoryInfo loads the stored
 * settings and login, then applies the address, which re-derives the name while it is synced and
 * may select a stored user. Validation also normalizes the info's remote folder and, outside
 * browsing, requires the folder to name a team project. Successful create or edit validation and
 * successful connection tests remember the address and user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using AuthenticationViewModel = P2c4.AuthenticationViewModel;
using ConnectionTesting;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.VersionControl;
using DatabaseFolderViewModel = Devart.SytaTor.VersionControl.ViewModels.RepositoryDatabaseFolderViewModel;
using Devart.SytaTor.VersionControl.ViewModels;
using ServerModels;
using System.Windows.Forms;

namespace VersionControl.Tfs
{
  internal class TfsRepositoryViewModel : ConnectionViewModelBase
  {
    private string errorText;
    private IVersionControlPath path;
    private RepositoryNameViewModel nameViewModel;
    private DatabaseFolderViewModel databaseFolderViewModel;
    private AuthenticationViewModel authenticationViewModel;
    private TfsRepositoryInfo tfsRepositoryInfo;
    private ConnectionSettings worker;

    public override IRepositoryInfo RepositoryInfo
    {
      get { return tfsRepositoryInfo; }
      set
      {
        // A value of another type fails this cast with InvalidCastException.
        tfsRepositoryInfo = (TfsRepositoryInfo)value;
        path = VersionControlFactory.CreatePath(tfsRepositoryInfo);
        // The name model takes the info first: the folder's change sets the name.
        DatabaseFolderViewModel.RepositoryInfo = NameViewModel.RepositoryInfo = tfsRepositoryInfo;
        GetAuthentication().SetAuthenticationInfo(tfsRepositoryInfo.AuthenticationInfo);
        worker.Load(tfsRepositoryInfo);
        if (tfsRepositoryInfo.ServerUri != null)
        {
          ServerUri = tfsRepositoryInfo.ServerUri.ToString();
        }
        else
        {
          InitilializeServerUri();
          // An info with no address but a stored user is switched to standard authentication.
          if(!string.IsNullOrEmpty(GetAuthentication().User))
          {
            IsWindowsAuthenticationUsed = false;
          }
        }
      }
    }

    [Bindable(true)]
    public string ServerUri
    {
      get { return worker.ServerUri; }
      set { SetServerUriInternal(value); }
    }

    [Bindable(true)]
    public string ServerUriErrorText
    {
      get { return errorText; }
      set
      {
        // string.Equals also treats two nulls as equal, so clearing an already empty error raises
        // nothing.
        if (string.Equals(errorText, value))
        {
          return;
        }

        errorText = value;
        OnPropertyChanged(() => ServerUriErrorText);
      }
    }

    public RepositoryNameViewModel NameViewModel
    {
      get { return nameViewModel; }
      private set { nameViewModel = value; }
    }

    public DatabaseFolderViewModel DatabaseFolderViewModel
    {
      get { return databaseFolderViewModel; }
      private set { databaseFolderViewModel = value; }
    }

    public AuthenticationViewModel GetAuthentication()
    {
      return authenticationViewModel;
    }

    private void SetAuthentication(AuthenticationViewModel value)
    {
      authenticationViewModel = value;
    }

    [Bindable(true)]
    public bool IsWindowsAuthenticationUsed
    {
      // The flag lives on the info, so it changes with every newly assigned RepositoryInfo.
      get { return tfsRepositoryInfo.IsWindowsAuthenticationUsed; }
      set
      {
        if (tfsRepositoryInfo.IsWindowsAuthenticationUsed == value)
        {
          return;
        }
        tfsRepositoryInfo.IsWindowsAuthenticationUsed = value;
        worker.IsWindowsAuthenticationUsed = IsStandardAuthentiactionUsed;
        if (tfsRepositoryInfo.IsWindowsAuthenticationUsed)
        {
          // Switching to Windows authentication drops any typed password. Switching back does not
          // restore it.
          GetAuthentication().Password = String.Empty;
        }
        // Both notifications are needed, because the standard flag is computed from this one and
        // has no setter of its own.
        OnPropertyChanged(() => IsWindowsAuthenticationUsed);
        OnPropertyChanged(() => IsStandardAuthentiactionUsed);
      }
    }

    [Bindable(true)]
    public bool IsStandardAuthentiactionUsed
    {
      get { return !IsWindowsAuthenticationUsed; }
    }

    public ICollection<string> GetServerUris()
    {
      return worker.Items;
    }

    public ICollection<string> GetUsers()
    {
      return worker.UsersCollection;
    }

    [Bindable(true)]
    public bool IsTfsInstalled
    {
      // The assembly check runs again on every read, and it also drives IsTfsNotInstalled.
      get { return TfsClient.CheckAssemblies(); }
    }

    [Bindable(true)]
    public bool IsTfsNotInstalled
    {
      get { return !IsTfsInstalled; }
    }

    public TfsRepositoryViewModel(IIocContainer container)
      : base(container)
    {
      NameViewModel = new RepositoryNameViewModel();
      SetAuthentication(new AuthenticationViewModel());
      DatabaseFolderViewModel = new DatabaseFolderViewModel();
      // The settings must exist before the RepositoryInfo assignment below, because that setter
      // loads into them. The handlers are attached first so that the name changes it causes are
      // tracked.
      worker = new ConnectionSettings(container);
      DatabaseFolderViewModel.PropertyChanged += DatabaseFolderViewModel_PropertyChanged;
      NameViewModel.PropertyChanged += NameViewModel_PropertyChanged;
      // The editor binds its controls before the dialog hands in the info: until then they show an empty one.
      RepositoryInfo = new TfsRepositoryInfo();
    }

    public override void TestConnectionAsync(params Action<bool>[] callbacks)
    {
      // Array.Resize gives the local parameter a new array with one extra slot, so the caller's
      // array is left alone and the base class receives all the callbacks plus this recorder.
      Array.Resize(ref callbacks, callbacks.Length + 1);
      callbacks[callbacks.Length - 1] = isSuccess =>
      {
        if (isSuccess)
        {
          worker.Add(ServerUri, GetAuthentication().User, tfsRepositoryInfo);
        }
      };
      base.TestConnectionAsync(callbacks);
    }

    public override bool Validate(ValidationType validationType)
    {
      bool success = NameViewModel.Validate(validationType);
      Uri uri;
      // Only an absolute address passes, so text without a scheme sets the error.
      ServerUriErrorText = Uri.TryCreate(ServerUri, UriKind.Absolute, out uri)
                ? null
                : SourceControlSR.ErrorNoValidUrlEntered;
      success &= string.IsNullOrEmpty(ServerUriErrorText);
      // The remote folder is put into local-or-repository form on every call, even when validation
      // fails.
      tfsRepositoryInfo.RemoteFolder = path.TranslatePath(tfsRepositoryInfo.RemoteFolder,
                                                          RepositoryPathType.LocalOrRepository);
      if (success && (validationType == ValidationType.Create || validationType == ValidationType.Edit))
      {
        worker.Add(ServerUri, GetAuthentication().User, tfsRepositoryInfo);
      }
      if (success && validationType != ValidationType.Browse)
      {
        // A separate path provider is built from the address and credentials with an empty folder,
        // only to split and translate the selected folder.
        var pathProvider = VersionControlFactory.CreatePath(
          VersionControlFactory.CreateRepositoryInfo(VersionControlType.Tfs,
            Convert.ToString(tfsRepositoryInfo.ServerUri),
            String.Empty,
            tfsRepositoryInfo.AuthenticationInfo.User,
            tfsRepositoryInfo.AuthenticationInfo.Password));
        // The first part of the split folder is taken as the team project. A folder with no parts
        // gets the error, with the translated empty string as the project name.
        var pathParts = pathProvider.SplitPath(DatabaseFolderViewModel.Folder);
        var projectName = pathProvider.TranslatePath(pathParts.Count == 0
          ? String.Empty
          : pathParts[0],RepositoryPathType.LocalOrRepository);
        DatabaseFolderViewModel.FolderErrorText = pathParts.Count == 0
          ? String.Format(CultureInfo.CurrentCulture, VersionControlSR.TeamProjectDoesNotExists, projectName)
          : null;
        // Any folder that splits into at least one part passes this check. The project itself is
        // not looked up here.
        success &= string.IsNullOrEmpty(DatabaseFolderViewModel.FolderErrorText);
      }
      return success;
    }

    public void BrowseFolder()
    {
      if (!Validate(ValidationType.Browse))
      {
        return;
      }
      string oldFolder = DatabaseFolderViewModel.Folder;
      // The info's remote folder is cleared before the dialog is built from the info. Only the
      // folder view model's folder is put back afterwards, not this value.
      RepositoryInfo.RemoteFolder = string.Empty;
      try
      {
        using (var form = new DatabaseScriptsFolderForm(GetIocContainer(), RepositoryInfo))
        {
          // Unlike the Subversion editor, the dialog has no owner and its selection is stored
          // untranslated. Cancel puts the previous folder back.
          DatabaseFolderViewModel.Folder = form.ShowDialog() == DialogResult.OK
                          ? form.SelectedFolder
                          : oldFolder;
        }
      }
      catch
      {
        // If the dialog throws, the old folder is restored before the exception continues upward.
        DatabaseFolderViewModel.Folder = oldFolder;
        throw;
      }
    }

    public void ShowLoggedUserName(CustomDisplayTextEventArgs e)
    {
      // Under Windows authentication the user box shows the logged-on Windows account. Otherwise
      // the text is left as it was.
      if (tfsRepositoryInfo != null && IsWindowsAuthenticationUsed)
      {
        e.DisplayText = WinUtils.GetLoggedUserName();
      }
    }

    private void SetServerUriInternal(string value)
    {
      // The full update still runs when the info's Uri is null or normalizes differently from the
      // typed text.
      if (string.Equals(worker.ServerUri, value) && tfsRepositoryInfo.ServerUri != null && tfsRepositoryInfo.ServerUri.ToString() == value)
      {
        return;
      }
      worker.ServerUri = value;
      Uri uri = null;
      Uri.TryCreate(value, UriKind.Absolute, out uri);
      // Unparsable text leaves the info's ServerUri null, while the raw text stays in the
      // settings.
      tfsRepositoryInfo.ServerUri = uri;
      if (IsNameSynced)
      {
        NameViewModel.Name = path.TranslatePath(DatabaseFolderViewModel.Folder, RepositoryPathType.ServerAbsolute);
      }
      if (worker.Items.Contains(value))
      {
        // A known address selects the first user in the settings' list, or null if there is none.
        GetAuthentication().User = worker.UsersCollection.FirstOrDefault();
      }
      ServerUriErrorText = null;
      OnPropertyChanged(() => ServerUri);
    }

    private void InitilializeServerUri()
    {
      if (string.IsNullOrEmpty(ServerUri))
      {
        // With no stored address, a fixed default collection address is applied through the
        // property so that the name is derived as well.
        ServerUri = "http://tfs:8080/defaultcollection";
      }
      else
      {
        // Reapplying the current text fills in the info's Uri, because the early return needs that
        // Uri to be set already.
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
        // An empty name, or one equal to the folder's server-absolute form, keeps following the
        // folder. Typing anything else stops that until the name again matches or is cleared.
        IsNameSynced = string.IsNullOrEmpty(NameViewModel.Name) || NameViewModel.Name == path.TranslatePath(DatabaseFolderViewModel.Folder, RepositoryPathType.ServerAbsolute);
      }
    }
  }
}
