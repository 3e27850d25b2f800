/*
 * Maps a VersionControlType to the matching client, repository info, path or serialization model,
 * using a switch over the eight types listed; any other value throws NotImplementedException. The
 * serializer uses CreateSerializationModel when writing and CreateRepositoryInfo when reading. A
 * new type therefore needs a case in each switch plus an entry in
 * RepositoryInfoSerializer.AvailableModels.
 */
using System;
using Devart.SytaTor.VersionControl.VaultProxy;

namespace Devart.SytaTor.VersionControl {
	public static class VersionControlFactory {
		/// <summary>
		/// The client is chosen from the repository's own VersionControl value and receives the
		/// same object.
		/// </summary>
		public static IVersionControlClient CreateClient(IRepositoryInfo repositoryInfo) {
			switch (repositoryInfo.VersionControl) {
				case VersionControlType.Svn:
					return new SvnClient(repositoryInfo);
				case VersionControlType.Tfs:
					return new TfsClient(repositoryInfo);
				case VersionControlType.Vault:
					return new VaultClient(repositoryInfo);
				case VersionControlType.WorkingFolder:
					return new WorkingFolderClient(repositoryInfo);
				case VersionControlType.Perforce:
					return new PerforceClient(repositoryInfo);
				case VersionControlType.Git:
					return new Clients.Git.GitClient(repositoryInfo);
				case VersionControlType.Mercurial:
					return new MercurialClient(repositoryInfo);
				case VersionControlType.CommandLine:
					return new CommandLineClient(repositoryInfo);
				default:
					throw new NotImplementedException(repositoryInfo.VersionControl.ToString());
			}
		}
		/// <summary>
		/// Returns an empty object of each type for callers such as deserialization to fill in.
		/// </summary>
		public static IRepositoryInfo CreateRepositoryInfo(VersionControlType vcType) {
			switch (vcType) {
				case VersionControlType.Tfs: {
						return new TfsRepositoryInfo();
					}
				case VersionControlType.Svn: {
						return new SvnRepositoryInfo();
					}
				case VersionControlType.Vault: {
						return new VaultRepositoryInfo();
					}
				case VersionControlType.WorkingFolder: {
						return new WorkingFolderRepositoryInfo();
					}
				case VersionControlType.Perforce: {
						return new PerforceRepositoryInfo();
					}
				case VersionControlType.Git: {
						return new GitRepositoryInfo();
					}
				case VersionControlType.Mercurial: {
						return new MercurialRepositoryInfo();
					}
				case VersionControlType.CommandLine: {
						return new CommandLineRepositoryInfo();
					}
				default: {
						throw new NotImplementedException(vcType.ToString());
					}
			}
		}

		/// <summary>
		/// Tfs, Svn and Vault parse serverUri into a Uri, which throws UriFormatException on
		/// relative or malformed text and ArgumentNullException on null. Perforce keeps the raw
		/// string. WorkingFolder, Git, Mercurial and CommandLine ignore every argument and return
		/// an empty object.
		/// </summary>
		public static IRepositoryInfo CreateRepositoryInfo(VersionControlType vcType, string serverUri, string databaseFolder, string user, string password) {
			switch (vcType) {
				case VersionControlType.Tfs: {
						// The nested initializer sets User and Password on the authentication
						// object the new info already holds rather than replacing it, so the
						// constructor must have created that object.
						return new TfsRepositoryInfo() { ServerUri = new Uri(serverUri), RemoteFolder = databaseFolder, TfsAuthenticationInfo = { User = user, Password = password } };
					}
				case VersionControlType.Svn: {
						return new SvnRepositoryInfo() { ServerUri = new Uri(serverUri), RemoteFolder = databaseFolder, AuthenticationInfo = { User = user, Password = password } };
					}
				case VersionControlType.Vault: {
						return new VaultRepositoryInfo() { ServerUri = new Uri(serverUri), RemoteFolder = databaseFolder, AuthenticationInfo = { User = user, Password = password } };
					}
				case VersionControlType.WorkingFolder: {
						return new WorkingFolderRepositoryInfo();
					}
				case VersionControlType.Perforce: {
						return new PerforceRepositoryInfo() { ServerUri = serverUri, RemoteFolder = databaseFolder, AuthenticationInfo = { User = user, Password = password } };
					}
				case VersionControlType.Git: {
						return new GitRepositoryInfo();
					}
				case VersionControlType.Mercurial: {
						return new MercurialRepositoryInfo();
					}
				case VersionControlType.CommandLine: {
						return new CommandLineRepositoryInfo();
					}
				default: {
						throw new NotImplementedException(vcType.ToString());
					}
			}
		}
		/// <summary>
		/// CommandLine shares WorkingFolderPath with working folders. Every other case casts the
		/// info to its own class, so an object whose VersionControl disagrees with its class throws
		/// InvalidCastException.
		/// </summary>
		public static IVersionControlPath CreatePath(IRepositoryInfo repositoryInfo, string localFolder) {
			switch (repositoryInfo.VersionControl) {
				case VersionControlType.Tfs: {
						return new TfsPath((TfsRepositoryInfo)repositoryInfo, localFolder);
					}
				case VersionControlType.Svn: {
						return new SvnPath((SvnRepositoryInfo)repositoryInfo, localFolder);
					}
				case VersionControlType.Vault: {
						return new VaultPath((VaultRepositoryInfo)repositoryInfo, localFolder);
					}
				case VersionControlType.WorkingFolder:
				case VersionControlType.CommandLine: {
						return new WorkingFolderPath(repositoryInfo, localFolder);
					}
				case VersionControlType.Perforce: {
						return new PerforcePath((PerforceRepositoryInfo)repositoryInfo, localFolder);
					}
				case VersionControlType.Git: {
						return new Clients.Git.GitPath((GitRepositoryInfo)repositoryInfo, localFolder);
					}
				case VersionControlType.Mercurial: {
						return new MercurialPath((MercurialRepositoryInfo)repositoryInfo, localFolder);
					}
				default:
					throw new NotImplementedException();
			}
		}
		/// <summary>
		/// Each case hands the live object to the model's copying constructor, which casts it to
		/// its own class and copies the shared fields first.
		/// </summary>
		internal static RepositoryInfoBaseSerializationModel CreateSerializationModel(IRepositoryInfo repoInfo) {
			var vcType = repoInfo.VersionControl;
			switch (vcType) {
				case VersionControlType.Tfs: {
						return new TfsRepositoryInfoSerializationModel(repoInfo);
					}
				case VersionControlType.Svn: {
						return new SvnRepositoryInfoSerializationModel(repoInfo);
					}
				case VersionControlType.Perforce: {
						return new PerforceRepositoryInfoSerializationModel(repoInfo);
					}
				case VersionControlType.Vault: {
						return new VaultRepositoryInfoSerializationModel(repoInfo);
					}
				case VersionControlType.Git: {
						return new GitRepositoryInfoSerializationModel(repoInfo);
					}
				case VersionControlType.Mercurial: {
						return new MercurialRepositoryInfoSerializationModel(repoInfo);
					}
				case VersionControlType.WorkingFolder: {
						return new WorkingFolderRepositoryInfoSerializationModel(repoInfo);
					}
				case VersionControlType.CommandLine: {
						return new CommandLineRepositoryInfoSerializationModel(repoInfo);
					}
				default: {
						throw new NotImplementedException(repoInfo.VersionControl.ToString());
					}
			}
		}
	}
}
