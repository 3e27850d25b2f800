/*
 * Talks to a Vault server through a VaultProxy Engine and implements the base client's connect,
 * folder, history, check-out, check-in and download operations. ConnectInternal must run first. It
 * asks the server which supported service version to use, builds an Engine for that version,
 * either in-process or inside a separate AppDomain cached per version, and connects it. The
 * folder, history, check-out, check-in and download operations use the engine field, which is null
 * until then. Caller paths are converted through a uIzF instance or by prefixing the remote
 * folder. Engine calls pass through Execute, so failures reach callers as VersionControlException,
 * and several run inside a CertificateAcceptHandler scope.
 */
namespace GIGO
{
    internal class VaultClient : Devart.SytaTor.VersionControl.VersionControlClientBase
    {
        /// <summary>
        /// Created in ConnectInternal and set back to null on disconnect; it may be a cross-domain
        /// proxy, see CreateEngine.
        /// </summary>
        private Devart.SytaTor.VersionControl.VaultProxy.Engine engine;
        /// <summary>
        /// Converts caller paths to server form for subfolder queries, and splits or joins file
        /// paths for history and file text.
        /// </summary>
        private uIzF repositoryPath;

        public VaultClient(Devart.SytaTor.VersionControl.IRepositoryInfo repositoryInfo) : base(repositoryInfo)
        {
            // LocalFolder comes from the base class, whose constructor has already run with
            // repositoryInfo by this point.
            repositoryPath = new uIzF(repositoryInfo, LocalFolder);
        }

        private Devart.SytaTor.VersionControl.VaultRepositoryInfo VaultInfo
        {
            get
            {
                return (Devart.SytaTor.VersionControl.VaultRepositoryInfo) RepositoryInfo;
            }
        }

        protected override void TestConnectionInternal()
        {
            base.TestConnectionInternal();
            // After the base check succeeds, the configured remote folder must also exist on the
            // server; otherwise the test fails with DatabaseFolderNotExist.
            if (!Devart.SytaTor.VersionControl.VersionControlUtils.CheckRepositoryFolderExists(this, VaultInfo.RemoteFolder))
            {
                throw new Devart.SytaTor.VersionControl.VersionControlException(Devart.SytaTor.VersionControlSR.DatabaseFolderNotExist);
            }
        }

        protected override void ConnectInternal()
        {
            base.ConnectInternal();
            try
            {
                // The certificate handler stays in scope for both the version query and the
                // connect call.
                using (new Devart.SytaTor.VersionControl.UserInteractionHelper.CertificateAcceptHandler())
                {
                    // The version stays -1 only if GetServiceVersion never returns, and in that
                    // case the exception skips CreateEngine.
                    int version = -1;
                    // The version query and the connect are each tried twice before an error is
                    // allowed out.
                    InvokeWithRetry(() => version = GetServiceVersion(VaultInfo.ServerUri.ToString()));
                    // The engine gets both folders before it connects.
                    engine = CreateEngine(version);
                    engine.LocalFolder = LocalFolder;
                    engine.DatabaseFolder = VaultInfo.RemoteFolder;
                    InvokeWithRetry(() => engine.ConnectSafe(VaultInfo.ServerUri.ToString(), VaultInfo.AuthenticationInfo.User, VaultInfo.AuthenticationInfo.Password, VaultInfo.Repository, version));
                }
            }
            catch (System.Exception e)
            {
                // Any failure, including one in CreateEngine, tears down a partly built engine and
                // forces the Disconnected state before rethrowing as VersionControlException, so a
                // later connect starts from scratch.
                DisconnectInternal();
                State = Devart.SytaTor.VersionControl.ClientState.Disconnected;
                throw new Devart.SytaTor.VersionControl.VersionControlException(e);
            }
        }

        protected override void DisconnectInternal()
        {
            // The null check lets repeated disconnects, or a disconnect after a failed
            // CreateEngine, skip the engine step and still run the base logic.
            if (engine != null)
            {
                engine.Disconnect();
                engine = null;
            }
            base.DisconnectInternal();
        }

