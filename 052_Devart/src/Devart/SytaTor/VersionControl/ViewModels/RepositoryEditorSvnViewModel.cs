/*
 * Backs the repository editor for a Subversion connection: the URL text lives in a
 * RepositoryUrlProvider and is parsed into the SvnRepositoryInfo held by the base class, and a
 * folder sub-view-model holds the database scripts folder inside the repository. While
 * needGenerateName is set, changes to the URL or to that folder regenerate the repository name
 * from the folder. Validation checks the name and requires an absolute URL, and successful create,
 * edit or connection tests record the URL and user as recently used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.SytaTor.Forms;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl.ViewModels
{
	public class RepositoryEditorSvnViewModel : RepositoryEditorViewModel
	{
		private string serverUriErrorText;
		private readonly RepositoryUrlProvider urlProvider;
		private readonly IVersionControlPath path;
		private readonly AuthenticationInfoViewModel authenticationViewModel;
		private readonly RepositoryDatabaseFolderViewModel databaseFolderViewModel;

		public RepositoryEditorSvnViewModel(IIocContainer container, IRepositoryInfo repositoryInfo)
			: base(container, repositoryInfo)
		{
			authenticationViewModel = new AuthenticationInfoViewModel();
			databaseFolderViewModel = new RepositoryDatabaseFolderViewModel(repositoryInfo);
			urlProvider = new RepositoryUrlProvider(container);
			// Subscribed so that folder edits can regenerate the name.
			DatabaseFolderViewModel.PropertyChanged += OnDatabaseFolderViewModelPropertyChanged;
			path = VersionControlFactory.CreatePath(RepositoryInfo);
			AuthenticationViewModel.AuthenticationInfo = SvnRepositoryInfo.AuthenticationInfo;
			urlProvider.AddRecentlyUsed(repositoryInfo);
			// Without a stored URI, SetServerUri falls back to the provider's current URL or a
			// fixed default.
			if (SvnRepositoryInfo.ServerUri !=  null)
			{
				ServerUri = SvnRepositoryInfo.ServerUri.ToString();
			}
			else
			{
				SetServerUri();
			}
		}

		#region Public properties

		[Bindable(true)]
		public string ServerUri
		{
			get { return urlProvider.Url; }
			set { SetUrl(value); }
		}

		[Bindable(true)]
		public string ServerUriErrorText
		{
			get { return serverUriErrorText; }
			set
			{
				if (serverUriErrorText != value)
				{
					serverUriErrorText = value;
					OnPropertyChanged("ServerUriErrorText");
				}
			}
		}

		public AuthenticationInfoViewModel AuthenticationViewModel
		{
			get { return authenticationViewModel; }
		}

		public RepositoryDatabaseFolderViewModel DatabaseFolderViewModel
		{
			get { return databaseFolderViewModel; }
		}

		public ICollection<string> Users
		{
			get { return urlProvider.Users; }
		}

		public ICollection<string> Urls
		{
			get { return urlProvider.Urls; }
		}

		protected override string DefaultRepositoryName
		{
			get { return path.TranslatePath(DatabaseFolderViewModel.Folder, RepositoryPathType.DisplayName); }
		}

		#endregion

		private SvnRepositoryInfo SvnRepositoryInfo
		{
			get { return (SvnRepositoryInfo) RepositoryInfo; }
		}

		#region Public methods

		public override async Task<bool> TestConnectionAsync()
		{
			bool succeeded = await base.TestConnectionAsync();
			if (succeeded)
			{
				urlProvider.AddRecentlyUsed(ServerUri, AuthenticationViewModel.User, RepositoryInfo);
			}
			return succeeded;
		}

		public override bool Validate(ValidationType validationType)
		{
			bool isValid = NameViewModel.Validate(validationType);
			// Only absolute URIs pass here; null or relative text produces the error.
			ServerUriErrorText = !Uri.TryCreate(ServerUri, UriKind.Absolute, out Uri uri) ? SourceControlSR.ErrorNoValidUrlEntered : null;
			isValid &= string.IsNullOrEmpty(ServerUriErrorText);
			if (isValid && (validationType == ValidationType.Create || validationType == ValidationType.Edit))
			{
				urlProvider.AddRecentlyUsed(ServerUri, AuthenticationViewModel.User, RepositoryInfo);
			}
			return isValid;
		}

		/// <summary>
		/// Browsing needs a valid name and URL first; the chosen folder is turned into a
		/// repository-root path before it is stored, and storing it can regenerate the name.
		/// </summary>
		public void BrowseDatabaseFolder(Form owner)
		{
			if (!Validate(ValidationType.Browse))
			{
				return;
			}
			using (DatabaseScriptsFolderForm browser = new DatabaseScriptsFolderForm(Container, RepositoryInfo))
			{
				if (browser.ShowDialog(owner) == DialogResult.OK)
				{
					DatabaseFolderViewModel.Folder = path.TranslatePath(browser.SelectedFolder, RepositoryPathType.RepositoryRoot);
				}
			}
		}

		private void SetUrl(string url)
		{
			// Returns early only when the provider URL and the stored URI text both match this
			// value.
			if (urlProvider.Url == url && SvnRepositoryInfo.ServerUri != null && SvnRepositoryInfo.ServerUri.ToString() == url)
			{
				return;
			}
			urlProvider.SetUrl(url);
			// The parse result is not checked: text that fails to parse stays in the provider
			// while the stored ServerUri becomes null, and Validate later reports it.
			Uri.TryCreate(url, UriKind.Absolute, out Uri uri);
			SvnRepositoryInfo.ServerUri = uri;
			if (needGenerateName)
			{
				NameViewModel.Name = path.TranslatePath(DatabaseFolderViewModel.Folder, RepositoryPathType.DisplayName);
			}
			// A URL known to the provider fills the user with the first recent user it reports.
			if (urlProvider.Urls.Contains(url))
			{
				AuthenticationViewModel.User = urlProvider.Users.FirstOrDefault();
			}
			ServerUriErrorText = null;
			OnPropertyChanged("ServerUri");
		}

		private void SetServerUri()
		{
			// An empty provider URL is replaced by a fixed default; otherwise the provider's URL
			// goes through SetUrl so the info receives it.
			if (string.IsNullOrEmpty(ServerUri))
			{
				ServerUri = "https://svn.server.com/svn/MyRepository";
			}
			else
			{
				SetUrl(ServerUri);
			}
		}

		#endregion

		private void OnDatabaseFolderViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only Folder changes matter here, and only while generation is on.
			if (e.PropertyName == "Folder" && needGenerateName)
			{
				NameViewModel.Name = path.TranslatePath(DatabaseFolderViewModel.Folder, RepositoryPathType.DisplayName);
			}
		}
	}
}
