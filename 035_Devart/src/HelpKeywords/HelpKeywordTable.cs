/*
 * Holds the help keywords for the SQL Server dialogs and wizard pages and registers each one with
 * its web help topic. The keywords are static readonly strings assigned in the static constructor.
 * The constructor then calls RegisterKeywords, which passes a keyword-to-topic dictionary to
 * CommonHelpKeywords.AddWebKeywordTable. C# runs the static constructor once, before the first use
 * of any static member. As a result, the table is registered the first time any keyword is read,
 * and never again.
 */
using Devart.Shell.Utils;
using Devart.Shell;

namespace HelpKeywords
{
	internal sealed class HelpKeywordTable
	{
        /// <summary>
        /// These fields are readonly, so they can be assigned only in the static constructor below.
        /// The connection-related dialogs come first.
        /// </summary>
        public static readonly string ConnectionEditorGeneral;
        public static readonly string ConnectionEditorAdvanced;
        public static readonly string ConnectionPrompt;
        public static readonly string BrowseServers;
        public static readonly string ParametersEditor;
        public static readonly string SecurityManager;
        public static readonly string AttachDatabaseForm;
        public static readonly string DetachDatabaseForm;
        /// <summary>
        /// These are the keywords for the index maintenance dialogs and the schema mapping dialog.
        /// </summary>
        public static readonly string RebuildIndexForm;
        public static readonly string ReorganizeIndexForm;
        public static readonly string DisableIndexForm;
        public static readonly string MappingOwnersForm;
        /// <summary>
        /// These are the pages of the schema export (script generation) wizard, in page order.
        /// </summary>
        public static readonly string SchemaExportConnectionPage;
        public static readonly string SchemaExportObjectsPage;
        public static readonly string SchemaExportOptionsPage;
        public static readonly string SchemaExportErrorsPage;
        public static readonly string SchemaExportProgressPage;
        public static readonly string SchemaExportFinishPage;
        /// <summary>
        /// These are the pages of the backup wizard.
        /// </summary>
        public static readonly string BackupDatabaseGeneralPage;
        public static readonly string BackupDatabaseMediaOptionsPage;
        public static readonly string BackupDatabaseBackupOptionsPage;
        public static readonly string BackupDatabaseProgressPage;
        public static readonly string BackupDatabaseFinishPage;
        /// <summary>
        /// These are the pages of the restore wizard.
        /// </summary>
        public static readonly string RestoreDatabaseSourcePage;
        public static readonly string RestoreDatabaseFilesPage;
        public static readonly string RestoreDatabaseOptionsPage;
        public static readonly string RestoreDatabaseProgressPage;
        public static readonly string RestoreDatabaseFinishPage;
        /// <summary>
        /// These are the pages of the copy database wizard.
        /// </summary>
        public static readonly string CopyDatabaseSelectConnectionsPage;
        public static readonly string CopyDatabaseSelectDatabasesPage;
        public static readonly string CopyDatabaseTargetDatabasesPage;
        public static readonly string CopyDatabaseTransferSettingsPage;
        public static readonly string CopyDatabaseCopyLoginsPage;
        public static readonly string CopyDatabaseTransferErrorOptionsPage;
        public static readonly string CopyDatabaseProgressPage;
        public static readonly string CopyDatabaseTransferFinishPage;
        /// <summary>
        /// The start page keyword is the last one registered.
        /// </summary>
        public static readonly string StartPage;

        /// <summary>
        /// The private constructor stops instances from being created; all members are static.
        /// </summary>
        private HelpKeywordTable()
        {
        }

