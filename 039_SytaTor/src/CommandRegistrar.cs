/*
 * Registers the designer's commands with the Visual Studio command service under one GUID,
 * EditorGuids.DesignerGuid, each with a numeric ID, a command name and a group name. A_0 is
 * prepended to many names and groups, so with A_0 = "X" the Security command becomes "XSecurity"
 * in group "XDatabase". The compare, export, import, data-editor and version-control commands use
 * fixed names and groups instead. The IDs agree with the constants in CommandIds, which are not
 * referenced here.
 */
using System;
using Devart.Shell.Vs;
using Devart.Shell.Utils;
using Devart.Shell;

internal sealed class CommandRegistrar
{
  public static void AddVsCommands(string A_0)
  {
    // Direct cast: if the shell's command service does not implement IVsCommandService, this
    // throws InvalidCastException before any command is added.
    IVsCommandService cmdSrv = (IVsCommandService)Devart.Shell.ServiceManager.Commands;
    Guid sytaTorVs = EditorGuids.DesignerGuid;
    cmdSrv.AddCommand(sytaTorVs, 24, A_0 + "Security", A_0 + "Database");
	cmdSrv.AddCommand(sytaTorVs, 34, "SQLFormatter", A_0 + "Database");
	
	cmdSrv.AddCommand(sytaTorVs, 32, "SchemaComparison", "SqlDatabaseCompare");
	cmdSrv.AddCommand(sytaTorVs, 33, "DataComparison", "SqlDatabaseCompare");

	// The group is CommandHandlerRegistration's ProviderName value, the group under which this
	// command's handler is registered.
	cmdSrv.AddCommand(sytaTorVs, 80, "ExportDataMenu", "SytaTorSqlServerVs");

  cmdSrv.AddCommand(sytaTorVs, 20, "DataImportMenu", "SytaTorSqlServerVs");

	cmdSrv.AddCommand(sytaTorVs, 18, A_0 + "GenerateDDLMenu", A_0 + "Database");
	
  cmdSrv.AddCommand(sytaTorVs, 19, A_0 + "ExecuteScript", A_0 + "Database");
   
	cmdSrv.AddCommand(sytaTorVs, 0x100 /*F1_HELP*/, A_0 + "F1Help", A_0 + "Database");
   cmdSrv.AddCommand(sytaTorVs, 0x102 /*FEEDBACK*/ , A_0 + "Feedback", A_0 + "Database");
   cmdSrv.AddCommand(sytaTorVs, 0x104 /*SUGGEST FEATURE*/ , A_0 + "SuggestFeature", A_0 + "Database");
   cmdSrv.AddCommand(sytaTorVs, 0x10C /*VISIT_VSGALLERY*/ , A_0 + "VisitVsGallery", A_0 + "Database");
   cmdSrv.AddCommand(sytaTorVs, 0x101 /*ABOUT*/, A_0 + "About", A_0 + "Database");
   cmdSrv.AddCommand(sytaTorVs, 0x103 /*CHECKUPDATES*/ , A_0 + "CheckUpdates", A_0 + "Database");
   
	cmdSrv.AddCommand(sytaTorVs, 0x107,"NewSchemaSnapshotMenu", A_0 + "Database");

  cmdSrv.AddCommand(sytaTorVs, 0x10d /*VCManager*/,"VersionControlManager", "SqlDatabaseCompare");
  cmdSrv.AddCommand(sytaTorVs, 0x10e /*VCAliases*/,"VersionControlAliases", "SqlDatabaseCompare");


  // data editor commands:
  cmdSrv.AddCommand(sytaTorVs, 96 /*PageStorageId*/, "PageStorage", "SytaTorSqlServerVs");
  // This entry and PageStorage use group "SytaTorSqlServerVs", the same ProviderName that
  // CommandHandlerRegistration uses for their handlers.
  cmdSrv.AddCommand(sytaTorVs, 101 /*PageTriggerAdvancedId*/, "PageTriggerAdvanced", "SytaTorSqlServerVs");

   // database diagram Commands:
   cmdSrv.AddCommand(sytaTorVs, 0x410, "SelectTool", A_0 + "DatabaseDiagram");
   // Diagram tool IDs run from 0x410 (1040) to 0x41d (1053), all in group A_0 + "DatabaseDiagram".
   cmdSrv.AddCommand(sytaTorVs, 0x411, "TableTool", A_0 + "DatabaseDiagram");
   cmdSrv.AddCommand(sytaTorVs, 0x412, "ViewTool", A_0 + "DatabaseDiagram");
   cmdSrv.AddCommand(sytaTorVs, 0x413, "ProcedureTool", A_0 + "DatabaseDiagram");
   cmdSrv.AddCommand(sytaTorVs, 0x414, "FunctionTool", A_0 + "DatabaseDiagram");
   cmdSrv.AddCommand(sytaTorVs, 0x415, "RelationTool", A_0 + "DatabaseDiagram");
   cmdSrv.AddCommand(sytaTorVs, 0x417, "ContainerTool", A_0 + "DatabaseDiagram");
   cmdSrv.AddCommand(sytaTorVs, 0x418, "NoteTool", A_0 + "DatabaseDiagram");
   cmdSrv.AddCommand(sytaTorVs, 0x419, "StampTool", A_0 + "DatabaseDiagram");
   cmdSrv.AddCommand(sytaTorVs, 0x41a, "ImageTool", A_0 + "DatabaseDiagram");
   cmdSrv.AddCommand(sytaTorVs, 0x41B, "ShowComments", A_0 + "DatabaseDiagram");
   cmdSrv.AddCommand(sytaTorVs, 0x41c, "Refresh", A_0 + "DatabaseDiagram");
   cmdSrv.AddCommand(sytaTorVs, 0x41d, "StopRefresh", A_0 + "DatabaseDiagram");
   // 0x415 + 1 is 0x416, the ID between RelationTool (0x415) and ContainerTool (0x417).
   cmdSrv.AddCommand(sytaTorVs, (0x415 + 1), "VirtualRelationTool", A_0 + "DatabaseDiagram");
	}
}
