/*
 * Connects to a Vault server through an Engine proxy and exposes the client's folder, history,
 * checkout, check-in and download operations. ConnectInternal must run first: it asks the server
 * which service version to use, builds an Engine for that version (possibly in a separate, cached
 * AppDomain), gives it the local and remote folders and logs in. Every later operation reads the
 * shared vault field and runs on the thread pool through Int, which wraps failures in
 * VersionControlException. DisconnectInternal releases the engine and sets the field back to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.SytaTor.VersionControl;
using VaultClientNetLib.ClientService;
using Devart.SytaTor.VersionControl.VaultProxy;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Threading.Tasks;
using System.Threading;
using Devart.SytaTor.VersionControl.UserInteractionHelper;
using VaultLib;

namespace Devart.SytaTor.VersionControl
{
	internal class VaultClient : VersionControlClientBase
	{
		/// <summary>
		/// Null until ConnectInternal succeeds and again after DisconnectInternal. Operations
		/// called while it is null fail inside Int and surface as VersionControlException.
		/// </summary>
		private Engine vault;

		private PathProvider pathProvider;
		/// <summary>
		/// Used by ExecuteWithRetries, so each wrapped action runs at most twice.
		/// </summary>
		private const int maxLoginAttempts = 2;
		public VaultClient(IRepositoryInfo repositoryInfo)
			: base(repositoryInfo)
		{
			// Translates repository paths into the server form the engine expects.
			this.pathProvider = new PathProvider(repositoryInfo, LocalFolder);
		}

		private VaultRepositoryInfo RepoInfo
		{
			get
			{
				return (VaultRepositoryInfo)this.RepositoryInfo;
			}
		}

		protected override async Task TestConnectionInternal(CancellationToken token)
		{
			// Fails with DatabaseFolderNotExist when the configured remote folder cannot be found
			// on the server.
			var pathExist = await VersionControlUtils.CheckRepositoryFolderExists(this, this.RepoInfo.RemoteFolder);
			if (!pathExist)
			{
				throw new VersionControlException(VersionControlSR.DatabaseFolderNotExist);
			}
		}

		protected override Task ConnectInternal(CancellationToken token)
		{
			return Task.Run(async () => 
			{
				try
				{
					// The -1 is always overwritten by GetServiceVersion before use. The resulting
					// key selects the entry in Engine.supportedVersions for CreateEngine and is
					// also passed to ConnectSafe.
					int domainIndex = -1;
					using (new CertificateAcceptHandler())
					{
						// The version probe and the login are each retried once on failure.
						ExecuteWithRetries(() =>  domainIndex = GetServiceVersion(this.RepoInfo.ServerUri.ToString()));
					 	vault = CreateEngine(domainIndex);
						vault.LocalFolder = this.LocalFolder;
						vault.DatabaseFolder = this.RepoInfo.RemoteFolder;

						ExecuteWithRetries(() => vault.ConnectSafe(this.RepoInfo.ServerUri.ToString(), this.RepoInfo.AuthenticationInfo.User, this.RepoInfo.AuthenticationInfo.Password, this.RepoInfo.Repository, domainIndex ));
					}

				}
				catch (Exception ex)
				{
					// On any failure, the partly created engine is released and the client is
					// marked disconnected, so a later connect starts clean.
					await DisconnectInternal(token);
					State = ClientState.Disconnected;
					throw new VersionControlException(ex);
				}
			});
		}

		protected override Task DisconnectInternal(CancellationToken token)
		{
			if (vault != null)
			{
				vault.Disconnect();
				vault = null;
			}

			return base.DisconnectInternal(token);
		}

		protected override Task InitializeInternal(CancellationToken token)
		{
			// Initialization is a checkout with no file name and no revision; the returned names
			// are discarded.
			return CheckOutInternal(token, null, null);
		}

		protected override async Task<string[]> GetSubfoldersInternal(CancellationToken token, string path)
		{
			string[] result = null;

			await Int(() => result = vault.GetSubfolders(pathProvider.TranslatePath(path, RepositoryPathType.Server)));
			return result;
		}

		/// <summary>
		/// Checks that a folder exists by listing its parent's subfolders and looking for an exact,
		/// case-sensitive match on the last segment. For example, "a/b" lists "a" and looks for
		/// "b". A path that splits into no segments counts as existing.
		/// </summary>
		private async Task<bool> ExistsInternal(string testPath)
		{
			string[] subfolders = null;
			var splitFolders = Devart.SytaTor.VersionControl.VersionControlFactory.CreatePath(this.RepositoryInfo).SplitPath(testPath);
			if (splitFolders.Count == 0)
				return true;

			var folderName = splitFolders[splitFolders.Count - 1];
			await Int(() => subfolders = vault.GetSubfolders(pathProvider.TranslatePath(RepositoryPath.GetFolder(testPath), RepositoryPathType.Server)));
			return subfolders != null && !string.IsNullOrEmpty(subfolders.FirstOrDefault(p => p == folderName));
		}


		/// <summary>
		/// Leading '$' and '/' are stripped, then the loop walks upward collecting missing folders
		/// until it reaches an existing ancestor or GetFolder returns its input. For target a/b/c
		/// with only a existing, it collects [a/b/c, a/b]. Reversing that gives [a/b, a/b/c], so
		/// parents are created first.
		/// </summary>
		protected override async Task CreateFolderInternal(CancellationToken token, string path, string name, string comment)
		{
			string test = pathProvider.CombinePaths(new[] { path.TrimStart('$', '/'), name }, RepositoryPathType.Server);
			var folders = new List<string>();

			while (!await ExistsInternal(test))
			{
				folders.Add(test);
				var parent = RepositoryPath.GetFolder(test);
				if (parent == test)
					break;

				test = parent;
			}
			folders.Reverse();

			await Int(() => vault.CreateFolder(folders, comment));
		}

		protected override async Task<IRevision[]> GetHistoryInternal(CancellationToken token, string fileName)
		{
			IRevision[] result = null;
			var splitName = this.pathProvider.SplitPath(fileName);
			// Prefixing the remote folder turns the caller's relative path into a full repository
			// path.
			splitName.Insert(0, this.RepoInfo.RemoteFolder);
			await Int(() =>
			{
				using (new CertificateAcceptHandler())
				{
					result = vault.GetHistory(this.pathProvider.CombinePaths(splitName, RepositoryPathType.Repository));
				}
			});
			return result;
		}

		protected override async Task<string[]> CheckOutInternal(CancellationToken token, string fileName, IRevision revision)
		{
			string[] result = null;
			await Int(() =>
			{
				using (new CertificateAcceptHandler())
				{
				 	result = vault.CheckOut(fileName, revision);
				}
			});
			return result;
		}

		protected override Task RevertInternal(CancellationToken token, IEnumerable<string> fileNames = null)
		{
			return Int(() => 
			{
				using (new CertificateAcceptHandler())
				{
					vault.Revert(fileNames);
				}
			});
		}

		protected override async Task CheckInInternal(CancellationToken token, IList<IRevisionItem> changeset, string comment)
		{
			changeset = FilterNonContentDeletions(changeset);

			await Int(() =>
			{
				using (new CertificateAcceptHandler())
				{
					vault.CheckIn(changeset, comment);
				}
			});
		}

		/// <summary>
		/// Drops each file deletion whose parent directory is itself deleted in the same changeset;
		/// every other item is kept in its original order. For example, deleting folder "x" and
		/// file "x/f.sql" leaves only the folder deletion. The directory comes from
		/// Path.GetDirectoryName and is matched exactly against the deleted folder paths.
		/// </summary>
		private static IList<IRevisionItem> FilterNonContentDeletions(IList<IRevisionItem> changeSet)
		{
			var folders = changeSet
				.Where(item => item.ChangeType == ChangeType.Delete && item.ItemType == RevisionItemType.Folder)
				.Select(item => item.Path)
				.ToArray();

			return changeSet.Where(item => item.ChangeType != ChangeType.Delete
				|| item.ItemType != RevisionItemType.File
				|| !(folders.Contains(System.IO.Path.GetDirectoryName(item.Path))))
				.ToList();
		}

		protected override async Task<string> GetFileTextInternal(CancellationToken token, string path, string revisionId = null)
		{
			string result = null;
			var splitName = this.pathProvider.SplitPath(path);
            // The same remote-folder prefixing as in GetHistoryInternal, so revisionId is applied
            // to a full repository path.
            splitName.Insert(0, this.RepoInfo.RemoteFolder);
			await Int(() =>
			{
				using (new CertificateAcceptHandler())
				{
					result = vault.GetFileTextInternal(pathProvider.CombinePaths(splitName, RepositoryPathType.Repository), revisionId);
				}
			});
			return result;
		}

		protected override async Task<string[]> GetFileNamesInternal(CancellationToken token, string path, string revisionId)
		{
			string[] result = null;
			await Int(() =>
			{
				using (new CertificateAcceptHandler())
				{
					result = vault.GetFileNames();
				}
			});
			return result;
		}

		protected override async Task DownloadFilesInternal(CancellationToken token, string destinationPath, string revisionId)
		{
			await Int(() =>
			{
				using (new CertificateAcceptHandler())
				{
					vault.DownloadFilesInternal(destinationPath, revisionId, null);
				}
			});
		}

		protected override async Task<string> DownloadFileInternal(CancellationToken token, string destinationPath, string revisionId, string fileName)
		{
			await Int(() =>
			{
				using (new CertificateAcceptHandler())
				{
					vault.DownloadFilesInternal(destinationPath, revisionId, fileName);
				}
			});
			// Returns the local path only when a single file was requested; a whole-folder
			// download returns null.
			return String.IsNullOrEmpty(fileName) ? null : Path.Combine(destinationPath, fileName);
		}

		protected override async Task<bool> PingInternal(CancellationToken token)
		{
			// Any failure propagates as an exception, so true is returned only when the root
			// listing succeeds.
			await GetSubfoldersInternal(token, string.Empty);
			return true;
		}

		/// <summary>
		/// Runs the action on the thread pool and wraps every exception, even a
		/// VersionControlException, in a new VersionControlException.
		/// </summary>
		static Task Int(Action action)
		{
			return Task.Run(() => 
			{
				try
				{
					action();
				}
				catch (Exception ex)
				{
					throw new VersionControlException(ex);
				}
			});
		}

		internal string[] GetRepositoryNames()
		{
			// Not routed through Int, so it requires a connected engine and does not wrap errors.
			return vault.ListRepositoryNames();
		}

		/// <summary>
		/// Sends every key of Engine.supportedVersions to the server's VaultService.asmx endpoint
		/// and returns the first version the server reports as valid.
		/// </summary>
		private static int GetServiceVersion(string serverUri)
		{
			using (var vaultService = new VaultService())
			{
				vaultService.Url = serverUri + "/VaultService.asmx";
				var versions = Engine.supportedVersions.Keys.ToArray();

				int[] validVersions;
				try
				{
					validVersions = vaultService.ValidateServiceVersions(versions);
				}
				catch(Exception e)
				{
					throw new VersionControlException(e.Message, e);
				}

				return validVersions[0];
			}
		}

		/// <summary>
		/// When the version's cached domain is the current one, a plain Engine is returned.
		/// Otherwise a separate AppDomain is created once, probing the version's subfolder and
		/// configured from the embedded bindingConfig.xml. It is cached in the static
		/// supportedVersions, and the Engine is created there as a cross-domain proxy. Later
		/// connects with the same key reuse that domain.
		/// </summary>
		private Engine CreateEngine(int i)
		{
			if (Engine.supportedVersions[i].CachedDomain == AppDomain.CurrentDomain)
				return new Engine();

			if (Engine.supportedVersions[i].CachedDomain == null)
			{
				var basePath = Path.GetDirectoryName(typeof(Engine).Assembly.Location);
				var setup = new AppDomainSetup();
				setup.ApplicationBase = basePath;
				setup.PrivateBinPath = Engine.supportedVersions[i].Subfolder;

				string config;
				using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(VersionControl.VaultProxy.Engine).Namespace + ".bindingConfig.xml")))
				{
					config = reader.ReadToEnd();
				}
				// The embedded resource is a format string whose placeholder is filled with the
				// version's ExactVaultVersion.
				config = string.Format(config, Engine.supportedVersions[i].ExactVaultVersion.ToString());
				setup.SetConfigurationBytes(System.Text.Encoding.Default.GetBytes(config));

				var domain = AppDomain.CreateDomain(i.ToString() + "# Vault Shadow", null, setup);
				// The resolver is attached before the domain is cached, so every later use of that
				// domain has it in place.
				domain.AssemblyResolve += Engine.DomainAssemblyResolve;
				Engine.supportedVersions[i].CachedDomain = domain;
			}

			return (Engine)Engine.supportedVersions[i].CachedDomain.CreateInstanceAndUnwrap(
				typeof(VersionControl.VaultProxy.Engine).Assembly.FullName,
				typeof(VersionControl.VaultProxy.Engine).FullName);
		}

		private static void ExecuteWithRetries(Action action)
		{
			// The counter runs down from maxLoginAttempts. A failure with 2 attempts left is
			// swallowed and the action is retried; a failure on the last attempt is rethrown
			// unchanged, keeping its stack.
			for (var nAttempt = maxLoginAttempts; nAttempt > 0; nAttempt--)
			{
				try
				{
					action();
					return;
				}
				catch
				{
					if (nAttempt == 1)
						throw;
				}
			}
		}

	}
}
