/*
 * Maps a VersionControlType to the matching concrete client, repository info, path and
 * serialization model, with one switch per kind of object. Every switch throws
 * NotImplementedException for a type it does not list. Methods that take a repository info choose
 * by its VersionControl property, so the results match only while each info class reports its own
 * type. A new backend needs a case in every switch.
 */
using System;

namespace Devart.SytaTor.VersionControl
{
	public static class VersionControlFactory
	{
		/// <summary>
		/// The info object is passed to the client unchanged; its type only picks the client class.
		/// </summary>
		public static IVersionControlClient CreateClient(IRepositoryInfo repositoryInfo)
		{
			switch (repositoryInfo.VersionControl)
			{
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
				    return new GitClient(repositoryInfo);
				case VersionControlType.Mercurial:
					return new MercurialClient(repositoryInfo);
				case VersionControlType.CommandLine:
			        return new CommandLineClient(repositoryInfo);
				default:
					throw new NotImplementedException(repositoryInfo.VersionControl.ToString());
			}
		}

		/// <summary>
		/// Returns an info object with default settings for the chosen type.
		/// </summary>
		public static IRepositoryInfo CreateRepositoryInfo(VersionControlType vcType)
		{
			switch (vcType)
			{
				case VersionControlType.Svn:
					return new SvnRepositoryInfo();
				case VersionControlType.Tfs:
					return new TfsRepositoryInfo();
				case VersionControlType.Vault:
					return new VaultRepositoryInfo();
				case VersionControlType.WorkingFolder:
					return new WorkingFolderRepositoryInfo();
				case VersionControlType.Perforce:
					return new PerforceRepositoryInfo();
				case VersionControlType.Git:
			        return new GitRepositoryInfo();
				case VersionControlType.Mercurial:
					return new MercurialRepositoryInfo();
				case VersionControlType.CommandLine:
			        return new CommandLineRepositoryInfo();
			    default:
					throw new NotImplementedException(vcType.ToString());
			}
		}

		/// <summary>
		/// Svn, Tfs and Vault parse serverUri into a Uri, which throws on null or malformed text,
		/// while Perforce and Git keep it as a string. Git gets no credentials, and WorkingFolder,
		/// Mercurial and CommandLine ignore every extra argument.
		/// </summary>
		public static IRepositoryInfo CreateRepositoryInfo(VersionControlType vcType, string serverUri, string databaseFolder, string user, string password)
		{
			switch (vcType)
			{
				case VersionControlType.Svn:
					// The nested initializer sets User and Password on the AuthenticationInfo
					// object the new info already holds instead of assigning a new one.
					return new SvnRepositoryInfo
					{
						ServerUri = new Uri(serverUri),
						RemoteFolder = databaseFolder,
						AuthenticationInfo =
						{
							User = user,
							Password = password
						}
					};
				case VersionControlType.Tfs:
					return new TfsRepositoryInfo
					{
						ServerUri = new Uri(serverUri),
						RemoteFolder = databaseFolder,
						AuthenticationInfo =
						{
							User = user,
							Password = password
						}
					};
				case VersionControlType.Vault:
					return new VaultRepositoryInfo
					{
						ServerUri = new Uri(serverUri),
						RemoteFolder = databaseFolder,
						AuthenticationInfo =
						{
							User = user,
							Password = password
						}
					};
				case VersionControlType.WorkingFolder:
					return new WorkingFolderRepositoryInfo();
				case VersionControlType.Perforce:
					return new PerforceRepositoryInfo()
					{
						ServerUri = serverUri,
						RemoteFolder = databaseFolder,
						AuthenticationInfo =
						{
							User = user,
							Password = password
						}
					};
				case VersionControlType.Git:
				return new GitRepositoryInfo()
				{
					ServerUri = serverUri,
					RemoteFolder = databaseFolder
				};
				case VersionControlType.Mercurial:
					return new MercurialRepositoryInfo();
				case VersionControlType.CommandLine:
			        return new CommandLineRepositoryInfo();
			    default:
					throw new NotImplementedException(vcType.ToString());
			}
		}

		/// <summary>
		/// Uses the local folder stored on the repository info.
		/// </summary>
		public static IVersionControlPath CreatePath(IRepositoryInfo repositoryInfo) => CreatePath(repositoryInfo, repositoryInfo.LocalFolder);

		public static IVersionControlPath CreatePath(IRepositoryInfo repositoryInfo, string localFolder)
		{
			switch (repositoryInfo.VersionControl)
			{
				case VersionControlType.Tfs:
					return new TfsPath(repositoryInfo, localFolder);
				case VersionControlType.Svn:
					return new SvnPath(repositoryInfo, localFolder);
				case VersionControlType.Vault:
					return new VaultPath(repositoryInfo, localFolder);
				case VersionControlType.WorkingFolder:
			    // CommandLine repositories share the plain working-folder path type.
			    case VersionControlType.CommandLine:
					return new WorkingFolderPath(repositoryInfo, localFolder);
				case VersionControlType.Perforce:
					return new PerforcePath(repositoryInfo, localFolder);
				case VersionControlType.Git:
			        return new GitPath(repositoryInfo, localFolder);
				case VersionControlType.Mercurial:
					return new MercurialPath(repositoryInfo, localFolder);
				default:
					// Unlike the other switches, this exception does not include the type name.
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// The model must match the info's class, because model constructors such as the Vault one
		/// cast the info they receive.
		/// </summary>
		internal static RepositoryInfoBaseSerializationModel CreateSerializationModel(IRepositoryInfo repositoryInfo)
		{
			switch (repositoryInfo.VersionControl)
			{
				case VersionControlType.Tfs:
					return new TfsRepositoryInfoSerializationModel(repositoryInfo);
				case VersionControlType.Svn:
					return new SvnRepositoryInfoSerializationModel(repositoryInfo);
				case VersionControlType.Perforce:
					return new PerforceRepositoryInfoSerializationModel(repositoryInfo);
				case VersionControlType.Vault:
					return new VaultRepositoryInfoSerializationModel(repositoryInfo);
				case VersionControlType.Git:
					return new GitRepositoryInfoSerializationModel(repositoryInfo);
				case VersionControlType.Mercurial:
					return new MercurialRepositoryInfoSerializationModel(repositoryInfo);
				case VersionControlType.WorkingFolder:
					return new WorkingFolderRepositoryInfoSerializationModel(repositoryInfo);
				case VersionControlType.CommandLine:
			        return new CommandLineRepositoryInfoSerializationModel(repositoryInfo);
			    default:
					throw new NotImplementedException(repositoryInfo.VersionControl.ToString());
			}
		}
	}
}
