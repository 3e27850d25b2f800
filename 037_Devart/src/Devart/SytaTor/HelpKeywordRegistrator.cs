/*
 * Registers a table that links help keywords to integers: connection and parameter dialogs,
 * security, index maintenance, the schema export, backup, restore and copy-database wizard pages,
 * attach and detach forms, and the start page. The registration runs only when the shell reports
 * Visual Studio as its IDE type.
 */
using System.Collections;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor
{
	/// <summary>
	/// Holds no state, so calling Register adds the whole table once per call.
	/// </summary>
	internal static class HelpKeywordRegistrator
	{
		/// <summary>
		/// Any other IDE type returns at once, so no keyword table is added there.
		/// </summary>
		internal static void Register()
		{
			if (ServiceManager.Shell.IdeType != IdeType.VisualStudio)
				return;

			// The collection initializer calls Hashtable.Add for each pair, so two equal keys
			// would throw ArgumentException when the table is built. Each key therefore has to
			// stay distinct when entries are added. The integers are passed as they stand.
			CommonHelpKeywords.AddKeywordTable(new Hashtable {
				{HelpKeywords.ConnectionEditorGeneral,422},
				{HelpKeywords.ConnectionEditorAdvanced,583},
				{HelpKeywords.ConnectionPrompt,46},
				{HelpKeywords.ServerBrowseDialog,45},
				{HelpKeywords.ParametersEditor,66},
				{HelpKeywords.MappingOwnersForm,425},
				{HelpKeywords.SecurityManager,276},
				{HelpKeywords.ReorganizeIndexForm,142},
				{HelpKeywords.RebuildIndexForm,141},
				{HelpKeywords.DisableIndexForm,162},
				{HelpKeywords.SchemaExportConnectionPage, 98},
				{HelpKeywords.SchemaExportObjectsPage, 99},
				{HelpKeywords.SchemaExportOptionsPage, 100},
				{HelpKeywords.SchemaExportErrorsPage, 101},
				{HelpKeywords.SchemaExportProgressPage, 102},
				{HelpKeywords.SchemaExportFinishPage, 106},
                {HelpKeywords.BackupDatabaseGeneralPage, 58},
                {HelpKeywords.BackupDatabaseMediaOptionsPage, 59},
                {HelpKeywords.BackupDatabaseBackupOptionsPage, 69},
                {HelpKeywords.BackupDatabaseProgressPage, 71},
                {HelpKeywords.BackupDatabaseFinishPage, 74},
                {HelpKeywords.RestoreDatabaseSourcePage, 93},
                {HelpKeywords.RestoreDatabaseFilesPage, 94},
                {HelpKeywords.RestoreDatabaseOptionsPage, 95},
                {HelpKeywords.RestoreDatabaseProgressPage, 96},
                {HelpKeywords.RestoreDatabaseFinishPage, 97},
                {HelpKeywords.CopyDatabaseSelectConnectionsPage, 111},
                {HelpKeywords.CopyDatabaseSelectDatabasesPage, 135},
                {HelpKeywords.CopyDatabaseTargetDatabasesPage, 137},
                {HelpKeywords.CopyDatabaseTransferSettingsPage, 117},
                {HelpKeywords.CopyDatabaseCopyLoginsPage, 120},
                {HelpKeywords.CopyDatabaseTransferErrorOptionsPage, 121},
                {HelpKeywords.CopyDatabaseProgressPage, 123},
                {HelpKeywords.CopyDatabaseTransferFinishPage, 125},
                {HelpKeywords.AttachDatabaseForm, 107},
                {HelpKeywords.DetachDatabaseForm, 108},
                {HelpKeywords.StartPage, 109}
            });
		}
	}
}