        protected override void InitializeInternal()
        {
            base.InitializeInternal();
            // Initialization checks out with a null folder and a null revision, both passed
            // unchanged to engine.CheckOut.
            CheckOutInternal(null, null);
        }

        protected override string[] GetSubfoldersInternal(string folder)
        {
            string[] subfolders = null;
            // The folder is translated into a Server-type path before the engine lists it.
            Execute(() => subfolders = engine.GetSubfolders(repositoryPath.TranslatePath(folder, Devart.SytaTor.VersionControl.RepositoryPathType.Server)));
            return subfolders;
        }

        protected override string[] GetFileNamesInternal(string folder, string mask)
        {
            string[] fileNames = null;
            Execute(() => fileNames = engine.GetFileNames());
            return fileNames;
        }

        /// <summary>
        /// Returns true for a path with no parts, treating it as the root. Otherwise it lists the
        /// subfolders of the path's parent and looks for an exact, case-sensitive match on the last
        /// path part.
        /// </summary>
        private bool FolderExists(string path)
        {
            string[] subfolders = null;
            // A separate path object from VersionControlFactory is used only to split off the
            // parts; the subfolder lookup itself uses repositoryPath.
            System.Collections.Generic.IList<string> parts = Devart.SytaTor.VersionControl.VersionControlFactory.CreatePath(RepositoryInfo, (Devart.SytaTor.VersionControl.VersionControlClientBase) null).SplitPath(path);
            if (parts.Count == 0)
            {
                return true;
            }
            string name = parts[parts.Count - 1];
            Execute(() => subfolders = engine.GetSubfolders(repositoryPath.TranslatePath(VaultLib.RepositoryPath.GetFolder(path), Devart.SytaTor.VersionControl.RepositoryPathType.Server)));
            // FirstOrDefault returns null when nothing matches, and IsNullOrEmpty turns that into
            // false.
            return subfolders != null && !string.IsNullOrEmpty(System.Linq.Enumerable.FirstOrDefault<string>(subfolders, p => p == name));
        }

        /// <summary>
        /// Creates the requested folder and any missing ancestors in one engine call, outermost
        /// first.
        /// </summary>
        protected override void CreateFolderInternal(string parentFolder, string folderName, string comment)
        {
            string path;
            string parent;
            // Leading '$' and '/' characters are trimmed from the parent before it is joined with
            // the new name as a Server-type path.
            path = repositoryPath.CombinePaths(new string[]
            {
                parentFolder.TrimStart( new char[]{'$', '/'}),
                folderName
            }, Devart.SytaTor.VersionControl.RepositoryPathType.Server);
            System.Collections.Generic.List<string> foldersToCreate = new System.Collections.Generic.List<string>();
            // Walks up from the target while the folder is missing and collects each missing path.
            // The walk stops at the first existing ancestor, or when GetFolder returns the same
            // path. If the target already exists, the list stays empty.
            for (; !FolderExists(path); path = parent)
            {
                foldersToCreate.Add(path);
                parent = VaultLib.RepositoryPath.GetFolder(path);
                if (parent == path)
                {
                    break;
                }
            }
            // The list was built child-first. For a missing folder whose parent is also missing,
            // it holds the child and then the parent, and reversing it makes the engine create the
            // parent first.
            foldersToCreate.Reverse();
            Execute(() => engine.CreateFolder(foldersToCreate, comment));
        }

        protected override Devart.SytaTor.VersionControl.IRevision[] GetHistoryInternal(string fileName)
        {
            // The file name is split, prefixed with the remote folder and rejoined as a Relative
            // path, so callers pass names relative to the remote folder.
            System.Collections.Generic.IList<string> parts = repositoryPath.SplitPath(fileName);
            parts.Insert(0, VaultInfo.RemoteFolder);
            Devart.SytaTor.VersionControl.IRevision[] history = null;
            Execute(() =>
            {
                using (new Devart.SytaTor.VersionControl.UserInteractionHelper.CertificateAcceptHandler())
                {
                    history = engine.GetHistory(repositoryPath.CombinePaths(parts, Devart.SytaTor.VersionControl.RepositoryPathType.Relative));
                }
            });
            return history;
        }