        /// <summary>
        /// All fields must be assigned before RegisterKeywords runs, because its dictionary
        /// initializer reads them. If the call moved to the top, every key would still be null, and
        /// adding a null key to a Dictionary throws ArgumentNullException.
        /// </summary>
        static HelpKeywordTable()
        {
            // Most values are "Devart.SytaTor.SqlServer." followed by the field's own name. These
            // strings are the keys the help system looks up, so changing one means updating
            // wherever that keyword is requested.
            ConnectionEditorGeneral = "Devart.SytaTor.SqlServer.ConnectionEditorGeneral";
            ConnectionEditorAdvanced = "Devart.SytaTor.SqlServer.ConnectionEditorAdvanced";
            ConnectionPrompt = "Devart.SytaTor.SqlServer.ConnectionPrompt";
            BrowseServers = "X4pj9WronQ5m3fsW7u.aGSiritB10eEGvxg9B";
            ParametersEditor = "Devart.SytaTor.SqlServer.ParametersEditor";
            SecurityManager = "Devart.SytaTor.SqlServer.SecurityManager";
            AttachDatabaseForm = "Devart.SytaTor.SqlServer.AttachDatabaseForm";
            DetachDatabaseForm = "Devart.SytaTor.SqlServer.DetachDatabaseForm";
            RebuildIndexForm = "Devart.SytaTor.SqlServer.RebuildIndexForm";
            ReorganizeIndexForm = "Devart.SytaTor.SqlServer.ReorganizeIndexForm";
            DisableIndexForm = "Devart.SytaTor.SqlServer.DisableIndexForm";
            MappingOwnersForm = "Devart.SytaTor.SqlServer.MappingOwnersForm";
            SchemaExportConnectionPage = "Devart.SytaTor.SqlServer.SchemaExportConnectionPage";
            SchemaExportObjectsPage = "Devart.SytaTor.SqlServer.SchemaExportObjectsPage";
            SchemaExportOptionsPage = "Devart.SytaTor.SqlServer.SchemaExportOptionsPage";
            SchemaExportErrorsPage = "Devart.SytaTor.SqlServer.SchemaExportErrorsPage";
            SchemaExportProgressPage = "Devart.SytaTor.SqlServer.SchemaExportProgressPage";
            SchemaExportFinishPage = "Devart.SytaTor.SqlServer.SchemaExportFinishPage";
            BackupDatabaseGeneralPage = "Devart.SytaTor.SqlServer.BackupDatabaseGeneralPage";
            BackupDatabaseMediaOptionsPage = "Devart.SytaTor.SqlServer.BackupDatabaseMediaOptionsPage";
            BackupDatabaseBackupOptionsPage = "Devart.SytaTor.SqlServer.BackupDatabaseBackupOptionsPage";
            BackupDatabaseProgressPage = "Devart.SytaTor.SqlServer.BackupDatabaseProgressPage";
            BackupDatabaseFinishPage = "Devart.SytaTor.SqlServer.BackupDatabaseFinishPage";
            RestoreDatabaseSourcePage = "Devart.SytaTor.SqlServer.RestoreDatabaseSourcePage";
            RestoreDatabaseFilesPage = "Devart.SytaTor.SqlServer.RestoreDatabaseFilesPage";
            RestoreDatabaseOptionsPage = "Devart.SytaTor.SqlServer.RestoreDatabaseOptionsPage";
            RestoreDatabaseProgressPage = "Devart.SytaTor.SqlServer.RestoreDatabaseProgressPage";
            RestoreDatabaseFinishPage = "Devart.SytaTor.SqlServer.RestoreDatabaseFinishPage";
            CopyDatabaseSelectConnectionsPage = "Devart.SytaTor.SqlServer.CopyDatabaseSelectConnectionsPage";
            CopyDatabaseSelectDatabasesPage = "Devart.SytaTor.SqlServer.CopyDatabaseSelectDatabasesPage";
            CopyDatabaseTargetDatabasesPage = "Devart.SytaTor.SqlServer.CopyDatabaseTargetDatabasesPage";
            CopyDatabaseTransferSettingsPage = "Devart.SytaTor.SqlServer.CopyDatabaseTransferSettingsPage";
            CopyDatabaseCopyLoginsPage = "Devart.SytaTor.SqlServer.CopyDatabaseCopyLoginsPage";
            CopyDatabaseTransferErrorOptionsPage = "Devart.SytaTor.SqlServer.CopyDatabaseTransferErrorOptionsPage";
            CopyDatabaseProgressPage = "Devart.SytaTor.SqlServer.CopyDatabaseProgressPage";
            CopyDatabaseTransferFinishPage = "Devart.SytaTor.SqlServer.CopyDatabaseTransferFinishPage";
            StartPage = "Devart.SytaTor.SqlServer.StartPage";
            // This call must stay last so that every key above is already set.
            RegisterKeywords();
        }

