/*
 * Hosts the database tools inside Visual Studio as a package that declares its tool windows and
 * option pages through attributes and wires the rest up at load time. Initialize builds the core
 * shell, then registers a priority command target, five editor factories, the language service, a
 * MarshalingControl and an idle-time OLE component, and finally loads settings from the registry
 * root. Each registration that Dispose must undo stores a cookie in a field, where zero means not
 * registered. Shell command queries and executions are forwarded to ServiceManager.Commands.
 * SetData receives provider load results keyed by GUID. Settings export and import go through
 * DbToolsSettings as XML bytes.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using System.ComponentModel.Design;
using Microsoft.Win32;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Xml;
using DevExpress.XtraBars;
using Devart.SytaTor.Common;

namespace Devart.SytaTor.Vs
{
    // Each ProvideOptionPage passes category and page names, -1 for both resource ids so the plain
    // strings are used, and false for automation support.
    [ProvideToolWindow(typeof(LobViewerPane))]
    [ProvideOptionPage(typeof(GenerateDdlGeneralOptionPage), "GenerateDDL", "General", -1, -1, false)]
    [ProvideOptionPage(typeof(DiagramGeneralOptionPage), "Diagram", "General", -1, -1, false)]
    [ProvideOptionPage(typeof(SchemaComparerGeneralOptionPage), "SchemaComparer", "General", -1, -1, false)]
    [ProvideOptionPage(typeof(DataEditorFormatOptionPage), "DataEditor", "Formatting", -1, -1, false)]
    [ProvideOptionPage(typeof(DbExplorerGeneralOptionPage), "DbExplorer", "General", -1, -1, false)]
    [ProvideOptionPage(typeof(DataEditorGeneralOptionPage), "DataEditor", "General", -1, -1, false)]
    [ProvideOptionPage(typeof(DataEditorColorsOptionPage), "DataEditor", "Colors", -1, -1, false)]
    [ProvideOptionPage(typeof(DataEditorPrintOptionPage), "DataEditor", "Printing", -1, -1, false)]
    [ProvideOptionPage(typeof(EnvOutputOptionPage), "", "Output", -1, -1, false)]
    [ProvideToolWindow(typeof(ObjectViewPane))]
    [ProvideOptionPage(typeof(TextAdvancedOptionPage), "TextEditor", "Advanced", -1, -1, false)]
    [ProvideOptionPage(typeof(IntelliSenseOptionPage), "TextEditor", "IntelliSense", -1, -1, false)]
    [ProvideToolWindow(typeof(SummaryPane))]
    [ProvideToolWindow(typeof(FindObjectResultsPane))]
    [ProvideOptionPage(typeof(EnvGeneralOptionPage), "", "General", -1, -1, false)]
    [ProvideToolWindow(typeof(DbExplorerPane))]
    [ProvideToolWindow(typeof(DbDataWindowPane))]
    [ProvideToolWindow(typeof(FindObjectsPane))]
    [Guid("39E9E59C-8300-4C33-8891-EC7769533530")]
    public sealed class DbToolsPackage : Package, IOleCommandTarget, IOleComponent, IVsUserData, IVsUserSettings
    {
        // Created in Initialize_ before the setup check, so it exists even when the rest of
        // initialization is skipped.
        private VsShell _coreShell;
        // Component cookie from FRegisterComponent; zero means not registered, which
        // RegisterForIdleTime and Dispose both test.
        private uint _idleModulePriorirtyId;
        // Cookie from proffering VsLanguageService, revoked in Dispose while nonzero.
        private uint _languageServiceCookie;
        // Cookie for the priority command target, unregistered in Dispose while nonzero.
        private uint _priorityCommandTargetCookie;

        // True when the shell was started with the "setup" command-line option; GetOption reports
        // its presence through a nonzero nOption.
        private bool IsSetup
        {
            get
            {
                int nOption;
                string optionValue;
                IVsAppCommandLine commandline = (IVsAppCommandLine)GetService(typeof(SVsAppCommandLine));
                commandline.GetOption("setup", out nOption, out optionValue);
                return (nOption != 0);
            }
        }
        #region Package Members
        // Makes FDoIdle install the exception handlers once, on the first idle callback only.
        private bool _firstIdle = true;
        // An OperationAbortedException from Initialize_ is swallowed and leaves the package partly
        // initialized; any other exception is reported, then rethrown wrapped with the same
        // message and the original as inner exception.
        protected override void Initialize()
        {
            Utils.Tracer.WriteLine("Initializing Common Package...");
            base.Initialize();
            try
            {
                Initialize_();
            }
            catch (OperationAbortedException)
            { }
            catch (Exception e)
            {
                UnhandledExceptionHelper.HandleException(this, e);
                throw new Exception(e.Message, e);
            }
        }

        // The order matters: the core shell comes first, setup mode stops after it, and settings
        // initialization runs last, after every service has been offered.
        private void Initialize_()
        {
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider));
            // Without the OLE service provider nothing is set up, so every cookie stays zero and
            // Dispose skips all revocations.
            if (sp == null)
                return;
            // Hooked before VsShell is created so that assembly loads made from then on can be
            // satisfied from assemblies already in the AppDomain.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            _coreShell = new VsShell(new CoreServiceProvider(), sp);
            _coreShell.Initialize();
            // In setup mode no editor factories, services, idle registration or settings are set
            // up.
            if (IsSetup)
                return;
            // Publishes the package instance in ServiceManager.Globals under the configured key.
            ServiceManager.Globals[Utils.VsConfigRes.CommonPackage] = this;
            IVsRegisterPriorityCommandTarget cmdTarget = (IVsRegisterPriorityCommandTarget)GetService(typeof(SVsRegisterPriorityCommandTarget));			
			cmdTarget.RegisterPriorityCommandTarget(0, new CommandTarget(), out _priorityCommandTargetCookie);

            Utils.Tracer.WriteLine("Registering 'VsSQLEditorFactory'...");
            this.RegisterEditorFactory(new VsSQLEditorFactory());

            Utils.Tracer.WriteLine("Registering 'VsQueryEditorFactory'...");
            this.RegisterEditorFactory(new VsQueryEditorFactory());

            Utils.Tracer.WriteLine("Registering 'VsSCompEditorFactory'...");
            this.RegisterEditorFactory(new VsSCompEditorFactory());

            Utils.Tracer.WriteLine("Registering 'VsDCompEditorFactory'...");
            this.RegisterEditorFactory(new VsDCompEditorFactory());

            Utils.Tracer.WriteLine("Registering 'VsDbObjectEditorFactory'...");
            this.RegisterEditorFactory(new VsDbObjectEditorFactory());

            // The same proffer service offers both the language service and the MarshalingControl.
            IProfferService profferService = (IProfferService)this.GetService(typeof(IProfferService));

            Utils.Tracer.WriteLine("Proffering 'VsLanguageService' service...");
            Guid guid = typeof(VsLanguageService).GUID;
            // The package itself is proffered as provider, and AddService places the instance in
            // the package's own container, so a shell request for that GUID is answered from it;
            // false keeps the service from being promoted to a parent container.
            profferService.ProfferService(ref guid, this, out _languageServiceCookie);
            ((IServiceContainer)this).AddService(typeof(VsLanguageService), new VsLanguageService(this), false);

            uint uTmp = 0;
            guid = typeof(MarshalingControl).GUID;
            profferService.ProfferService(ref guid, this, out uTmp);
            ((IServiceContainer)this).AddService(typeof(MarshalingControl), new MarshalingControl(sp), false);

            Utils.Tracer.WriteLine("Registering the package as OLE component...");
            // Registers for idle callbacks so that FDoIdle can run.
            RegisterForIdleTime();

            string regRoot;
            // The registry root of this shell instance is handed to DbToolsSettings.Init so
            // settings are read from that hive.
            ILocalRegistry2 localRegistry = (ILocalRegistry2)GetService(typeof(SLocalRegistry));
            localRegistry.GetLocalRegistryRoot(out regRoot);
            DbToolsSettings.Init(regRoot);
            Utils.Tracer.WriteLine("Common Package loaded.");
        }

        #region IVsPackage Members

        // The IVsPackage members below all return E_NOTIMPL.
        public int GetAutomationObject(string pszPropName, out object ppAObj)
        {
            ppAObj = null;
            return unchecked((int)0x80004001);
        }

        public int ResetDefaults(uint grfFlags)
        {
            return unchecked((int)0x80004001);
        }

        public int GetPropertyPage(ref System.Guid rguidPage, VSPROPSHEETPAGE[] ppage)
        {
            return unchecked((int)0x80004001);
        }

        #endregion

        // canClose stays true unless an OperationAbortedException vetoes the shutdown, and the
        // method always returns zero.
        protected override int QueryClose(out bool canClose)
        {
            canClose = true;
            try
            {
                // Runs before any editor window is closed.
                VsTextEditor.DoFinalAction();

                // Closes one editor window per pass: the active document window if it is a
                // VsEditorWindow, otherwise the last VsEditorWindow found in
                // ServiceManager.Windows.
                while (true)
                {
                    VsEditorWindow document = ServiceManager.Windows.ActiveDocumentWindow as VsEditorWindow;
                    if (document == null)
                        foreach (IWindow w in ServiceManager.Windows)
                            if (w is VsEditorWindow)
                                document = (VsEditorWindow)w;
                    // The loop also ends at a VsEditorWindow whose Document is null, so windows
                    // after it are not closed.
                    if (document == null ||
                        document.Document == null)
                        break;
                    // Text-edit hints are disabled and the document notified before the window
                    // itself is closed.
                    document.VsTextEditor.DisableTextEditHints();
                    document.Document.OnClose();
                    document.Close();
                }

                // Checked first so that pending transactions are finished only when the connection
                // service has already been loaded, without creating it.
                if (ServiceManager.IsServiceLoaded(typeof(IDataConnectionService)))
                    ((DataConnectionService)ServiceManager.Connections).FinishPendingTransactions();
            }
            catch (OperationAbortedException)
            {
                canClose = false;
            }
            catch (Exception e)
            {
                // Other failures are reported but do not stop the IDE from closing.
                ServiceManager.HandleException(this, e);
            }
            return 0;
        }

        // Tear-down runs largely in reverse of Initialize_, and each cookie is reset to zero after
        // use so a repeated call does not revoke anything twice.
        protected override void Dispose(bool disposing)
        {
            try
            {
                VsLanguageService langService = GetService(typeof(VsLanguageService)) as VsLanguageService;
                if (langService != null)
                    langService.Dispose();

                // The BarManager is fetched from Globals before RemoveAllServices runs and
                // disposed only after it.
                BarManager manager = null;
                if (ServiceManager.Globals != null)
                    manager = (BarManager)ServiceManager.Globals["BarManager"];

                ServiceManager.RemoveAllServices();
                if(manager != null)
                    manager.Dispose();

                if (ServiceManager.MarshalingControl != null)
                    ServiceManager.MarshalingControl.Dispose();

                if (_idleModulePriorirtyId != 0)
                {
                    IOleComponentManager mgr = (IOleComponentManager)GetService(typeof(SOleComponentManager));
                    if (mgr != null)
                        mgr.FRevokeComponent(_idleModulePriorirtyId);
                    _idleModulePriorirtyId = 0;
                }
                if (_priorityCommandTargetCookie != 0)
                {
                    IVsRegisterPriorityCommandTarget cmdTarget = (IVsRegisterPriorityCommandTarget)GetService(typeof(SVsRegisterPriorityCommandTarget));
                    cmdTarget.UnregisterPriorityCommandTarget(_priorityCommandTargetCookie);
                    _priorityCommandTargetCookie = 0;
                }
                if (_languageServiceCookie != 0)
                {
                    IProfferService profferService = (IProfferService)GetService(typeof(IProfferService));
                    if (profferService != null)
                        profferService.RevokeService(_languageServiceCookie);
                    _languageServiceCookie = 0;
                }
            }
            finally
            {
                // In finally so the exception helper is terminated and the base package disposed
                // even when a tear-down step throws.
                UnhandledExceptionHelper.Terminate();
                base.Dispose(disposing);
            }
        }

        // Answers a failed load only with an assembly already in the AppDomain whose FullName
        // matches exactly, including version and key; null lets the load fail as usual.
        System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            System.Reflection.Assembly[] asmNames = AppDomain.CurrentDomain.GetAssemblies();
            foreach (System.Reflection.Assembly an in asmNames)
            {
                if (an.FullName == args.Name)
                    return an;
            }
            return null;
        }
        #region IOleComponet Members

        /// <summary>
        /// Called from OLE for providing command status information on single/multiple commands.
        /// </summary>
        /// <param name="pguidCmdGroup">
        /// Guid of the command group, or NULL to indicate the standard
        /// command group (CMDSETID_StandardCommandSet2K).
        /// </param>
        /// <param name="cCmds">Number of commands in the array.</param>
        /// <param name="prgCmds">Pointer to an array of OLECMD structures.</param>
        /// <param name="pCmdText">
        /// Pointer to an OLECMDTEXT structure in which to return name and/or
        /// status information of a single command. Can be NULL to indicate no name/status info.
        /// </param>
        public int QueryStatus(
            ref Guid guidCmdGroup, uint cCmds,
            OLECMD[] prgCmds, IntPtr pCmdText
            )
        {
            // Fails with an error code while ServiceManager.Commands is null; otherwise status is
            // delegated to it.
            if (ServiceManager.Commands == null)
                return unchecked((int)0x80040104);

            return ((IVsCommandService)ServiceManager.Commands).QueryStatus(
                ref guidCmdGroup, cCmds, prgCmds, pCmdText, null, null);
        }

        /// <summary>
        /// Called from OLE for executing a single command, or to allow or prevent
        /// a command from executing.
        /// </summary>
        /// <param name="pguidCmdGroup">
        /// Guid of the command group, or NULL to indicate the standard command
        /// group (CMDSETID_StandardCommandSet2K).
        /// </param>
        public int Exec(
            ref Guid guidCmdGroup, uint nCmdID,
            uint nCmdexecopt, IntPtr pvaIn,
            IntPtr pvaOut
            )
        {
            // Same null guard as QueryStatus before delegating execution.
            if (ServiceManager.Commands == null)
                return unchecked((int)0x80040104);

            return ((IVsCommandService)ServiceManager.Commands).Exec(
                ref guidCmdGroup, nCmdID, nCmdexecopt, pvaIn,
                pvaOut, null, null);
        }

        /// <summary>
        /// Register the package as OLE component.
        /// </summary>
        private void RegisterForIdleTime()
        {
            // Registers only once, while the cookie is still zero and the component manager is
            // available.
            IOleComponentManager mgr = GetService(typeof(SOleComponentManager)) as
                IOleComponentManager;

            if (_idleModulePriorirtyId == 0 && mgr != null)
            {
                OLECRINFO[] crinfo = new OLECRINFO[1];
                // cbSize must equal the structure's marshalled size.
                crinfo[0].cbSize = (uint)Marshal.SizeOf(typeof(OLECRINFO));
                // Asks for both regular and periodic idle time, the periodic interval being 1000
                // milliseconds.
                crinfo[0].grfcrf =
                    (uint)_OLECRF.olecrfNeedIdleTime |
                    (uint)_OLECRF.olecrfNeedPeriodicIdleTime;
                crinfo[0].grfcadvf =
                    (uint)_OLECADVF.olecadvfModal |
                    (uint)_OLECADVF.olecadvfRedrawOff |
                    (uint)_OLECADVF.olecadvfWarningsOff;
                crinfo[0].uIdleTimeInterval = 1000;
                mgr.FRegisterComponent(this, crinfo, out _idleModulePriorirtyId);
            }
        }

        // Returning 1 lets any message loop keep running.
        public int FContinueMessageLoop(
            uint uReason, IntPtr pvLoopData,
            MSG[] pMsgPeeked
            )
        {
            return 1;
        }

        // Returning 0 tells the component manager no further idle work is wanted for now.
        public int FDoIdle(uint grfidlef)
        {
            if (_firstIdle)
            {
                _firstIdle = false;
                UnhandledExceptionHelper.SetupExceptionHandlers();
            }
            return 0;

        }
        // Returning 0 leaves every message to normal processing.
        public int FPreTranslateMessage(MSG[] pMsg)
        {
            return 0;
        }
        // Returning 1 never blocks termination.
        public int FQueryTerminate(int fPromptUser)
        {
            return 1;
        }
        public int FReserved1(uint dwReserved,uint message,IntPtr wParam,IntPtr lParam)
        {
            return 1;
        }
        public IntPtr HwndGetWindow(uint dwWhich, uint dwReserved)
        {
            return IntPtr.Zero;
        }
        public void OnActivationChange(
            IOleComponent pic, int fSameComponent,
            OLECRINFO[] pcrinfo, int fHostIsActivating,
            OLECHOSTINFO[] pchostinfo, uint dwReserved
            )
        { }

        /// <summary>
        /// Called when first application window gets activated,
        /// or last one gets deactivated.
        /// </summary>
        /// <param name="fActive"></param>
        /// <param name="dwOtherThreadID"></param>
        public void OnAppActivate(int fActive, uint dwOtherThreadID)
        { }

        public void OnEnterState(uint uStateID, int fEnter)
        { }

        public void OnLoseActivation()
        { }

        public void Terminate()
        { }
        #endregion // IOleComponent Members
        #endregion // Package Members

        #region IVsUserData Members

        // No data is exposed through IVsUserData reads; every key is rejected.
        public int GetData(ref Guid riidKey, out Object pvtData)
        {
            pvtData = null;
            return VSConstants.E_INVALIDARG;
        }

        // riidKey selects a provider manager and vtData is dispatched by runtime type, checked in
        // order: Exception, then IDatabaseProviderObjectFactory, then IVsPackage, so an object
        // matching several goes to the first branch. An unknown key, an unmatched type or an
        // exception while handling yields E_INVALIDARG.
        public int SetData(ref Guid riidKey, Object vtData)
        {
            try
            {
                if (ServiceManager.Providers[riidKey] != null)
                {
                    if(vtData is Exception)
                    {
                        ((DatabaseProviderManager)ServiceManager.Providers[riidKey])
                            .SetProviderLoadException((Exception)vtData);
                        return VSConstants.S_OK;
                    }
                    else if (vtData is IDatabaseProviderObjectFactory)
                    {
                        ((DatabaseProviderManager)ServiceManager.Providers[riidKey])
                            .SetProviderObjectFactory((IDatabaseProviderObjectFactory)vtData);
                        return VSConstants.S_OK;
                    }
                    else if (vtData is IVsPackage)
                    {
                        ((DatabaseProviderManager)ServiceManager.Providers[riidKey])
                            .SetProviderPackage((IVsPackage)vtData);
                        return VSConstants.S_OK;
                    }
                }
            }catch(Exception ex)
            {
                Utils.Tracer.WriteException(ex);
            }
            return VSConstants.E_INVALIDARG;
        }

        #endregion

        #region IVsUserSettings Members

        // Serializes the category into memory as UTF-16 XML and hands the bytes to the writer; the
        // result is WriteSettingBytes' HRESULT, or E_FAIL when anything throws.
        public int ExportSettings(string categoryID, IVsSettingsWriter writer)
        {
            int hResult = VSConstants.S_OK;
            XmlTextWriter xmlWriter = null;
            try
            {
                // 512 bytes is only the initial capacity; the stream grows as needed.
                System.IO.MemoryStream stream = new System.IO.MemoryStream(512);
                xmlWriter = new XmlTextWriter(stream, System.Text.Encoding.Unicode);

                DbToolsSettings.Export(categoryID, xmlWriter);
                // Flushed before ToArray so buffered XML is included in the bytes.
                xmlWriter.Flush();

                byte[] data = stream.ToArray();
                hResult = writer.WriteSettingBytes(categoryID, data, data.Length);
            }
            catch(Exception e)
            {
                Utils.Tracer.WriteException(e);
                hResult = VSConstants.E_FAIL;
            }
            finally
            {
                if (xmlWriter != null)
                    xmlWriter.Close();
            }
            return hResult;
        }
        
        // Reads one byte blob for the category and passes it to DbToolsSettings as XML; no data or
        // any exception yields E_FAIL.
        public int ImportSettings(string categoryID, IVsSettingsReader reader, uint flags, ref int restartRequired)
        {
            restartRequired = 0; // Settings are applied immediately - do not require the IDE to restart
            int hResult = VSConstants.S_OK;
            XmlTextReader xmlReader = null;
            try
            {
                int readBytes;
                // A fixed 1 MB buffer caps how much setting data can be read.
                byte[] data = new byte[1024*1024];
                // Passing data[0] by reference gives the reader the start of the buffer to fill.
                reader.ReadSettingBytes(categoryID, ref data[0], out readBytes, data.Length);

                if (readBytes > 0)
                {
                    System.IO.MemoryStream stream = new System.IO.MemoryStream(data);
                    xmlReader = new XmlTextReader(stream);
                    // DTD processing is prohibited and the resolver removed so the XML cannot pull
                    // in external resources.
                    xmlReader.DtdProcessing = DtdProcessing.Prohibit;
                    xmlReader.XmlResolver = null;
                    // MoveToContent stops on the root element, and Read advances to the node after
                    // its start tag, which is where Import begins.
                    xmlReader.MoveToContent();
                    xmlReader.Read();                    
                    DbToolsSettings.Import(categoryID, xmlReader);
                }
                else
                {
                    hResult = VSConstants.E_FAIL;
                }
            }
            catch (Exception e)
            {
                Utils.Tracer.WriteException(e);
                hResult = VSConstants.E_FAIL;
            }
            finally
            {
                if (xmlReader != null)
                    xmlReader.Close();
            }
            return hResult;
        }
        #endregion
    }
}
