/*
 * Connects the version control client to a Vault server through an engine object chosen for the
 * server's version. ConnectInternal asks the server which of the engine's supported versions it
 * accepts. It then builds or reuses an AppDomain loaded with the matching Vault libraries, creates
 * the engine there and connects it; the version query and the connection each get one retry. Later
 * operations delegate to that engine, mostly inside a certificate-accept scope, and caller paths
 * are rebuilt under the repository's remote folder first. DisconnectInternal releases the engine,
 * so operations need a prior successful connect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Contexts;
using System.Text;
using VaultClientNetLib;

namespace Devart.SytaTor.VersionControl
{
	class VaultClient : VersionControlClientBase
	{
		/// <summary>
		/// Engine that serves every repository call; it may be a proxy to an object in a separate
		/// AppDomain. ConnectInternal sets it and DisconnectInternal sets it back to null, so it is
		/// null before connecting and after disconnecting.
		/// </summary>
		private Devart.SytaTor.VersionControl.VaultProxy.Engine _engineShadowAccess;
		/// <summary>
		/// Translates and joins repository paths; it is built once from the repository info and the
		/// local folder.
		/// </summary>
		private readonly VaultPath _vaultPath;

		public VaultClient(IRepositoryInfo info)
			: base(info)
		{
			_vaultPath = new VaultPath(info, this.LocalFolder);
		}

		#region Connection

		private VaultRepositoryInfo Info
		{
			get { return ((VaultRepositoryInfo)RepositoryInfo); }
		}

		#region Connect/Disconnect

		/// <summary>
		/// Runs after the base check and fails with DatabaseFolderNotExist when the configured
		/// remote folder is missing on the server.
		/// </summary>
		protected override void TestConnectionInternal()
		{
			base.TestConnectionInternal();
			if (!VersionControlUtils.CheckRepositoryFolderExists(this, Info.RemoteFolder))
			{
				throw new VersionControlException(VersionControlSR.DatabaseFolderNotExist);
			}
		}

		protected override void ConnectInternal()
		{
			base.ConnectInternal();

			try
			{
			    using(new UserInteractionHelper.CertificateAcceptHandler())
			    {
			        // -1 is only a placeholder; the delegate overwrites it with the
			        // server-accepted version before CreateEngine runs.
			        int version = -1;

			        ExecuteWithRetry(delegate() {version = ValidateServiceVersion(Info.ServerUri.ToString()); });
			        this._engineShadowAccess = CreateEngine(version);
			        this._engineShadowAccess.LocalFolder = LocalFolder;
			        this._engineShadowAccess.DatabaseFolder = Info.RemoteFolder;

			        // The connection attempt is retried once; a second failure propagates to the
			        // catch below.
			        ExecuteWithRetry(delegate()
			            {this._engineShadowAccess.ConnectSafe(
			                 this.Info.ServerUri.ToString(),
			                 this.Info.AuthenticationInfo.User,
			                 this.Info.AuthenticationInfo.Password,
			                 this.Info.Repository,
			                 version);
			            });
			    }
			}
			catch (Exception ex)
			{
				// Any failure, including one from the version query, releases a partly created
				// engine before the error is rewrapped, so a half-connected engine is not left in
				// the field.
				DisconnectInternal();
				throw new VersionControlException(ex);
			}
		}

		protected override void DisconnectInternal()
		{
			if (this._engineShadowAccess != null)
			{
				this._engineShadowAccess.Disconnect();
				this._engineShadowAccess = null;
			}

			base.DisconnectInternal();
		}

		#endregion // Connect/Disconnect

		protected override void InitializeInternal()
		{
			base.InitializeInternal();
			// Calls the engine's CheckOut with no file name and no revision, and discards the
			// returned names.
			CheckOutInternal(null, null); //internal checkout
		}

		#endregion // Connection

		#region VersionControlClientBase
				
		protected override string[] GetSubfoldersInternal(string path)
		{
			return this._engineShadowAccess.GetSubfolders(_vaultPath.TranslatePath(path, RepositoryPathType.Git));
		}

		protected override void CreateFolderInternal(string path, string name, string comment)
		{
			// TrimStart removes every leading '$' and '/' character, so "$/Proj" becomes "Proj"
			// before the new name is appended as a Git-style path.
			string newSubfolder = _vaultPath.CombinePaths(new[] { path.TrimStart(new[] { '$', '/' }), name }, RepositoryPathType.Git);
			this._engineShadowAccess.CreateFolder(newSubfolder, comment);
		}

		protected override IRevision[] GetHistoryInternal(string fileName)
		{
			// The caller's path is split and the remote folder is put first, so the engine
			// receives a Vault item path rooted at the repository folder.
			var resultItems = _vaultPath.SplitPath(fileName);
			resultItems.Insert(0, Info.RemoteFolder);

            using(new UserInteractionHelper.CertificateAcceptHandler())
            {
			    return this._engineShadowAccess.GetHistory(_vaultPath.CombinePaths(resultItems, RepositoryPathType.VaultItem));
            }
		}

		protected override string[] CheckOutInternal(string fileName, IRevision revision)
		{
		    using(new UserInteractionHelper.CertificateAcceptHandler())
		    {
		        return this._engineShadowAccess.CheckOut(fileName, revision);
		    }
		}

		protected override void RevertInternal(IEnumerable<string> filesToRevert = null)
		{
		    using(new UserInteractionHelper.CertificateAcceptHandler())
		    {
		        this._engineShadowAccess.Revert(filesToRevert);
		    }
		}

		protected override void CheckInInternal(IList<IRevisionItem> changeset, string comment)
		{
		    using(new UserInteractionHelper.CertificateAcceptHandler())
		    {
		        this._engineShadowAccess.CheckIn(changeset, comment);
		    }
		}

		protected override string GetFileTextInternal(string path, string revisionId = null)
		{
			// Builds the same rooted item path as GetHistoryInternal.
			var resultItems = _vaultPath.SplitPath(path);
			resultItems.Insert(0, Info.RemoteFolder);

            using(new UserInteractionHelper.CertificateAcceptHandler())
            {
			    return this._engineShadowAccess.GetFileTextInternal(_vaultPath.CombinePaths(resultItems, RepositoryPathType.VaultItem), revisionId);
            }
		}

		protected override void DownloadFilesInternal(string destinationPath, string revisionId)
		{
		    using(new UserInteractionHelper.CertificateAcceptHandler())
		    {
		        this._engineShadowAccess.DownloadFilesInternal(destinationPath, revisionId);
		    }
		}

		protected override bool PingInternal()
		{
			// Listing the root folders is the liveness probe; any exception propagates to the base
			// Ping, which turns it into false.
			GetSubfoldersInternal(string.Empty);
			return true;
		}
		#endregion

		#region Vault-specific methods

		/// <summary>
		/// Needs a connected engine; before Connect or after Disconnect the field is null.
		/// </summary>
		internal string[] ListRepositoryNames()
		{
			return this._engineShadowAccess.ListRepositoryNames();
		}

		#endregion

		#region Internal actions

		/// <summary>
		/// AppDomains are cached per version in the static supportedVersions table, so later
		/// clients for the same version reuse the domain. If the cached domain is the current one,
		/// the engine is created in-process. Otherwise a domain is created on first use, with the
		/// engine's directory as base, the version's subfolder as private probing path, and binding
		/// configuration taken from an embedded resource formatted with the exact Vault version.
		/// The engine is then created there and unwrapped into a proxy.
		/// </summary>
		private Devart.SytaTor.VersionControl.VaultProxy.Engine CreateEngine(int version)
		{
			if (VaultProxy.Engine.supportedVersions[version].CachedDomain == AppDomain.CurrentDomain)
				return new Devart.SytaTor.VersionControl.VaultProxy.Engine();

			if (VaultProxy.Engine.supportedVersions[version].CachedDomain == null)
			{
				string directoryPath = Path.GetDirectoryName(typeof(Devart.SytaTor.VersionControl.VaultProxy.Engine).Assembly.Location);
				AppDomainSetup setupData = new AppDomainSetup();
				setupData.ApplicationBase = directoryPath;
				setupData.PrivateBinPath = VaultProxy.Engine.supportedVersions[version].Subfolder;

				string configString;
				using (StreamReader reader = new StreamReader(
					Assembly.GetExecutingAssembly().GetManifestResourceStream(
						"Devart.SytaTor.VersionControl.VaultProxy.bindingConfig.xml")
					))
				{
					configString = reader.ReadToEnd();
				}

				VaultProxy.BindingInfo bind = VaultProxy.Engine.supportedVersions[version];
				configString = string.Format(configString, bind.ExactVaultVersion.ToString());
				setupData.SetConfigurationBytes(Encoding.Default.GetBytes(configString));

				AppDomain newDomain = AppDomain.CreateDomain(version.ToString() + "# Vault Shadow", null, setupData);
				// Adds the engine's own resolver for assemblies the new domain cannot locate by
				// probing.
				newDomain.AssemblyResolve += new ResolveEventHandler(Devart.SytaTor.VersionControl.VaultProxy.Engine.DomainAssemblyResolve);
				VaultProxy.Engine.supportedVersions[version].CachedDomain = newDomain;
			}
			Assembly engineAssmebly = typeof(Devart.SytaTor.VersionControl.VaultProxy.Engine).Assembly;
			return (Devart.SytaTor.VersionControl.VaultProxy.Engine)VaultProxy.Engine.supportedVersions[version].CachedDomain.CreateInstanceAndUnwrap(
										engineAssmebly.FullName, typeof(Devart.SytaTor.VersionControl.VaultProxy.Engine).FullName);

		}

		/// <summary>
		/// Sends every supported version key to the server's VaultService.asmx endpoint and returns
		/// the first entry of the server's answer; service errors are rewrapped with their message.
		/// </summary>
		private static int ValidateServiceVersion(string url)
		{
			var service = new VaultClientNetLib.ClientService.VaultService { Url = url + "/VaultService.asmx" };
			var versions = Devart.SytaTor.VersionControl.VaultProxy.Engine.supportedVersions.Keys.ToArray();
			int[] validatedversions;

			try
			{
				validatedversions = service.ValidateServiceVersions(versions);
			}
			catch (Exception ex)
			{
				throw new VersionControlException(ex.Message, ex);
			}

			return validatedversions[0];
		}

		/// <summary>
		/// Runs the action up to twice: a failure on the first attempt is swallowed and retried, a
		/// failure on the second is rethrown, and success ends the loop. Every exception type
		/// triggers the retry.
		/// </summary>
		private static void ExecuteWithRetry(Action action)
		{
			for (int attempt = 2; attempt > 0; attempt--)
			{
				try
				{
					action();
				}
				catch
				{
					if (attempt == 1)
						throw;

					continue;
				}

				break;
			}
		}

		#endregion
	}
}
