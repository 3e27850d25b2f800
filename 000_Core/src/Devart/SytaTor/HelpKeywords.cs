namespace Devart.SytaTor
{
  /// <summary>
  /// The help topics of the SQL Server windows, wizard pages and dialogs (a window names its topic as its help keyword;
  /// HelpKeywordsInitializer maps them to the help's topic numbers). The help files were not shipped, so each keyword
  /// answers its own name.
  /// </summary>
  public static class HelpKeywords
  {
    public const string ObjectView = "ObjectView";
    public const string AttachDatabaseForm = "AttachDatabaseForm";
    public const string fast_code_shortcuts_ssms_titlesandtabs = "fast_code_shortcuts_ssms_titlesandtabs";
    public const string BackupDatabaseBackupOptionsPage = "BackupDatabaseBackupOptionsPage";
    public const string BackupDatabaseFinishPage = "BackupDatabaseFinishPage";
    public const string BackupDatabaseGeneralPage = "BackupDatabaseGeneralPage";
    public const string BackupDatabaseMediaOptionsPage = "BackupDatabaseMediaOptionsPage";
    public const string BackupDatabaseProgressPage = "BackupDatabaseProgressPage";
    public const string ConnectionEditorAdvanced = "ConnectionEditorAdvanced";
    public const string ConnectionEditorGeneral = "ConnectionEditorGeneral";
    public const string ConnectionPrompt = "ConnectionPrompt";
    public const string CopyDatabaseCopyLoginsPage = "CopyDatabaseCopyLoginsPage";
    public const string CopyDatabaseProgressPage = "CopyDatabaseProgressPage";
    public const string CopyDatabaseSelectConnectionsPage = "CopyDatabaseSelectConnectionsPage";
    public const string CopyDatabaseSelectDatabasesPage = "CopyDatabaseSelectDatabasesPage";
    public const string CopyDatabaseTargetDatabasesPage = "CopyDatabaseTargetDatabasesPage";
    public const string CopyDatabaseTransferErrorOptionsPage = "CopyDatabaseTransferErrorOptionsPage";
    public const string CopyDatabaseTransferFinishPage = "CopyDatabaseTransferFinishPage";
    public const string CopyDatabaseTransferSettingsPage = "CopyDatabaseTransferSettingsPage";
    public const string DetachDatabaseForm = "DetachDatabaseForm";
    public const string DisableIndexForm = "DisableIndexForm";
    public const string EncryptionDialog = "EncryptionDialog";
    public const string MappingOwnersForm = "MappingOwnersForm";
    public const string ParametersEditor = "ParametersEditor";
    public const string RebuildIndexForm = "RebuildIndexForm";
    public const string ReorganizeIndexForm = "ReorganizeIndexForm";
    public const string RestoreDatabaseFilesPage = "RestoreDatabaseFilesPage";
    public const string RestoreDatabaseFinishPage = "RestoreDatabaseFinishPage";
    public const string RestoreDatabaseOptionsPage = "RestoreDatabaseOptionsPage";
    public const string RestoreDatabaseProgressPage = "RestoreDatabaseProgressPage";
    public const string RestoreDatabaseSourcePage = "RestoreDatabaseSourcePage";
    public const string SchemaExportConnectionPage = "SchemaExportConnectionPage";
    public const string SchemaExportErrorsPage = "SchemaExportErrorsPage";
    public const string SchemaExportFinishPage = "SchemaExportFinishPage";
    public const string SchemaExportObjectsPage = "SchemaExportObjectsPage";
    public const string SchemaExportOptionsPage = "SchemaExportOptionsPage";
    public const string SchemaExportProgressPage = "SchemaExportProgressPage";
    public const string SecurityManager = "SecurityManager";
    public const string ServerBrowseDialog = "ServerBrowseDialog";
    public const string StartPage = "StartPage";
  }
}
