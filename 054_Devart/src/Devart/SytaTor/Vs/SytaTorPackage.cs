/*
 * Visual Studio package that declares the product's option pages, tool windows and .dbp project
 * factory through attributes. On load it starts a SytaTorVsShell and wires the product's services,
 * editor factories and a priority command target into the IDE. Initialize calls LoadPackage, which
 * starts the shell first and stops there when the IDE runs with the setup switch. Later IDE calls
 * work through that state. QueryClose finishes pending connection transactions, IOleCommandTarget
 * calls go to ServiceManager.Commands, and settings import and export go to the shell. Dispose
 * disposes the shell and unregisters the command target.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

using EnvDTE;

using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Vs;

namespace Devart.SytaTor.Vs
{
    // These registration attributes list each option page by category and page name, each pane
    // type in this namespace as a tool window, and VsDbProjectFactory for the dbp extension.
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.DbExplorerGeneralOptionPage), "DbExplorer", "General", -1, -1, false)]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.DataEditorGeneralOptionPage), "DataEditor", "General", -1, -1, false)]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.CodeSnippetsPane))]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.EnvSqlDocumentsOptionsPage), "Documents", "SQL documents", -1, -1, false)]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.GenerateDdlGeneralOptionPage), "GenerateDDL", "General", -1, -1, false)]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.VRManagerWindowPane))]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.EnvGeneralOptionPage), "", "General", -1, -1, false)]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.DbExplorerPane))]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.DataEditorColorsOptionPage), "DataEditor", "Colors", -1, -1, false)]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.DataEditorPrintOptionPage), "DataEditor", "Printing", -1, -1, false)]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.EnvDbObjectDocumentsOptionsPage), "Documents", "Object editors", -1, -1, false)]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.QueryBuilderGeneralOptionPage), "QueryBuilder", "General", -1, -1, false)]
    [Guid("39E9E59C-8300-4C33-8891-EC7769533530")]
    [ProvideOptionPage(typeof(global::SummaryOptionsPage), "TextEditor", "Formatting", -1, -1, false)]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.MasterDetailOptionsPrint), "MasterDetail", "Print", -1, -1, false)]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.DataEditorFormatOptionPage), "DataEditor", "Formatting", -1, -1, false)]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.EnvOutputOptionPage), "", "Output", -1, -1, false)]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.DbDataWindowPane))]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.DataViewerPane))]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.FindObjectsPane))]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.FindObjectResultsPane))]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.SummaryPane))]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.ObjectViewPane))]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.ToolboxToolWindowPane))]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.GroupAndSortPane))]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.ScriptErrorsPane))]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.DataSourcePane))]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.ScriptPreviewPane))]
    [ProvideToolWindow(typeof(global::Devart.SytaTor.Vs.DiagramOverviewPane))]
    [ProvideProjectFactory(typeof(VsDbProjectFactory), "Database Project", "Database Projects (*.dbp);*.dbp", "dbp", "dbp", null)]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.DebuggingGeneralOptionPage), "Debugging", "General", -1, -1, false)]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.SchemaComparerGeneralOptionPage), "SchemaComparison", "General", -1, -1, false)]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.DataComparerGeneralOptionPage), "DataComparison", "General", -1, -1, false)]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.MasterDetailOptionsPage), "MasterDetail", "Page", -1, -1, false)]
    [ProvideOptionPage(typeof(global::Devart.SytaTor.TextAdvancedOptionPage), "TextEditor", "Advanced", -1, -1, false)]
    public sealed partial class SytaTorPackage : Package,
        IVsUserData,
        Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget,
        IVsUserSettings
    {
        // The product shell, created and started in InitializeShell. Settings import and export
        // are forwarded to it, and Dispose disposes it. It stays null if InitializeShell never
        // ran, which Dispose checks.
        private SytaTorVsShell shell;

        // Cookie from RegisterPriorityCommandTarget. Zero means nothing is registered, so Dispose
        // unregisters only when the cookie is nonzero and then resets it to zero.
        private uint commandTargetRegCookie;

        public SytaTorPackage()
        {
        }

        // base.Initialize runs before LoadPackage. An OperationAbortedException ends loading
        // without error. Any other exception is reported through ServiceManager.HandleException
        // and then rethrown, wrapped with the same message, so the load fails.
        protected override void Initialize()
        {
            Devart.Shell.Utils.Tracer.WriteLine("Initializing SytaTor Package...");
            base.Initialize();

            try
            {
                LoadPackage();
            }
            catch (OperationAbortedException)
            {
                // return - not an error
            }
            catch (Exception ex)
            {
                Devart.Shell.ServiceManager.HandleException(this, ex);
                throw new Exception(ex.Message, ex);
            }
        }

        // True when the IDE was started with the setup command-line option. GetOption sets isSetup
        // to nonzero when the switch is present, and the option's value string is ignored.
        private bool IsSetup
        {
            get
            {
                int isSetup;
                string value;
                IVsAppCommandLine svsAppCommandLine = (IVsAppCommandLine)GetService(typeof(SVsAppCommandLine));
                svsAppCommandLine.GetOption("setup", out isSetup, out value);
                return isSetup != 0;
            }
        }

        // Builds init parameters over the IDE's OLE service provider and initializes ProductInfo
        // for the IDE version before reading ProductInfo.Instance. Both RegistryRoot and
        // ConfigFolderName get a Visual Studio segment appended. For example, a ConfigFolderName
        // of Cfg becomes Cfg\Visual Studio\.
        private void InitializeShell()
        {
            VsInitParameters initParams = new VsInitParameters((Microsoft.VisualStudio.OLE.Interop.IServiceProvider) GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)));
            ProductInfo.Initialize(initParams.IdeVersion);
            initParams.SetProductInfo(ProductInfo.Instance);
            initParams.UserSettingsFolder = "SytaTorFusion";
            string shellName = "Visual Studio";
            initParams.RegistryRoot += "\\" + shellName + "\\";
            initParams.ConfigFolderName = System.IO.Path.Combine(initParams.ConfigFolderName, shellName + "\\");

            // The shell starts here, before LoadPackage checks IsSetup, so it runs even in setup
            // mode.
            shell = new SytaTorVsShell(initParams);
            shell.Start();
        }

        // Load order: the shell, the TextMarkerProvider service, ShellBootstrap and the module,
        // the globals, the editor and project factories, and finally the priority command target.
        // In setup mode it returns right after starting the shell, so none of the later
        // registrations happen.
        private void LoadPackage()
        {
            InitializeShell();

            if (IsSetup)
                return;

            IProfferService ps_vs = GetService(typeof(IProfferService)) as IProfferService;

            // The service is proffered with this package as its provider. The provider object
            // itself is then added to the package's service container and to ServiceManager, so
            // both look up the same instance under TextMarkerProvider's Guid.
            Guid guid = typeof(TextMarkerProvider).GUID;
            uint cookie = 0;
            ps_vs.ProfferService(ref guid, this, out cookie);

            TextMarkerProvider markerProvider = new TextMarkerProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)));
            ((System.ComponentModel.Design.IServiceContainer)this).AddService(typeof(TextMarkerProvider), markerProvider);
            Devart.Shell.ServiceManager.AddService(guid, markerProvider);

            // ShellBootstrap.Initialize runs before SytaTorVsModule is loaded by its type Guid.
            ShellBootstrap.Initialize();
            Devart.Shell.ServiceManager.Modules.LoadModule(typeof(SytaTorVsModule).GUID);

            // Stores the DTE automation object, and the folder of this package's assembly under
            // the key DebuggerPath, where other code can read them from ServiceManager.Globals.
            Devart.Shell.ServiceManager.Globals[ToolConstants.EnvDteObjectKey] = GetService(typeof(DTE));
            Devart.Shell.ServiceManager.Globals["DebuggerPath"] = Path.GetDirectoryName(this.GetType().Assembly.Location);

            Devart.Shell.Utils.Tracer.WriteLine("Registering 'VsSQLEditorWithEncodingFactory'...");
            // Each factory here is registered with the IDE. SytaTorVsModule.Attach registers new
            // instances of the same types with the product's window service, apart from
            // SqlEncodingEditorFactory.
            this.RegisterEditorFactory(new SqlEncodingEditorFactory());

            Devart.Shell.Utils.Tracer.WriteLine("Registering 'VsSQLEditorFactory'...");
            this.RegisterEditorFactory(new SqlEditorFactory());

            Devart.Shell.Utils.Tracer.WriteLine("Registering 'VsQueryEditorFactory'...");
            this.RegisterEditorFactory(new QueryEditorFactory());

            Devart.Shell.Utils.Tracer.WriteLine("Registering 'VsDiagramEditorFactory'...");
            this.RegisterEditorFactory(new DatabaseDiagramEditorFactory());

            Devart.Shell.Utils.Tracer.WriteLine("Registering 'VsSCompEditorFactory'...");
            this.RegisterEditorFactory(new SchemaCompareEditorFactory());

            Devart.Shell.Utils.Tracer.WriteLine("Registering 'VsDCompEditorFactory'...");
            this.RegisterEditorFactory(new DataCompareEditorFactory());

            Devart.Shell.Utils.Tracer.WriteLine("Registering 'VsDataReportEditorFactory'...");
            this.RegisterEditorFactory(new ReportEditorFactory());

            Devart.Shell.Utils.Tracer.WriteLine("Registering 'VsMasterDetailsEditorFactory'...");
            this.RegisterEditorFactory(new MetadataEditorFactory());

            Devart.Shell.Utils.Tracer.WriteLine("Registering 'VsDbObjectEditorFactory'...");
            this.RegisterEditorFactory(new GenericEditorFactory());

            Devart.Shell.Utils.Tracer.WriteLine("Registering 'VsDbProjectFactory'...");
            // VsDbProjectFactory takes this package as its argument. The same type is named in the
            // ProvideProjectFactory attribute.
            this.RegisterProjectFactory(new VsDbProjectFactory(this));
            
            // A new CommandTarget is registered as a priority command target with flags 0. The
            // cookie is kept so Dispose can unregister it.
            IVsRegisterPriorityCommandTarget target = (IVsRegisterPriorityCommandTarget)GetService(typeof(SVsRegisterPriorityCommandTarget));

            target.RegisterPriorityCommandTarget(0, new CommandTarget(), out commandTargetRegCookie);
            Devart.Shell.Utils.Tracer.WriteLine("SytaTor Package loaded.");
        }

        // Tool windows are told about the close first, then pending connection transactions are
        // finished. An OperationAbortedException from either step vetoes the close. Any other
        // exception is reported and the close still goes ahead. The method returns 0 (S_OK)
        // whether or not the close is vetoed.
        protected override int QueryClose(out bool canClose)
        {
            canClose = true;

            try
            {
                ConnectionListHandlers.NotifyToolWindowsClosing();
                ((DataConnectionService)ServiceManager.GetService<IDataConnectionService>()).FinishPendingTransactions();
            }
            catch (OperationAbortedException)
            {
                canClose = false;
            }
            catch (Exception ex)
            {
                ServiceManager.HandleException(this, ex);
            }

            return 0;
        }

        // The finally block makes base.Dispose run even when disposing the shell or unregistering
        // throws. Resetting the cookie to zero stops a later call from unregistering again.
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (shell != null)
                    shell.Dispose();

                if (commandTargetRegCookie != 0)
                {
                    IVsRegisterPriorityCommandTarget svsRegisterPriorityCommandTarget = (IVsRegisterPriorityCommandTarget)GetService(typeof(SVsRegisterPriorityCommandTarget));
                    svsRegisterPriorityCommandTarget.UnregisterPriorityCommandTarget(commandTargetRegCookie);
                    commandTargetRegCookie = 0;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region IVsUserData

        // No data is offered for any key: pvtData is always null and the result is E_INVALIDARG.
        public int GetData(ref Guid riidKey, out object pvtData)
        {
            pvtData = null;
            return unchecked((int)0x80070057);
        }

        // Nor is any data taken: E_INVALIDARG, as GetData answers.
        public int SetData(ref Guid riidKey, object vtData)
        {
            return unchecked((int)0x80070057);
        }

        #endregion

        #region IOleCommandTarget

        // Forwards to the product's command service, passing null for its last two arguments.
        // While ServiceManager.Commands is null, the method returns 0x80040104 instead.
        public int Exec(ref Guid guidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (ServiceManager.Commands == null)
                return unchecked((int)0x80040104);
            return ((IVsCommandService)ServiceManager.Commands).Exec(ref guidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut, null, null);
        }

        // Forwards in the same way as Exec, with the same 0x80040104 result when there is no
        // command service. prgCmds is passed through for the service to fill.
        public int QueryStatus(ref Guid guidCmdGroup, uint cCmds, Microsoft.VisualStudio.OLE.Interop.OLECMD[] prgCmds, IntPtr pCmdText)
        {
            if (ServiceManager.Commands == null)
                return unchecked((int)0x80040104);
            return ((IVsCommandService)ServiceManager.Commands).QueryStatus(ref guidCmdGroup, cCmds, prgCmds, pCmdText, null, null);
        }

        #endregion

        #region IVsUserSettings Members

        // Settings export and import go straight to the shell, so InitializeShell must have run
        // first.
        int IVsUserSettings.ExportSettings(string pszCategoryGUID, IVsSettingsWriter pSettings)
        {
            return shell.ExportSettings(pszCategoryGUID, pSettings);
        }

        int IVsUserSettings.ImportSettings(string pszCategoryGUID, IVsSettingsReader pSettings, uint flags, ref int pfRestartRequired)
        {
            return shell.ImportSettings(pszCategoryGUID, pSettings, flags, ref pfRestartRequired);
        }

        #endregion
    }
}