        protected override string[] CheckOutInternal(string folder, Devart.SytaTor.VersionControl.IRevision revision)
        {
            string[] files = null;
            Execute(() =>
            {
                using (new Devart.SytaTor.VersionControl.UserInteractionHelper.CertificateAcceptHandler())
                {
                    files = engine.CheckOut(folder, revision);
                }
            });
            return files;
        }

        /// <summary>
        /// A null files argument is forwarded to engine.Revert as it is.
        /// </summary>
        protected override void RevertInternal(System.Collections.Generic.IEnumerable<string> files = null)
        {
            Execute(() =>
            {
                using (new Devart.SytaTor.VersionControl.UserInteractionHelper.CertificateAcceptHandler())
                {
                    engine.Revert(files);
                }
            });
        }

        protected override void CheckInInternal(System.Collections.Generic.IList<Devart.SytaTor.VersionControl.IRevisionItem> items, string comment)
        {
            Execute(() =>
            {
                using (new Devart.SytaTor.VersionControl.UserInteractionHelper.CertificateAcceptHandler())
                {
                    engine.CheckIn(items, comment);
                }
            });
        }

        protected override string GetFileTextInternal(string fileName, string revision = null)
        {
            System.Collections.Generic.IList<string> parts = repositoryPath.SplitPath(fileName);
            // Builds the path the same way as GetHistoryInternal; revision may be null and is
            // passed to the engine unchanged.
            parts.Insert(0, VaultInfo.RemoteFolder);
            string text = null;
            Execute(() =>
            {
                using (new Devart.SytaTor.VersionControl.UserInteractionHelper.CertificateAcceptHandler())
                {
                    text = engine.GetFileTextInternal(repositoryPath.CombinePaths(parts, Devart.SytaTor.VersionControl.RepositoryPathType.Relative), revision);
                }
            });
            return text;
        }

        protected override void DownloadFilesInternal(string remoteFolder, string localFolder, System.Collections.Generic.IEnumerable<string> fileNames)
        {
            Execute(() =>
            {
                using (new Devart.SytaTor.VersionControl.UserInteractionHelper.CertificateAcceptHandler())
                {
                    engine.DownloadFilesInternal(remoteFolder, localFolder, fileNames);
                }
            });
        }

        /// <summary>
        /// Listing the root subfolders is the liveness probe: a failure propagates as
        /// VersionControlException from Execute, so false is never returned.
        /// </summary>
        protected override bool PingInternal()
        {
            GetSubfoldersInternal(string.Empty);
            return true;
        }

        /// <summary>
        /// Calls the engine directly, without Execute, so it needs a connected client. Before
        /// ConnectInternal the engine is null and this throws NullReferenceException, and engine
        /// errors are not wrapped.
        /// </summary>
        internal string[] ListRepositoryNames()
        {
            return engine.ListRepositoryNames();
        }