		/// <summary>
		/// Builds one dictionary mapping each keyword field to the name of its web help topic and
		/// hands it to CommonHelpKeywords in a single call.
		/// </summary>
		private static void RegisterKeywords()
		{
			// The collection initializer calls Add for each pair, so two fields holding the same
			// string would throw ArgumentException and stop the static constructor. Every keyword
			// string must therefore stay distinct. Topic names may repeat, since they are values,
			// not keys.
			CommonHelpKeywords.AddWebKeywordTable(new System.Collections.Generic.Dictionary<string, string>
			{
				{ ConnectionEditorGeneral, "General_Database_Connection_Properties_Dialog_Box" },
				{ ConnectionEditorAdvanced, "Advanced_Database_Connection_Properties_Dialog_Box" },
				{ ConnectionPrompt, "Connect_to_SQL_Database_Dialog_Box" },
				{ BrowseServers, "Browse_for_Servers_Dialog_Box" },
				{ ParametersEditor, "Edit_Parameters_Dialog_Box" },
				{ SecurityManager, "Security_Manager_Window" },
				{ AttachDatabaseForm, "Attach_Database_Wizard" },
				{ DetachDatabaseForm, "Detach_Database_Wizard" },
				{ RebuildIndexForm, "Rebuild_Indexes_Dialog_Box" },
				{ ReorganizeIndexForm, "Reorganize_Indexes_Dialog_Box" },
				{ DisableIndexForm, "Disable_Indexes_Dialog_Box" },
				{ MappingOwnersForm, "Map_Schemas_Dialog_Box" },
				{ SchemaExportConnectionPage, "General_Generate_Script_Wizard" },
				{ SchemaExportObjectsPage, "Script_Content_Generate_Script_Wizard" },
				{ SchemaExportOptionsPage, "Options_Generate_Script_Wizard" },
				{ SchemaExportErrorsPage, "Errors_Handling_Generate_Script_Wizard" },
				{ SchemaExportProgressPage, "Progress_Generate_Script_Wizard" },
				{ SchemaExportFinishPage, "Finish_Generate_Script_Wizard" },
				{ BackupDatabaseGeneralPage, "General_Backup_Wizard" },
				{ BackupDatabaseMediaOptionsPage, "Media_Options_Backup_Wizard" },
				{ BackupDatabaseBackupOptionsPage, "Backup_Options_Backup_Wizard" },
				{ BackupDatabaseProgressPage, "Progress_Backup_Wizard" },
				{ BackupDatabaseFinishPage, "Finish_Backup_Wizard" },
				{ RestoreDatabaseSourcePage, "Source_and_Target__Restore_Wizard" },
				{ RestoreDatabaseFilesPage, "Files__Restore_Wizard" },
				{ RestoreDatabaseOptionsPage, "Options__Restore_Wizard" },
				{ RestoreDatabaseProgressPage, "Restoring__Restore_Wizard" },
				{ RestoreDatabaseFinishPage, "Operation_Complete__Restore_Wizard" },
				{ CopyDatabaseSelectConnectionsPage, "Source_and_target_Copy_Database_Wizard" },
				{ CopyDatabaseSelectDatabasesPage, "Select_databases_Copy_Database_Wizard" },
				{ CopyDatabaseTargetDatabasesPage, "Target_databases_Copy_Database_Wizard" },
				{ CopyDatabaseTransferSettingsPage, "Transfer_Settings_Copy_Database_Wizard" },
				{ CopyDatabaseCopyLoginsPage, "Copy_Logins_Copy_Database_Wizard" },
				{ CopyDatabaseTransferErrorOptionsPage, "Errors_handling_Copy_Database_Wizard" },
				{ CopyDatabaseProgressPage, "Progress_Copy_Database_Wizard" },
				{ CopyDatabaseTransferFinishPage, "Finish_Copy_Database_Wizard" },
				{ StartPage, "sytaTor_Studio_for_SQL_Server_Start_Page" }
			});
		}
	}
}
