/*
 * Static helpers shared by the version-control code: creating revision items, checking whether a
 * server folder exists, answering which features each version-control type supports, building
 * display names, testing connections with cancellation, filtering names by wildcard masks, finding
 * certificates and creating temporary folders. Most of the capability checks depend only on the
 * VersionControlType of the repository or the given value. Connection checks build a client
 * through the factory, and in TestConnection the client is disposed at the end.
 */
using Devart.Shell;

namespace Devart.SytaTor.VersionControl
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Security.Cryptography.X509Certificates;
	using System.Text;
	using System.Threading;
	public static class VersionControlUtils
	{
		public static IRevisionItem CreateRevisionItem(RevisionItemType type, ChangeType changeType, string nativeChangeTypeText, string path, string oldPath)
		{
			return new RevisionItem(type, changeType, nativeChangeTypeText, path, oldPath);
		}

		/// <summary>
		/// The path is split into segments; the last one is compared case-insensitively with the
		/// subfolders of the path built from the others. For "a/b/c" the subfolders of server path
		/// "a/b" are searched for "c". The connection is opened if it is disconnected and stays
		/// open afterwards.
		/// </summary>
		public static bool CheckRepositoryFolderExists(IVersionControlClient connection, string path)
		{
			Guard.ArgumentNotNull(connection, "connection");

			IVersionControlPath repositoryPath = VersionControlFactory.CreatePath(connection.RepositoryInfo, connection.RepositoryInfo.LocalFolder);
			IList<string> folders = repositoryPath.SplitPath(path);
			if (folders.Count == 0)
				return true; // existent root directory

			string folder = folders.Last();
			folders.RemoveAt(folders.Count - 1);
			if (connection.State == ClientState.Disconnected)
				connection.Connect();

			var subFolders = connection.GetSubfolders(repositoryPath.CombinePaths(folders, RepositoryPathType.ServerPath));
			foreach (var subfolder in subFolders)
			{
				if (string.Equals(folder, subfolder, StringComparison.OrdinalIgnoreCase))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Every type except WorkingFolder is treated as supporting comments.
		/// </summary>
		public static bool IsCommentSupported(IRepositoryInfo repositoryInfo)
		{
			return repositoryInfo.VersionControl != VersionControlType.WorkingFolder;
		}
		/// <summary>
		/// Mercurial and DVCS allow it only when a local folder is set; any type not listed returns
		/// false.
		/// </summary>
		public static bool IsMultipleConnectionsAllowed(IRepositoryInfo repositoryInfo)
		{
			Guard.ArgumentNotNull(repositoryInfo, "repositoryInfo");

			switch (repositoryInfo.VersionControl)
			{
				case VersionControlType.Perforce:
				case VersionControlType.Subversion:
					return false;
				case VersionControlType.TFS:
				case VersionControlType.VaultWebservice:
				case VersionControlType.WorkingFolder:
					return true;
				case VersionControlType.Mercurial:
				case VersionControlType.DVCS:
					return repositoryInfo.LocalFolder != null;
				default:
					return false;
			}
		}
		public static bool IsGetFilesSupported(IRepositoryInfo repositoryInfo)
		{
			Guard.ArgumentNotNull(repositoryInfo, "repositoryInfo");
			var vcType = repositoryInfo.VersionControl;
			return vcType == VersionControlType.TFS || vcType == VersionControlType.VaultWebservice;
		}

		public static bool IsDownloadConcreteFilesSupported(IRepositoryInfo repositoryInfo)
		{
			Guard.ArgumentNotNull(repositoryInfo, "repositoryInfo");
			var vcType = repositoryInfo.VersionControl;
			return vcType == VersionControlType.TFS || vcType == VersionControlType.VaultWebservice;
		}

		/// <summary>
		/// Accepts any type except Subversion, Mercurial and DVCS.
		/// </summary>
		public static bool IsCreateFolderSupportedByClient(VersionControlType versionControlType)
		{
			return versionControlType != VersionControlType.Subversion && versionControlType != VersionControlType.Mercurial && versionControlType != VersionControlType.DVCS;
		}

		public static bool IsHistorySupported(VersionControlType versionControlType)
		{
			switch (versionControlType)
			{
				case VersionControlType.WorkingFolder:
				case VersionControlType.CommandLine:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// The folder is a random name placed under the SourceFolderRoot option; the extension of
		/// the random file name is dropped, so "abcd1234.xyz" gives "abcd1234". The folder is not
		/// created here.
		/// </summary>
		public static string GetNewRepositoryLocalFolder()
		{
			var sourceControlOptions = ServiceManager.Options.GetOptionGroup("SourceControl");
			var sourceFolderRoot = sourceControlOptions.GetValue<string>("SourceFolderRoot");

			return Path.Combine(sourceFolderRoot, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()));
		}

		/// <summary>
		/// Runs the blocking test on the thread pool; passing the token to Task.Run also keeps the
		/// work from starting if the token is already cancelled.
		/// </summary>
		public static System.Threading.Tasks.Task TestConnectionAsync(IRepositoryInfo repositoryInfo, CancellationToken cancellationToken) => System.Threading.Tasks.Task.Run(() => repositoryInfo.TestConnection(cancellationToken), cancellationToken);

		/// <summary>The names that match one of the masks (* and ?, case ignored); no masks keep every name.</summary>
		public static string[] ApplyFilter(string[] names, string[] masks) => masks == null || masks.Length == 0 ? names : System.Array.FindAll(names, name => System.Array.Exists(masks, mask => System.Text.RegularExpressions.Regex.IsMatch(System.IO.Path.GetFileName(name), "^" + System.Text.RegularExpressions.Regex.Escape(mask).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)));

		/// <summary>
		/// Cancelling the token calls client.Cancel while the test runs; the client must derive
		/// from VersionControlClientBase.
		/// </summary>
		public static void TestConnection(this IRepositoryInfo repositoryInfo, CancellationToken cancellationToken)
		{
			IVersionControlClient client = VersionControlFactory.CreateClient(repositoryInfo);
			CancellationTokenRegistration registration = cancellationToken.Register(client.Cancel);
			try
			{
				((VersionControlClientBase)client).TestConnection();
			}
			catch (OperationCanceledException)
			{
				// A cancellation exception is rethrown as the token's own exception when this
				// token was cancelled; otherwise the original exception is rethrown.
				cancellationToken.ThrowIfCancellationRequested();
				throw;
			}
			finally
			{
				// Disposing the registration first stops the Cancel callback before the client is
				// disposed.
				registration.Dispose();
				client.TryDispose();
			}
		}

		public static string GetVersionControlTypeDisplayName(VersionControlType type)
		{
			switch (type)
			{
				case VersionControlType.CommandLine:
					return SourceControlSR.CommandLineDisplayName;
				case VersionControlType.WorkingFolder:
					return SourceControlSR.WorkingFolderDisplayName;
				default:
					// Other types use the enum member's Description attribute, or an empty string
					// when it has none.
					return GetEnumDescription(type);
			}
		}

		public static string GetVersionControlTypeNameFromRepositoryInfo(IRepositoryInfo repositoryInfo)
		{
			VersionControlType type = repositoryInfo.VersionControl;
			if (type != VersionControlType.CommandLine)
			{
				return GetVersionControlTypeDisplayName(repositoryInfo.VersionControl);
			}
			// CommandLine repositories report the name of their own configuration; the cast
			// expects a CommandLineRepositoryInfo.
			return ((CommandLineRepositoryInfo)repositoryInfo).Config.Name;
		}

		/// <summary>
		/// Retrieves the certificate.
		/// </summary>
		/// <param name="thumbprint">Certificate thumbprint.</param>
		/// <param name="fileName">Not used.</param>
		/// <returns>The certificate.</returns>
		public static X509Certificate2 RetrieveCertificate(string thumbprint, string fileName = null)
		{
			// The current user's personal store is searched first and the local machine's only
			// when nothing is found there; only valid certificates match, and the first match is
			// returned, or null. OpenExistingOnly throws if a store does not exist.
			X509Store certStore = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			certStore.Open(OpenFlags.OpenExistingOnly);

			var resultCertCollection = certStore.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, true);

			certStore.Close();

			if (resultCertCollection.Count == 0)
			{
				certStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);
				certStore.Open(OpenFlags.OpenExistingOnly);

				resultCertCollection = certStore.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, true);

				certStore.Close();
			}

			if (resultCertCollection.Count > 0)
			{
				return resultCertCollection[0];
			}

			return null;
		}

		/// <summary>
		/// Builds one line: friendly name when present, then subject, issuer, the short validity
		/// dates joined by " - " and the serial number, formatted with the current culture.
		/// </summary>
		public static string GetCertificateString(X509Certificate2 cert)
		{
			StringBuilder sb = new StringBuilder();
			if (!string.IsNullOrEmpty(cert.FriendlyName))
			{
				sb.Append(cert.FriendlyName).Append(" ");
			}
			sb.AppendFormat(CultureInfo.CurrentCulture, "{0}: {1} ", "Subject", cert.SubjectName.Name);
			sb.AppendFormat(CultureInfo.CurrentCulture, "{0}: {1} ", "Issuer", cert.IssuerName.Name);
			sb.AppendFormat(CultureInfo.CurrentCulture, "{0} - {1} ", cert.NotBefore.ToShortDateString(), cert.NotAfter.ToShortDateString());
			sb.AppendFormat(CultureInfo.CurrentCulture, "{0}: {1}", "Serial", cert.SerialNumber);
			return sb.ToString();
		}

		public static string GetTempDirectory()
		{
			// A temp file is created only to reserve a unique name; it is deleted and a directory
			// with the same path is created and returned.
			string file = Path.GetTempFileName();
			File.Delete(file);
			Directory.CreateDirectory(file);

			return file;
		}
		private static string GetEnumDescription<T>(T value)
		{
			// Looks up the enum field named value.ToString(), so the value must match a single
			// declared member.
			DescriptionAttribute[] descriptions = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
			if (descriptions == null || descriptions.Length == 0)
				return string.Empty;
			return descriptions[0].Description;
		}
	}
}
