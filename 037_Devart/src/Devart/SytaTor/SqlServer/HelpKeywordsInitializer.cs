/*
 * Supplies help topic numbers for connection, security, index, schema export, backup, restore,
 * copy and attach/detach screens, and for the start page, but only when the shell's IdeType is
 * Ssms. For any other IDE type, Initialize registers nothing.
 */
namespace Devart.SytaTor.SqlServer
{
	using Devart.Shell;
	using Devart.Shell.Common;
	using System.Collections;

	internal static class HelpKeywordsInitializer
	{
		/// <summary>
		/// Builds one Hashtable keyed by HelpKeywords values and hands it to
		/// CommonHelpKeywords.AddKeywordTable in a single call.
		/// </summary>
		internal static void Initialize()
		{

			// Any other IDE type returns without registering a table.
			if (ServiceManager.Shell.IdeType == IdeType.Ssms)
			{
                // The collection initializer calls Hashtable.Add, so a repeated keyword throws
                // ArgumentException when this runs; repeated numbers raise no error.
                CommonHelpKeywords.AddKeywordTable(new Hashtable() {
                    {HelpKeywords.ConnectionEditorGeneral , 422},
                    {HelpKeywords.ConnectionEditorAdvanced , 583},
                    {HelpKeywords.ConnectionPrompt , 46},
                    {HelpKeywords.ServerBrowseDialog , 45},
                    {HelpKeywords.ParametersEditor , 66},
                    {HelpKeywords.MappingOwnersForm , 425},
                    {HelpKeywords.SecurityManager , 276},
					// rebuild index
					{HelpKeywords.ReorganizeIndexForm , 142},
					{HelpKeywords.RebuildIndexForm , 141},
					{HelpKeywords.DisableIndexForm , 162},
					// Schema Export Wizard
					{HelpKeywords.SchemaExportConnectionPage , 98},
					{HelpKeywords.SchemaExportObjectsPage , 99},
					{HelpKeywords.SchemaExportOptionsPage , 100},
					{HelpKeywords.SchemaExportErrorsPage , 101},
					{HelpKeywords.SchemaExportProgressPage , 102},
					{HelpKeywords.SchemaExportFinishPage , 106},
					// Backup Database Wizard
					{HelpKeywords.BackupDatabaseGeneralPage,  58},
					{HelpKeywords.BackupDatabaseMediaOptionsPage,  59},
					{HelpKeywords.BackupDatabaseBackupOptionsPage,  69},
					{HelpKeywords.BackupDatabaseProgressPage,  71},
					{HelpKeywords.BackupDatabaseFinishPage,  74},
					// Restore Database Wizard
					{HelpKeywords.RestoreDatabaseSourcePage, 93},
					{HelpKeywords.RestoreDatabaseFilesPage, 94},
					{HelpKeywords.RestoreDatabaseOptionsPage, 95},
					{HelpKeywords.RestoreDatabaseProgressPage, 96},
					{HelpKeywords.RestoreDatabaseFinishPage, 97},
					// Copy Database Wizard
					{HelpKeywords.CopyDatabaseSelectConnectionsPage, 111},
					{HelpKeywords.CopyDatabaseSelectDatabasesPage, 135},
					{HelpKeywords.CopyDatabaseTargetDatabasesPage, 137},
					{HelpKeywords.CopyDatabaseTransferSettingsPage, 117},
					{HelpKeywords.CopyDatabaseCopyLoginsPage, 120},
					{HelpKeywords.CopyDatabaseTransferErrorOptionsPage, 121},
					{HelpKeywords.CopyDatabaseProgressPage,  123},
					{HelpKeywords.CopyDatabaseTransferFinishPage, 125},
					{HelpKeywords.AttachDatabaseForm, 107},
					{HelpKeywords.DetachDatabaseForm, 108},
					{HelpKeywords.StartPage, 109}
            });
			}
		}
	}
}