        /// <summary>
        /// Returns an Engine for the given service version. It is built in the current AppDomain
        /// when that version's cached domain is the current one; otherwise it is created inside a
        /// separate AppDomain that is made once per version and cached in supportedVersions.
        /// </summary>
        private Devart.SytaTor.VersionControl.VaultProxy.Engine CreateEngine(int version)
        {
            if (Devart.SytaTor.VersionControl.VaultProxy.Engine.supportedVersions[version].CachedDomain == System.AppDomain.CurrentDomain)
            {
                return new Devart.SytaTor.VersionControl.VaultProxy.Engine();
            }
            if (Devart.SytaTor.VersionControl.VaultProxy.Engine.supportedVersions[version].CachedDomain == null)
            {
                // The new domain's base is the engine assembly's directory, and the version's
                // subfolder is added as its private probing path.
                string baseDirectory = System.IO.Path.GetDirectoryName(typeof(Devart.SytaTor.VersionControl.VaultProxy.Engine).Assembly.Location);
                System.AppDomainSetup appDomainSetup = new System.AppDomainSetup();
                appDomainSetup.ApplicationBase = baseDirectory;
                appDomainSetup.PrivateBinPath = Devart.SytaTor.VersionControl.VaultProxy.Engine.supportedVersions[version].Subfolder;
                string str;
                using (System.IO.StreamReader reader = new System.IO.StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SytaTor.VersionControl.VaultProxy.bindingConfig.xml")))
                {
                    str = reader.ReadToEnd();
                }
                // The embedded binding configuration is a format string; the exact Vault version
                // for this entry fills its format items before the text becomes the domain's
                // configuration.
                str = string.Format(str, Devart.SytaTor.VersionControl.VaultProxy.Engine.supportedVersions[version].ExactVaultVersion.ToString());
                appDomainSetup.SetConfigurationBytes(System.Text.Encoding.Default.GetBytes(str));
                System.AppDomain appDomain = System.AppDomain.CreateDomain(version.ToString() + "# Vault Shadow", null, appDomainSetup);
                // Assembly resolution failures in the new domain go to
                // Engine.DomainAssemblyResolve.
                appDomain.AssemblyResolve += new System.ResolveEventHandler(Devart.SytaTor.VersionControl.VaultProxy.Engine.DomainAssemblyResolve);
                // Caching the domain means later connects with the same version reuse it instead
                // of creating another.
                Devart.SytaTor.VersionControl.VaultProxy.Engine.supportedVersions[version].CachedDomain = appDomain;
            }
            // CreateInstanceAndUnwrap builds the engine inside the cached domain and returns a
            // proxy usable from this domain when the two domains differ.
            return (Devart.SytaTor.VersionControl.VaultProxy.Engine) Devart.SytaTor.VersionControl.VaultProxy.Engine.supportedVersions[version].CachedDomain.CreateInstanceAndUnwrap(typeof(Devart.SytaTor.VersionControl.VaultProxy.Engine).Assembly.FullName, typeof(Devart.SytaTor.VersionControl.VaultProxy.Engine).FullName);
        }

        /// <summary>
        /// Asks the Vault web service at serverUrl plus /VaultService.asmx which of the engine's
        /// supported version keys it accepts, and returns the first one in the server's answer.
        /// Service errors become VersionControlException and keep the original message.
        /// </summary>
        private static int GetServiceVersion(string serverUrl)
        {
            VaultClientNetLib.ClientService.VaultService service;
            int[] supportedVersions;
            int[] validatedVersions;
            service = new VaultClientNetLib.ClientService.VaultService();
            service.Url = serverUrl + "/VaultService.asmx";
            supportedVersions = System.Linq.Enumerable.ToArray<int>(Devart.SytaTor.VersionControl.VaultProxy.Engine.supportedVersions.Keys);
            try
            {
                validatedVersions = service.ValidateServiceVersions(supportedVersions);
            }
            catch (System.Exception e)
            {
                throw new Devart.SytaTor.VersionControl.VersionControlException(e.Message, e);
            }
            return validatedVersions[0];
        }

        /// <summary>
        /// Runs the action at most twice. A failure on the first attempt is swallowed and retried,
        /// a failure on the second is rethrown with its original stack, and success ends the loop
        /// at once.
        /// </summary>
        private static void InvokeWithRetry(System.Action action)
        {
            for (int attempts = 2; attempts > 0; attempts--)
            {
                try
                {
                    action.Invoke();
                }
                catch
                {
                    if (attempts == 1)
                    {
                        throw;
                    }

                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Every engine call routed through here surfaces any exception as a
        /// VersionControlException that wraps the original.
        /// </summary>
        private static void Execute(System.Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (System.Exception e)
            {
                throw new Devart.SytaTor.VersionControl.VersionControlException(e);
            }
        }
    }
}
