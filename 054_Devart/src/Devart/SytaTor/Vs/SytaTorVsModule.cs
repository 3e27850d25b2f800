/*
 * Product module that plugs the SytaTor features into the shell. Attach sets up error handling,
 * command handlers, document default names and editor factories, the last two inside delegates
 * that receive the document and window services. SetupUI registers command groups, commands and
 * bars. GetService, CreateToolWindowControl and CreateOptionGroup act as factories keyed by Guid
 * or string id, and each returns null for a key it does not match. The IUserSettings methods save
 * or load connections and categories as XML.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Utils;
using MsResources = Microsoft.VisualStudio.Shell.Interop.__VSFPROPID;

using Devart.Shell.Vs;
using Devart.SytaTor.Data;
using Devart.SytaTor.UI;
using EnvDTE;

namespace Devart.SytaTor.Vs
{
    [Guid("B0CDE516-2603-4918-BB43-E00DABDC5F40")]
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal sealed partial class SytaTorVsModule : CommandTargetHelper, IModule, IOptionProvider, IUserSettings
    {
        /// <summary>
        /// Created in Attach, then disposed and cleared in Detach. The null check makes a repeated
        /// Detach, or one without Attach, do nothing.
        /// </summary>
        private CategoryEventSubscriber ctl;

        #region IModule Members

        public void Attach()
        {
            // The error handler is built over ServiceManager.Shell.
            ServiceManager.GetService<IErrorReportService>().AddErrorHandler(new ErrorReportHandler(ServiceManager.Shell));
            ctl = new CategoryEventSubscriber();
            DataConnectionService.RegisterCommandHandlers(this);

            SytaTorCommands.RegisterHandlers(this);

            // The delegate receives the document service from MiscUtils.DoWhenServiceCreated. The
            // default names are set only when that service also implements IVsDocumentService.
            MiscUtils.DoWhenServiceCreated<IDocumentService>(delegate(IDocumentService srv)
            {
                srv.RegisterDocumentFactory(typeof(global::DocumentFactory).GUID, new global::DocumentFactory());
                Devart.Shell.Vs.IVsDocumentService vsDocSrv = srv as Devart.Shell.Vs.IVsDocumentService;
                if (vsDocSrv != null)
                {
                    // TrimStart turns ".sql" into "sql", so each default is keyed by the extension
                    // without its dot.
                    vsDocSrv.SetDefaultFileName(".sql".TrimStart('.'), GlossaryRes.Sql);
                    vsDocSrv.SetDefaultFileName(".dbd".TrimStart('.'), DatabaseDiagramSR.DbDiagramMoniker);
                    vsDocSrv.SetDefaultFileName(".rdb".TrimStart('.'), DataReportSR.DataReportMoniker);
                    vsDocSrv.SetDefaultFileName(".mdet".TrimStart('.'), MasterDetailSR.MasterDetailMoniker);
                }
            });

            MiscUtils.DoWhenServiceCreated<IWindowService>(delegate(IWindowService srv)
            {
                Devart.Shell.Vs.IVsWindowService vsWindowSrv = srv as Devart.Shell.Vs.IVsWindowService;
                if (vsWindowSrv != null)
                {
                    // These go to the product's window service, separate from the IDE
                    // registrations in SytaTorPackage.LoadPackage.
                    vsWindowSrv.RegisterEditorFactory(new SqlEditorFactory());
                    vsWindowSrv.RegisterEditorFactory(new QueryEditorFactory());
                    vsWindowSrv.RegisterEditorFactory(new DatabaseDiagramEditorFactory());
                    vsWindowSrv.RegisterEditorFactory(new SchemaCompareEditorFactory());
                    vsWindowSrv.RegisterEditorFactory(new DataCompareEditorFactory());
                    vsWindowSrv.RegisterEditorFactory(new ReportEditorFactory());
                    vsWindowSrv.RegisterEditorFactory(new MetadataEditorFactory());
                    vsWindowSrv.RegisterEditorFactory(new GenericEditorFactory());
                }
            });
        }

        /// <summary>
        /// IndiaGuid gets its control from the explorer service. JulietGuid, KiloGuid, MikeGuid and
        /// NovemberGuid each get a new control on every call, and any other Guid yields null.
        /// </summary>
        public IToolWindowControl CreateToolWindowControl(Guid windowId)
        {
            if (windowId == KnownGuids.IndiaGuid)
                return ((ExplorerService)ServiceManager.GetService<IExplorerService>()).GetToolWindowControl();
            else if (windowId == KnownGuids.JulietGuid)
                return new FindObjectControl();
            else if (windowId == KnownGuids.KiloGuid)
                return new FindObjectResultsControl();
            else if (windowId == KnownGuids.MikeGuid)
                return new SummaryWindow2();
            else if (windowId == KnownGuids.NovemberGuid)
                return new DataSourceToolWindow();
            return null;
        }

        public void Detach()
        {
            if (ctl != null)
            {
                ctl.Dispose();
                ctl = null;
            }
        }

        /// <summary>
        /// Each matched Guid builds a new service instance, and unknown Guids return null. The form
        /// designer service wraps the DTE obtained from the provider stored under
        /// ToolConstants.ServiceProviderKey in ServiceManager.Globals.
        /// </summary>
        public object GetService(Guid serviceId)
        {
            if (serviceId == typeof(IDataConnectionService).GUID)
                return new DataConnectionService();
            else if (serviceId == typeof(IDatabaseProviderService).GUID)
                return new DatabaseProviderRegistry();
            else if (serviceId == typeof(IFormDesignerService).GUID)
                return new FormDesignerService((DTE)VsServiceProvider.GetService(ServiceManager.Globals[ToolConstants.ServiceProviderKey], typeof(DTE).GUID));
            else if (serviceId == typeof(ISummaryWindowService).GUID)
                return new SummaryWindowService();
            else if (serviceId == typeof(IExplorerService).GUID)
                return new ExplorerService();
            else if (serviceId == Devart.SytaTor.Projects.DbProjectFactory.FactoryGuid)
                return new Devart.SytaTor.Projects.DbProjectFactory();

            return null;
        }

        public void SetupUI()
        {
            ICommandService commands = ServiceManager.Commands;

            // The four command groups are registered under this module's Guid before any commands,
            // bars or table commands are added. DataConnectionService adds its UI last.
            Guid module = typeof(SytaTorVsModule).GUID;
            commands.RegisterCommandGroup("SytaTorVs", module);
            commands.RegisterCommandGroup("Document", module);
            commands.RegisterCommandGroup("SytaTor", module);
            commands.RegisterCommandGroup("Summary", module);
            SytaTorCommands.AddCommands();
            CommandRegistration.RegisterCommands();
            CommandBarSetup.RegisterCommandsAndBars();
            TableEditorCommands.RegisterTableCommands();
            DataConnectionService.SetupUI();
        }

        /// <summary>
        /// Unknown ids return null.
        /// </summary>
        // The package's pages name their controls (OptionsPageControl by type): no page is made here.
        public IOptionPage CreateOptionPage(string id)
        {
            return null;
        }

        /// <summary>
        /// Each known id, matched case-sensitively, builds a new option group. "ObjectViewer"
        /// yields SummaryOptionGroup, and any other id, null included, returns null.
        /// </summary>
        public IOptionGroup CreateOptionGroup(string id)
        {
            switch (id)
            {
                case "Document":
                    return new DocumentOptionGroup();
                case "Language":
                    return new LanguageOptionGroup();
                case "DbExplorer":
                    return new DbExplorerOptionGroup();
                case "FormattingGeneral":
                    return new Devart.SytaTor.LanguageService.GeneralFormattingOptionGroup();
                case "DdlGlobal":
                    return new DdlGlobalOptionGroup();
                case "SchemaCompareDocument":
                    return new SchemaCompareDocumentOptionGroup();
                case "DbEditor":
                    return new DbEditorOptionGroup();
                case "DataComparisonCommon":
                    return new DataComparisonCommonOptionGroup();
                case "ObjectViewer":
                    return new SummaryOptionGroup();
            }
            return null;
        }

        #endregion

        #region IUserSettings Members

        /// <summary>
        /// Only the "Connections" and "Categories" categories are written. For any other category
        /// the writer gets nothing.
        /// </summary>
        public void ExportSettings(string category, XmlTextWriter writer)
        {
            if (category == "Connections")
                ConnectionPersistence.SaveConnections(writer);
            else if (category == "Categories")
                CategoryStorage.SaveCategories(writer);
        }

        /// <summary>
        /// Reads back the same two categories as ExportSettings. For other categories the reader is
        /// left untouched.
        /// </summary>
        public void ImportSettings(string category, XmlTextReader reader)
        {
            if (category == "Connections")
                ConnectionPersistence.LoadConnections(reader);
            else if (category == "Categories")
                CategoryStorage.LoadCategories(reader);
        }

        /// <summary>
        /// Resetting does nothing for any category, so neither connections nor categories are
        /// cleared here.
        /// </summary>
        public void ResetSettings(string category)
        {
        }

        #endregion
    }
}
