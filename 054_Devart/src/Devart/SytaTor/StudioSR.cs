using System.Windows.Controls;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Common;
using Microsoft.Win32;
using Devart.Data;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class StudioSR 
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;
        internal StudioSR()
        {
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Devart.SytaTor.StudioSR", typeof(StudioSR).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        internal static string BuildPivotTableCmdText
        {
            get
            {
                return ResourceManager.GetString("BuildPivotTableCmdText", resourceCulture);
            }
        }
        internal static string BuildPivotTableCmdTooltip
        {
            get
            {
                return ResourceManager.GetString("BuildPivotTableCmdTooltip", resourceCulture);
            }
        }
        internal static string CompareDataCmdText
        {
            get
            {
                return ResourceManager.GetString("CompareDataCmdText", resourceCulture);
            }
        }
        internal static string CompareDataCmdTooltip
        {
            get
            {
                return ResourceManager.GetString("CompareDataCmdTooltip", resourceCulture);
            }
        }
        internal static string ConnectionRequired
        {
            get
            {
                return ResourceManager.GetString("ConnectionRequired", resourceCulture);
            }
        }
        internal static string Database
        {
            get
            {
                return ResourceManager.GetString("Database", resourceCulture);
            }
        }
        internal static string DatabaseBar_DisplayName
        {
            get
            {
                return ResourceManager.GetString("DatabaseBar_DisplayName", resourceCulture);
            }
        }
        internal static string DatabaseTools
        {
            get
            {
                return ResourceManager.GetString("DatabaseTools", resourceCulture);
            }
        }
        internal static string DataComparisonToolCmdText
        {
            get
            {
                return ResourceManager.GetString("DataComparisonToolCmdText", resourceCulture);
            }
        }
        internal static string DataComparisonToolCmdTooltip
        {
            get
            {
                return ResourceManager.GetString("DataComparisonToolCmdTooltip", resourceCulture);
            }
        }
        internal static string DataExportToolCmdText
        {
            get
            {
                return ResourceManager.GetString("DataExportToolCmdText", resourceCulture);
            }
        }
        internal static string DataExportToolCmdTooltip
        {
            get
            {
                return ResourceManager.GetString("DataExportToolCmdTooltip", resourceCulture);
            }
        }
        internal static string DataImportToolCmdText
        {
            get
            {
                return ResourceManager.GetString("DataImportToolCmdText", resourceCulture);
            }
        }
        internal static string DataImportToolCmdTooltip
        {
            get
            {
                return ResourceManager.GetString("DataImportToolCmdTooltip", resourceCulture);
            }
        }
        internal static string DesignNewReportCmdText
        {
            get
            {
                return ResourceManager.GetString("DesignNewReportCmdText", resourceCulture);
            }
        }
        internal static string DesignNewReportCmdTooltip
        {
            get
            {
                return ResourceManager.GetString("DesignNewReportCmdTooltip", resourceCulture);
            }
        }
        internal static string DesignQueryCmdText
        {
            get
            {
                return ResourceManager.GetString("DesignQueryCmdText", resourceCulture);
            }
        }
        internal static string ExportDataToFileCmdText
        {
            get
            {
                return ResourceManager.GetString("ExportDataToFileCmdText", resourceCulture);
            }
        }
        internal static string FindDataCmdText
        {
            get
            {
                return ResourceManager.GetString("FindDataCmdText", resourceCulture);
            }
        }
        internal static string FindDataCmdTooltip
        {
            get
            {
                return ResourceManager.GetString("FindDataCmdTooltip", resourceCulture);
            }
        }
        internal static string InvalidMruCount
        {
            get
            {
                return ResourceManager.GetString("InvalidMruCount", resourceCulture);
            }
        }
        internal static string LastModified
        {
            get
            {
                return ResourceManager.GetString("LastModified", resourceCulture);
            }
        }
        internal static string LatestRevision
        {
            get
            {
                return ResourceManager.GetString("LatestRevision", resourceCulture);
            }
        }
        internal static string LocalCopy
        {
            get
            {
                return ResourceManager.GetString("LocalCopy", resourceCulture);
            }
        }
        internal static string NewBar_DisplayName
        {
            get
            {
                return ResourceManager.GetString("NewBar_DisplayName", resourceCulture);
            }
        }
        internal static string NewObjectCmdText
        {
            get
            {
                return ResourceManager.GetString("NewObjectCmdText", resourceCulture);
            }
        }
        internal static string NewObjectCmdToolTip
        {
            get
            {
                return ResourceManager.GetString("NewObjectCmdToolTip", resourceCulture);
            }
        }
        internal static string NewQueryBuilderCmdText
        {
            get
            {
                return ResourceManager.GetString("NewQueryBuilderCmdText", resourceCulture);
            }
        }
        internal static string NewQueryBuilderCmdToolTip
        {
            get
            {
                return ResourceManager.GetString("NewQueryBuilderCmdToolTip", resourceCulture);
            }
        }
        internal static string NewQueryBuilderToolCmdText
        {
            get
            {
                return ResourceManager.GetString("NewQueryBuilderToolCmdText", resourceCulture);
            }
        }
        internal static string NewQueryBuilderToolCmdTooltip
        {
            get
            {
                return ResourceManager.GetString("NewQueryBuilderToolCmdTooltip", resourceCulture);
            }
        }
        internal static string NewQueryProfilerToolCmdText
        {
            get
            {
                return ResourceManager.GetString("NewQueryProfilerToolCmdText", resourceCulture);
            }
        }
        internal static string NewQueryProfilerToolCmdTooltip
        {
            get
            {
                return ResourceManager.GetString("NewQueryProfilerToolCmdTooltip", resourceCulture);
            }
        }
        internal static string NewSqlEditorCmdText
        {
            get
            {
                return ResourceManager.GetString("NewSqlEditorCmdText", resourceCulture);
            }
        }
        internal static string NewSqlEditorCmdText2
        {
            get
            {
                return ResourceManager.GetString("NewSqlEditorCmdText2", resourceCulture);
            }
        }
        internal static string NewSqlEditorCmdToolTip
        {
            get
            {
                return ResourceManager.GetString("NewSqlEditorCmdToolTip", resourceCulture);
            }
        }
        internal static string NewSqlEditorToolCmdText
        {
            get
            {
                return ResourceManager.GetString("NewSqlEditorToolCmdText", resourceCulture);
            }
        }
        internal static string NewSqlEditorToolCmdTooltip
        {
            get
            {
                return ResourceManager.GetString("NewSqlEditorToolCmdTooltip", resourceCulture);
            }
        }
        internal static string NoRecentFiles
        {
            get
            {
                return ResourceManager.GetString("NoRecentFiles", resourceCulture);
            }
        }
        internal static string OpenSqlEditorCmdText
        {
            get
            {
                return ResourceManager.GetString("OpenSqlEditorCmdText", resourceCulture);
            }
        }
        internal static string Points
        {
            get
            {
                return ResourceManager.GetString("Points", resourceCulture);
            }
        }
        internal static string ProjectsControl_CreateProject
        {
            get
            {
                return ResourceManager.GetString("ProjectsControl_CreateProject", resourceCulture);
            }
        }
        internal static string ProjectsControl_OpenProject
        {
            get
            {
                return ResourceManager.GetString("ProjectsControl_OpenProject", resourceCulture);
            }
        }
        internal static string RecentFilesControl_NoRecentFiles
        {
            get
            {
                return ResourceManager.GetString("RecentFilesControl_NoRecentFiles", resourceCulture);
            }
        }
        internal static string RecentFilesControl_NoRecentFilesDescription
        {
            get
            {
                return ResourceManager.GetString("RecentFilesControl_NoRecentFilesDescription", resourceCulture);
            }
        }
        internal static string RecentFilesControl_NoRecentProjects
        {
            get
            {
                return ResourceManager.GetString("RecentFilesControl_NoRecentProjects", resourceCulture);
            }
        }
        internal static string RecentFilesControl_NoRecentProjectsDescription
        {
            get
            {
                return ResourceManager.GetString("RecentFilesControl_NoRecentProjectsDescription", resourceCulture);
            }
        }
        internal static string RecentQueriesControl_OpenQuery
        {
            get
            {
                return ResourceManager.GetString("RecentQueriesControl_OpenQuery", resourceCulture);
            }
        }
        internal static string Server
        {
            get
            {
                return ResourceManager.GetString("Server", resourceCulture);
            }
        }
        internal static string SpecifiedRevision
        {
            get
            {
                return ResourceManager.GetString("SpecifiedRevision", resourceCulture);
            }
        }
        internal static string Standard
        {
            get
            {
                return ResourceManager.GetString("Standard", resourceCulture);
            }
        }
        internal static string StartPage_CreateDbObjectName
        {
            get
            {
                return ResourceManager.GetString("StartPage_CreateDbObjectName", resourceCulture);
            }
        }
        internal static string StartPage_ExecuteScriptName
        {
            get
            {
                return ResourceManager.GetString("StartPage_ExecuteScriptName", resourceCulture);
            }
        }
        internal static string StartPage_FindDbObjectDescription
        {
            get
            {
                return ResourceManager.GetString("StartPage_FindDbObjectDescription", resourceCulture);
            }
        }
        internal static string StartPage_FindDbObjectName
        {
            get
            {
                return ResourceManager.GetString("StartPage_FindDbObjectName", resourceCulture);
            }
        }
        internal static string StartPage_MasterDetailDescription
        {
            get
            {
                return ResourceManager.GetString("StartPage_MasterDetailDescription", resourceCulture);
            }
        }
        internal static string StartPage_MasterDetailName
        {
            get
            {
                return ResourceManager.GetString("StartPage_MasterDetailName", resourceCulture);
            }
        }
        internal static string StartPage_NewDataCompareName
        {
            get
            {
                return ResourceManager.GetString("StartPage_NewDataCompareName", resourceCulture);
            }
        }
        internal static string StartPage_NewDbDiagramDescription
        {
            get
            {
                return ResourceManager.GetString("StartPage_NewDbDiagramDescription", resourceCulture);
            }
        }
        internal static string StartPage_NewDbDiagramName
        {
            get
            {
                return ResourceManager.GetString("StartPage_NewDbDiagramName", resourceCulture);
            }
        }
        internal static string StartPage_NewProjectName
        {
            get
            {
                return ResourceManager.GetString("StartPage_NewProjectName", resourceCulture);
            }
        }
        internal static string StartPage_NewSqlEditorName
        {
            get
            {
                return ResourceManager.GetString("StartPage_NewSqlEditorName", resourceCulture);
            }
        }
        internal static string StartPage_SchemaCompareDescription
        {
            get
            {
                return ResourceManager.GetString("StartPage_SchemaCompareDescription", resourceCulture);
            }
        }
        internal static string StartPage_SecurityManagerDescription
        {
            get
            {
                return ResourceManager.GetString("StartPage_SecurityManagerDescription", resourceCulture);
            }
        }
        internal static string StartPage_SecurityManagerName
        {
            get
            {
                return ResourceManager.GetString("StartPage_SecurityManagerName", resourceCulture);
            }
        }
        internal static string StartPage_SessionManagerDescription
        {
            get
            {
                return ResourceManager.GetString("StartPage_SessionManagerDescription", resourceCulture);
            }
        }
        internal static string StartPage_SessionManagerName
        {
            get
            {
                return ResourceManager.GetString("StartPage_SessionManagerName", resourceCulture);
            }
        }
        internal static string StartPageBackup
        {
            get
            {
                return ResourceManager.GetString("StartPageBackup", resourceCulture);
            }
        }
        internal static string StartPageCaption
        {
            get
            {
                return ResourceManager.GetString("StartPageCaption", resourceCulture);
            }
        }
        internal static string StartPageCreateConnection
        {
            get
            {
                return ResourceManager.GetString("StartPageCreateConnection", resourceCulture);
            }
        }
        internal static string StartPageCreateQuery
        {
            get
            {
                return ResourceManager.GetString("StartPageCreateQuery", resourceCulture);
            }
        }
        internal static string StartPageCreateSql
        {
            get
            {
                return ResourceManager.GetString("StartPageCreateSql", resourceCulture);
            }
        }
        internal static string StartPageDevart
        {
            get
            {
                return ResourceManager.GetString("StartPageDevart", resourceCulture);
            }
        }
        internal static string StartPageForum
        {
            get
            {
                return ResourceManager.GetString("StartPageForum", resourceCulture);
            }
        }
        internal static string StartPageLoadLastProject
        {
            get
            {
                return ResourceManager.GetString("StartPageLoadLastProject", resourceCulture);
            }
        }
        internal static string StartPageProductHome
        {
            get
            {
                return ResourceManager.GetString("StartPageProductHome", resourceCulture);
            }
        }
        internal static string StartPageRecentFilesCaption
        {
            get
            {
                return ResourceManager.GetString("StartPageRecentFilesCaption", resourceCulture);
            }
        }
        internal static string StartPageRestoreDocuments
        {
            get
            {
                return ResourceManager.GetString("StartPageRestoreDocuments", resourceCulture);
            }
        }
        internal static string StartPageRevision
        {
            get
            {
                return ResourceManager.GetString("StartPageRevision", resourceCulture);
            }
        }
        internal static string StartPageShowDataComparisonWizard
        {
            get
            {
                return ResourceManager.GetString("StartPageShowDataComparisonWizard", resourceCulture);
            }
        }
        internal static string StartPageShowEmpty
        {
            get
            {
                return ResourceManager.GetString("StartPageShowEmpty", resourceCulture);
            }
        }
        internal static string StartPageShowSchemaComparisonWizard
        {
            get
            {
                return ResourceManager.GetString("StartPageShowSchemaComparisonWizard", resourceCulture);
            }
        }
        internal static string StartPageShowStartPage
        {
            get
            {
                return ResourceManager.GetString("StartPageShowStartPage", resourceCulture);
            }
        }
        internal static string StartPageSnapshot
        {
            get
            {
                return ResourceManager.GetString("StartPageSnapshot", resourceCulture);
            }
        }
        internal static string StartPageSupport
        {
            get
            {
                return ResourceManager.GetString("StartPageSupport", resourceCulture);
            }
        }
        internal static string WorkspaceControl_BackupDatabase
        {
            get
            {
                return ResourceManager.GetString("WorkspaceControl_BackupDatabase", resourceCulture);
            }
        }
        internal static string WorkspaceControl_ManageSecurity
        {
            get
            {
                return ResourceManager.GetString("WorkspaceControl_ManageSecurity", resourceCulture);
            }
        }
        internal static string WorkspaceControl_NewConnection
        {
            get
            {
                return ResourceManager.GetString("WorkspaceControl_NewConnection", resourceCulture);
            }
        }
        internal static string WorkspaceControl_NewQueryBuilder
        {
            get
            {
                return ResourceManager.GetString("WorkspaceControl_NewQueryBuilder", resourceCulture);
            }
        }
        internal static string WorkspaceControl_NewSqlDocument
        {
            get
            {
                return ResourceManager.GetString("WorkspaceControl_NewSqlDocument", resourceCulture);
            }
        }
    }
}
