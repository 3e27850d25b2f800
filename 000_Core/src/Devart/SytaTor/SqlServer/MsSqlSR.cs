namespace Devart.SytaTor.SqlServer
{
    /// <summary>
    /// The MsSqlSR string table (Devart.SytaTor.SqlServer.MsSqlSR.resources). The tables were not shipped: 000_Core/resources holds it with each key answering its own name.
    /// </summary>
    public class MsSqlSR
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal MsSqlSR()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("Devart.SytaTor.SqlServer.MsSqlSR", typeof(MsSqlSR).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AbortBackupDatabase
        {
            get { return ResourceManager.GetString("AbortBackupDatabase", resourceCulture); }
        }

        public static string AbortRestoreDatabase
        {
            get { return ResourceManager.GetString("AbortRestoreDatabase", resourceCulture); }
        }

        public static string ActiveConnectionsFormat
        {
            get { return ResourceManager.GetString("ActiveConnectionsFormat", resourceCulture); }
        }

        public static string AdditionalConnectionParameterConnectionTimeoutValues
        {
            get { return ResourceManager.GetString("AdditionalConnectionParameterConnectionTimeoutValues", resourceCulture); }
        }

        public static string AdditionalConnectionParameterExceededCharacters
        {
            get { return ResourceManager.GetString("AdditionalConnectionParameterExceededCharacters", resourceCulture); }
        }

        public static string AdditionalConnectionParameterIsInvalid
        {
            get { return ResourceManager.GetString("AdditionalConnectionParameterIsInvalid", resourceCulture); }
        }

        public static string AdditionalConnectionParameterIsNotSupported
        {
            get { return ResourceManager.GetString("AdditionalConnectionParameterIsNotSupported", resourceCulture); }
        }

        public static string AdditionalConnectionParameterPacketSizeValues
        {
            get { return ResourceManager.GetString("AdditionalConnectionParameterPacketSizeValues", resourceCulture); }
        }

        public static string AdditionalConnectionParameterValidValues
        {
            get { return ResourceManager.GetString("AdditionalConnectionParameterValidValues", resourceCulture); }
        }

        public static string AdditionalConnectionParameters
        {
            get { return ResourceManager.GetString("AdditionalConnectionParameters", resourceCulture); }
        }

        public static string AdditionalConnectionParametersAreInvalidFormat
        {
            get { return ResourceManager.GetString("AdditionalConnectionParametersAreInvalidFormat", resourceCulture); }
        }

        public static string All
        {
            get { return ResourceManager.GetString("All", resourceCulture); }
        }

        public static string AttachDatabaseCmdText
        {
            get { return ResourceManager.GetString("AttachDatabaseCmdText", resourceCulture); }
        }

        public static string AttachDatabaseCmdToolTip
        {
            get { return ResourceManager.GetString("AttachDatabaseCmdToolTip", resourceCulture); }
        }

        public static string AttachDatabaseDialogText
        {
            get { return ResourceManager.GetString("AttachDatabaseDialogText", resourceCulture); }
        }

        public static string AttachDatabaseDirectoryNotExists
        {
            get { return ResourceManager.GetString("AttachDatabaseDirectoryNotExists", resourceCulture); }
        }

        public static string AttachDatabaseErrorTitle
        {
            get { return ResourceManager.GetString("AttachDatabaseErrorTitle", resourceCulture); }
        }

        public static string AttachDatabaseFileIsNotMdf
        {
            get { return ResourceManager.GetString("AttachDatabaseFileIsNotMdf", resourceCulture); }
        }

        public static string AttachDatabaseFileNotExists
        {
            get { return ResourceManager.GetString("AttachDatabaseFileNotExists", resourceCulture); }
        }

        public static string AttachDatabaseInfo
        {
            get { return ResourceManager.GetString("AttachDatabaseInfo", resourceCulture); }
        }

        public static string AttachDatabaseMdfFileReadError
        {
            get { return ResourceManager.GetString("AttachDatabaseMdfFileReadError", resourceCulture); }
        }

        public static string AttachDatabaseName_AttachAsColumn_Caption
        {
            get { return ResourceManager.GetString("AttachDatabaseName_AttachAsColumn_Caption", resourceCulture); }
        }

        public static string AttachDatabaseName_NameColumn_Caption
        {
            get { return ResourceManager.GetString("AttachDatabaseName_NameColumn_Caption", resourceCulture); }
        }

        public static string AttachDatabaseName_OwnerColumn_Caption
        {
            get { return ResourceManager.GetString("AttachDatabaseName_OwnerColumn_Caption", resourceCulture); }
        }

        public static string AttachDatabaseName_StatusColumn_Caption
        {
            get { return ResourceManager.GetString("AttachDatabaseName_StatusColumn_Caption", resourceCulture); }
        }

        public static string AttachDatabaseRemoveToolTipText
        {
            get { return ResourceManager.GetString("AttachDatabaseRemoveToolTipText", resourceCulture); }
        }

        public static string AttachDatabaseServerVersionNotSupported
        {
            get { return ResourceManager.GetString("AttachDatabaseServerVersionNotSupported", resourceCulture); }
        }

        public static string AttachTo
        {
            get { return ResourceManager.GetString("AttachTo", resourceCulture); }
        }

        public static string AuthenticationActiveDirectoryIntegrated
        {
            get { return ResourceManager.GetString("AuthenticationActiveDirectoryIntegrated", resourceCulture); }
        }

        public static string AuthenticationActiveDirectoryPassword
        {
            get { return ResourceManager.GetString("AuthenticationActiveDirectoryPassword", resourceCulture); }
        }

        public static string AuthenticationSqlServer
        {
            get { return ResourceManager.GetString("AuthenticationSqlServer", resourceCulture); }
        }

        public static string AuthenticationWindows
        {
            get { return ResourceManager.GetString("AuthenticationWindows", resourceCulture); }
        }

        public static string BackupAndRestore_ServerNotSupported
        {
            get { return ResourceManager.GetString("BackupAndRestore_ServerNotSupported", resourceCulture); }
        }

        public static string BackupDatabaseBackupTypeDifferential
        {
            get { return ResourceManager.GetString("BackupDatabaseBackupTypeDifferential", resourceCulture); }
        }

        public static string BackupDatabaseBackupTypeDifferentialPartial
        {
            get { return ResourceManager.GetString("BackupDatabaseBackupTypeDifferentialPartial", resourceCulture); }
        }

        public static string BackupDatabaseBackupTypeFull
        {
            get { return ResourceManager.GetString("BackupDatabaseBackupTypeFull", resourceCulture); }
        }

        public static string BackupDatabaseBackupTypePartial
        {
            get { return ResourceManager.GetString("BackupDatabaseBackupTypePartial", resourceCulture); }
        }

        public static string BackupDatabaseBackupTypeTransLog
        {
            get { return ResourceManager.GetString("BackupDatabaseBackupTypeTransLog", resourceCulture); }
        }

        public static string BackupDatabaseCmdText
        {
            get { return ResourceManager.GetString("BackupDatabaseCmdText", resourceCulture); }
        }

        public static string BackupDatabaseCmdTooltip
        {
            get { return ResourceManager.GetString("BackupDatabaseCmdTooltip", resourceCulture); }
        }

        public static string BackupDatabaseFinishPage_BackupAgainText
        {
            get { return ResourceManager.GetString("BackupDatabaseFinishPage_BackupAgainText", resourceCulture); }
        }

        public static string BackupSetIsEncrypted
        {
            get { return ResourceManager.GetString("BackupSetIsEncrypted", resourceCulture); }
        }

        public static string BackupSetLastTaken
        {
            get { return ResourceManager.GetString("BackupSetLastTaken", resourceCulture); }
        }

        public static string BackupSetNotPresent
        {
            get { return ResourceManager.GetString("BackupSetNotPresent", resourceCulture); }
        }

        public static string BackupWizardBackupFileError
        {
            get { return ResourceManager.GetString("BackupWizardBackupFileError", resourceCulture); }
        }

        public static string BackupWizardDatabaseError
        {
            get { return ResourceManager.GetString("BackupWizardDatabaseError", resourceCulture); }
        }

        public static string BackupWizardExecuting
        {
            get { return ResourceManager.GetString("BackupWizardExecuting", resourceCulture); }
        }

        public static string BackupWizardFinishMessage
        {
            get { return ResourceManager.GetString("BackupWizardFinishMessage", resourceCulture); }
        }

        public static string BackupWizardFinishMessageHeaderAborted
        {
            get { return ResourceManager.GetString("BackupWizardFinishMessageHeaderAborted", resourceCulture); }
        }

        public static string BackupWizardFinishMessageHeaderDone
        {
            get { return ResourceManager.GetString("BackupWizardFinishMessageHeaderDone", resourceCulture); }
        }

        public static string BackupWizardFinishMessageHeaderFailed
        {
            get { return ResourceManager.GetString("BackupWizardFinishMessageHeaderFailed", resourceCulture); }
        }

        public static string BackupWizardPreparing
        {
            get { return ResourceManager.GetString("BackupWizardPreparing", resourceCulture); }
        }

        public static string BackupWizard_BackuptText
        {
            get { return ResourceManager.GetString("BackupWizard_BackuptText", resourceCulture); }
        }

        public static string BackupWizard_Caption
        {
            get { return ResourceManager.GetString("BackupWizard_Caption", resourceCulture); }
        }

        public static string BringDbOnlineCmdText
        {
            get { return ResourceManager.GetString("BringDbOnlineCmdText", resourceCulture); }
        }

        public static string BringDbOnlineCmdToolTip
        {
            get { return ResourceManager.GetString("BringDbOnlineCmdToolTip", resourceCulture); }
        }

        public static string CloseBackupWizardConfirmation
        {
            get { return ResourceManager.GetString("CloseBackupWizardConfirmation", resourceCulture); }
        }

        public static string CompletionTransferOperation
        {
            get { return ResourceManager.GetString("CompletionTransferOperation", resourceCulture); }
        }

        public static string ConnectForm_GeneralPassword
        {
            get { return ResourceManager.GetString("ConnectForm_GeneralPassword", resourceCulture); }
        }

        public static string ConnectForm_InfoLine1
        {
            get { return ResourceManager.GetString("ConnectForm_InfoLine1", resourceCulture); }
        }

        public static string ConnectForm_InfoLine2
        {
            get { return ResourceManager.GetString("ConnectForm_InfoLine2", resourceCulture); }
        }

        public static string CopyDatabaseFileTo
        {
            get { return ResourceManager.GetString("CopyDatabaseFileTo", resourceCulture); }
        }

        public static string CopyDatabaseFileToSharedFolder
        {
            get { return ResourceManager.GetString("CopyDatabaseFileToSharedFolder", resourceCulture); }
        }

        public static string CopyDatabaseOnToAs
        {
            get { return ResourceManager.GetString("CopyDatabaseOnToAs", resourceCulture); }
        }

        public static string CopyLoginsPage_CopyAll_Text
        {
            get { return ResourceManager.GetString("CopyLoginsPage_CopyAll_Text", resourceCulture); }
        }

        public static string CopyLoginsPage_CopyNone_Text
        {
            get { return ResourceManager.GetString("CopyLoginsPage_CopyNone_Text", resourceCulture); }
        }

        public static string CopyLoginsPage_CopySelected_Text
        {
            get { return ResourceManager.GetString("CopyLoginsPage_CopySelected_Text", resourceCulture); }
        }

        public static string CopyingLogins
        {
            get { return ResourceManager.GetString("CopyingLogins", resourceCulture); }
        }

        public static string CopyingLoginsFromTo
        {
            get { return ResourceManager.GetString("CopyingLoginsFromTo", resourceCulture); }
        }

        public static string CreateJobOn
        {
            get { return ResourceManager.GetString("CreateJobOn", resourceCulture); }
        }

        public static string CreateOperatingSystemProxy
        {
            get { return ResourceManager.GetString("CreateOperatingSystemProxy", resourceCulture); }
        }

        public static string DatabaseAlreadyExistsText
        {
            get { return ResourceManager.GetString("DatabaseAlreadyExistsText", resourceCulture); }
        }

        public static string DatabaseInfoProvider_NoFileExceptionFormat
        {
            get { return ResourceManager.GetString("DatabaseInfoProvider_NoFileExceptionFormat", resourceCulture); }
        }

        public static string DatabaseMainPageDefault
        {
            get { return ResourceManager.GetString("DatabaseMainPageDefault", resourceCulture); }
        }

        public static string DatabaseTransferError_InvalidTargetDatabaseFile
        {
            get { return ResourceManager.GetString("DatabaseTransferError_InvalidTargetDatabaseFile", resourceCulture); }
        }

        public static string DatabaseTransferError_InvalidTargetDatabaseName
        {
            get { return ResourceManager.GetString("DatabaseTransferError_InvalidTargetDatabaseName", resourceCulture); }
        }

        public static string DatabaseTransferError_InvalidTargetServerVersion
        {
            get { return ResourceManager.GetString("DatabaseTransferError_InvalidTargetServerVersion", resourceCulture); }
        }

        public static string DatabaseTransferError_InvalidTargetSystemDatabaseName
        {
            get { return ResourceManager.GetString("DatabaseTransferError_InvalidTargetSystemDatabaseName", resourceCulture); }
        }

        public static string DatabaseTransferError_IvalidSharedFolder
        {
            get { return ResourceManager.GetString("DatabaseTransferError_IvalidSharedFolder", resourceCulture); }
        }

        public static string DatabaseTransferError_NotSelectedAnyDatabase
        {
            get { return ResourceManager.GetString("DatabaseTransferError_NotSelectedAnyDatabase", resourceCulture); }
        }

        public static string DatabaseTransferError_OperationCanceledByUser
        {
            get { return ResourceManager.GetString("DatabaseTransferError_OperationCanceledByUser", resourceCulture); }
        }

        public static string DatabaseTransferError_ServerIsAzure
        {
            get { return ResourceManager.GetString("DatabaseTransferError_ServerIsAzure", resourceCulture); }
        }

        public static string DatabaseTransferError_ServerNotSupported
        {
            get { return ResourceManager.GetString("DatabaseTransferError_ServerNotSupported", resourceCulture); }
        }

        public static string DatabaseTransferError_SqlAgentNotRunningOnSource
        {
            get { return ResourceManager.GetString("DatabaseTransferError_SqlAgentNotRunningOnSource", resourceCulture); }
        }

        public static string DatabaseTransferError_SqlAgentNotRunningOnTarget
        {
            get { return ResourceManager.GetString("DatabaseTransferError_SqlAgentNotRunningOnTarget", resourceCulture); }
        }

        public static string DatabaseTransferError_TargetServerIsExpress
        {
            get { return ResourceManager.GetString("DatabaseTransferError_TargetServerIsExpress", resourceCulture); }
        }

        public static string DatabaseTransferError_UserNameIsEmpty
        {
            get { return ResourceManager.GetString("DatabaseTransferError_UserNameIsEmpty", resourceCulture); }
        }

        public static string DatabaseTransfer_OperatingSystemProxyDefaultValue
        {
            get { return ResourceManager.GetString("DatabaseTransfer_OperatingSystemProxyDefaultValue", resourceCulture); }
        }

        public static string DecryptionInProgress
        {
            get { return ResourceManager.GetString("DecryptionInProgress", resourceCulture); }
        }

        public static string DeleteDatabaseFile
        {
            get { return ResourceManager.GetString("DeleteDatabaseFile", resourceCulture); }
        }

        public static string DeleteFileFormSharedFolder
        {
            get { return ResourceManager.GetString("DeleteFileFormSharedFolder", resourceCulture); }
        }

        public static string DeleteJobOn
        {
            get { return ResourceManager.GetString("DeleteJobOn", resourceCulture); }
        }

        public static string DeleteStatisticsCmdText
        {
            get { return ResourceManager.GetString("DeleteStatisticsCmdText", resourceCulture); }
        }

        public static string DetachDatabaseCmdText
        {
            get { return ResourceManager.GetString("DetachDatabaseCmdText", resourceCulture); }
        }

        public static string DetachDatabaseCmdToolTip
        {
            get { return ResourceManager.GetString("DetachDatabaseCmdToolTip", resourceCulture); }
        }

        public static string DetachFrom
        {
            get { return ResourceManager.GetString("DetachFrom", resourceCulture); }
        }

        public static string DisableAllIndexesCmdText
        {
            get { return ResourceManager.GetString("DisableAllIndexesCmdText", resourceCulture); }
        }

        public static string DisableIndexCmdText
        {
            get { return ResourceManager.GetString("DisableIndexCmdText", resourceCulture); }
        }

        public static string Done
        {
            get { return ResourceManager.GetString("Done", resourceCulture); }
        }

        public static string DropConnections
        {
            get { return ResourceManager.GetString("DropConnections", resourceCulture); }
        }

        public static string EditAppRoleCmdText
        {
            get { return ResourceManager.GetString("EditAppRoleCmdText", resourceCulture); }
        }

        public static string EditDatabase
        {
            get { return ResourceManager.GetString("EditDatabase", resourceCulture); }
        }

        public static string EditLoginCmdText
        {
            get { return ResourceManager.GetString("EditLoginCmdText", resourceCulture); }
        }

        public static string EditLoginCmdToolTip
        {
            get { return ResourceManager.GetString("EditLoginCmdToolTip", resourceCulture); }
        }

        public static string EditRoleCmdText
        {
            get { return ResourceManager.GetString("EditRoleCmdText", resourceCulture); }
        }

        public static string EditRoleCmdToolTip
        {
            get { return ResourceManager.GetString("EditRoleCmdToolTip", resourceCulture); }
        }

        public static string EditSchemaCmdText
        {
            get { return ResourceManager.GetString("EditSchemaCmdText", resourceCulture); }
        }

        public static string EditSchemaCmdToolTip
        {
            get { return ResourceManager.GetString("EditSchemaCmdToolTip", resourceCulture); }
        }

        public static string EditUserCmdText
        {
            get { return ResourceManager.GetString("EditUserCmdText", resourceCulture); }
        }

        public static string EditUserCmdToolTip
        {
            get { return ResourceManager.GetString("EditUserCmdToolTip", resourceCulture); }
        }

        public static string Encrypted
        {
            get { return ResourceManager.GetString("Encrypted", resourceCulture); }
        }

        public static string EncryptionInProgress
        {
            get { return ResourceManager.GetString("EncryptionInProgress", resourceCulture); }
        }

        public static string EncryptionKeyOptions
        {
            get { return ResourceManager.GetString("EncryptionKeyOptions", resourceCulture); }
        }

        public static string ErrorMessage
        {
            get { return ResourceManager.GetString("ErrorMessage", resourceCulture); }
        }

        public static string ErrorOccurredWhileAttachingDatabaseOnTargetServer
        {
            get { return ResourceManager.GetString("ErrorOccurredWhileAttachingDatabaseOnTargetServer", resourceCulture); }
        }

        public static string ErrorOccurredWhileCopyingLogins
        {
            get { return ResourceManager.GetString("ErrorOccurredWhileCopyingLogins", resourceCulture); }
        }

        public static string ErrorOccurredWhileCopyingOrMovingDatabaseFilesToTargetServer
        {
            get { return ResourceManager.GetString("ErrorOccurredWhileCopyingOrMovingDatabaseFilesToTargetServer", resourceCulture); }
        }

        public static string ErrorOccurredWhileCreatingOperatingSystemProxy
        {
            get { return ResourceManager.GetString("ErrorOccurredWhileCreatingOperatingSystemProxy", resourceCulture); }
        }

        public static string ErrorOccurredWhileDeletingJob
        {
            get { return ResourceManager.GetString("ErrorOccurredWhileDeletingJob", resourceCulture); }
        }

        public static string ErrorOccurredWhileDeletingOperatingSystemProxy
        {
            get { return ResourceManager.GetString("ErrorOccurredWhileDeletingOperatingSystemProxy", resourceCulture); }
        }

        public static string ErrorOccurredWhileWritingLog
        {
            get { return ResourceManager.GetString("ErrorOccurredWhileWritingLog", resourceCulture); }
        }

        public static string ExecPlanCmdText
        {
            get { return ResourceManager.GetString("ExecPlanCmdText", resourceCulture); }
        }

        public static string ExecPlanCmdToolTip
        {
            get { return ResourceManager.GetString("ExecPlanCmdToolTip", resourceCulture); }
        }

        public static string FailedDot
        {
            get { return ResourceManager.GetString("FailedDot", resourceCulture); }
        }

        public static string FailedFindBackupSet
        {
            get { return ResourceManager.GetString("FailedFindBackupSet", resourceCulture); }
        }

        public static string FilesRestorePage_BrowseFile_Caption
        {
            get { return ResourceManager.GetString("FilesRestorePage_BrowseFile_Caption", resourceCulture); }
        }

        public static string FilesRestorePage_BrowseFiles_Header
        {
            get { return ResourceManager.GetString("FilesRestorePage_BrowseFiles_Header", resourceCulture); }
        }

        public static string FilesRestorePage_BrowseFolder_Caption
        {
            get { return ResourceManager.GetString("FilesRestorePage_BrowseFolder_Caption", resourceCulture); }
        }

        public static string FilesRestorePage_BrowseFolder_Header
        {
            get { return ResourceManager.GetString("FilesRestorePage_BrowseFolder_Header", resourceCulture); }
        }

        public static string FilesRestorePage_DatabaseFileType_Data
        {
            get { return ResourceManager.GetString("FilesRestorePage_DatabaseFileType_Data", resourceCulture); }
        }

        public static string FilesRestorePage_DatabaseFileType_FileStream
        {
            get { return ResourceManager.GetString("FilesRestorePage_DatabaseFileType_FileStream", resourceCulture); }
        }

        public static string FilesRestorePage_DatabaseFileType_FullText
        {
            get { return ResourceManager.GetString("FilesRestorePage_DatabaseFileType_FullText", resourceCulture); }
        }

        public static string FilesRestorePage_DatabaseFileType_Log
        {
            get { return ResourceManager.GetString("FilesRestorePage_DatabaseFileType_Log", resourceCulture); }
        }

        public static string GenerateScriptAsSp_refreshViewhCmdText
        {
            get { return ResourceManager.GetString("GenerateScriptAsSp_refreshViewhCmdText", resourceCulture); }
        }

        public static string GenerateScriptMenuText
        {
            get { return ResourceManager.GetString("GenerateScriptMenuText", resourceCulture); }
        }

        public static string GenerateScriptMenuTooltip
        {
            get { return ResourceManager.GetString("GenerateScriptMenuTooltip", resourceCulture); }
        }

        public static string JobFinished
        {
            get { return ResourceManager.GetString("JobFinished", resourceCulture); }
        }

        public static string JobOnNotCompletedSuccessfully
        {
            get { return ResourceManager.GetString("JobOnNotCompletedSuccessfully", resourceCulture); }
        }

        public static string JobRunning
        {
            get { return ResourceManager.GetString("JobRunning", resourceCulture); }
        }

        public static string JobStarting
        {
            get { return ResourceManager.GetString("JobStarting", resourceCulture); }
        }

        public static string JonOnServerNotCreated
        {
            get { return ResourceManager.GetString("JonOnServerNotCreated", resourceCulture); }
        }

        public static string KeyChangeInProgress
        {
            get { return ResourceManager.GetString("KeyChangeInProgress", resourceCulture); }
        }

        public static string LocalDBUsingMessage
        {
            get { return ResourceManager.GetString("LocalDBUsingMessage", resourceCulture); }
        }

        public static string ManageDatabaseEncryption
        {
            get { return ResourceManager.GetString("ManageDatabaseEncryption", resourceCulture); }
        }

        public static string ManageDatabaseEncryptionCmdText
        {
            get { return ResourceManager.GetString("ManageDatabaseEncryptionCmdText", resourceCulture); }
        }

        public static string ManageDatabaseEncryptionCmdToolTip
        {
            get { return ResourceManager.GetString("ManageDatabaseEncryptionCmdToolTip", resourceCulture); }
        }

        public static string ManageDatabaseEncryptionToolTip
        {
            get { return ResourceManager.GetString("ManageDatabaseEncryptionToolTip", resourceCulture); }
        }

        public static string MoveDatabaseFileFromSharedFolderTo
        {
            get { return ResourceManager.GetString("MoveDatabaseFileFromSharedFolderTo", resourceCulture); }
        }

        public static string MoveDatabaseOnToAs
        {
            get { return ResourceManager.GetString("MoveDatabaseOnToAs", resourceCulture); }
        }

        public static string NewAggregateFunction
        {
            get { return ResourceManager.GetString("NewAggregateFunction", resourceCulture); }
        }

        public static string NewAppRoleCmdText
        {
            get { return ResourceManager.GetString("NewAppRoleCmdText", resourceCulture); }
        }

        public static string NewAppRoleCmdToolTip
        {
            get { return ResourceManager.GetString("NewAppRoleCmdToolTip", resourceCulture); }
        }

        public static string NewClusteredColumnstoreIndexCmdText
        {
            get { return ResourceManager.GetString("NewClusteredColumnstoreIndexCmdText", resourceCulture); }
        }

        public static string NewClusteredColumnstoreIndexCmdToolTip
        {
            get { return ResourceManager.GetString("NewClusteredColumnstoreIndexCmdToolTip", resourceCulture); }
        }

        public static string NewClusteredIndexCmdText
        {
            get { return ResourceManager.GetString("NewClusteredIndexCmdText", resourceCulture); }
        }

        public static string NewClusteredIndexCmdToolTip
        {
            get { return ResourceManager.GetString("NewClusteredIndexCmdToolTip", resourceCulture); }
        }

        public static string NewDatabase
        {
            get { return ResourceManager.GetString("NewDatabase", resourceCulture); }
        }

        public static string NewDatabaseToolTip
        {
            get { return ResourceManager.GetString("NewDatabaseToolTip", resourceCulture); }
        }

        public static string NewDdlTrigger
        {
            get { return ResourceManager.GetString("NewDdlTrigger", resourceCulture); }
        }

        public static string NewDmlTrigger
        {
            get { return ResourceManager.GetString("NewDmlTrigger", resourceCulture); }
        }

        public static string NewHashIndexCmdText
        {
            get { return ResourceManager.GetString("NewHashIndexCmdText", resourceCulture); }
        }

        public static string NewHashIndexCmdToolTip
        {
            get { return ResourceManager.GetString("NewHashIndexCmdToolTip", resourceCulture); }
        }

        public static string NewHashPrimaryKeyCmdText
        {
            get { return ResourceManager.GetString("NewHashPrimaryKeyCmdText", resourceCulture); }
        }

        public static string NewHashPrimaryKeyCmdToolTip
        {
            get { return ResourceManager.GetString("NewHashPrimaryKeyCmdToolTip", resourceCulture); }
        }

        public static string NewIndexMenuCmdText
        {
            get { return ResourceManager.GetString("NewIndexMenuCmdText", resourceCulture); }
        }

        public static string NewIndexMenuCmdToolTip
        {
            get { return ResourceManager.GetString("NewIndexMenuCmdToolTip", resourceCulture); }
        }

        public static string NewLoginCmdText
        {
            get { return ResourceManager.GetString("NewLoginCmdText", resourceCulture); }
        }

        public static string NewLoginCmdToolTip
        {
            get { return ResourceManager.GetString("NewLoginCmdToolTip", resourceCulture); }
        }

        public static string NewNonClusteredColumnstoreIndexCmdText
        {
            get { return ResourceManager.GetString("NewNonClusteredColumnstoreIndexCmdText", resourceCulture); }
        }

        public static string NewNonClusteredColumnstoreIndexCmdToolTip
        {
            get { return ResourceManager.GetString("NewNonClusteredColumnstoreIndexCmdToolTip", resourceCulture); }
        }

        public static string NewNonClusteredIndexCmdText
        {
            get { return ResourceManager.GetString("NewNonClusteredIndexCmdText", resourceCulture); }
        }

        public static string NewNonClusteredIndexCmdToolTip
        {
            get { return ResourceManager.GetString("NewNonClusteredIndexCmdToolTip", resourceCulture); }
        }

        public static string NewPrimaryXmlIndexCmdText
        {
            get { return ResourceManager.GetString("NewPrimaryXmlIndexCmdText", resourceCulture); }
        }

        public static string NewPrimaryXmlIndexCmdToolTip
        {
            get { return ResourceManager.GetString("NewPrimaryXmlIndexCmdToolTip", resourceCulture); }
        }

        public static string NewScalarFunction
        {
            get { return ResourceManager.GetString("NewScalarFunction", resourceCulture); }
        }

        public static string NewSchemaCmdText
        {
            get { return ResourceManager.GetString("NewSchemaCmdText", resourceCulture); }
        }

        public static string NewSchemaCmdToolTip
        {
            get { return ResourceManager.GetString("NewSchemaCmdToolTip", resourceCulture); }
        }

        public static string NewSecondaryXmlIndexCmdText
        {
            get { return ResourceManager.GetString("NewSecondaryXmlIndexCmdText", resourceCulture); }
        }

        public static string NewSecondaryXmlIndexCmdToolTip
        {
            get { return ResourceManager.GetString("NewSecondaryXmlIndexCmdToolTip", resourceCulture); }
        }

        public static string NewSpatialIndexCmdText
        {
            get { return ResourceManager.GetString("NewSpatialIndexCmdText", resourceCulture); }
        }

        public static string NewSpatialIndexCmdToolTip
        {
            get { return ResourceManager.GetString("NewSpatialIndexCmdToolTip", resourceCulture); }
        }

        public static string NewStatisticsCmdText
        {
            get { return ResourceManager.GetString("NewStatisticsCmdText", resourceCulture); }
        }

        public static string NewStatisticsCmdToolTip
        {
            get { return ResourceManager.GetString("NewStatisticsCmdToolTip", resourceCulture); }
        }

        public static string NewTableValuedFunction
        {
            get { return ResourceManager.GetString("NewTableValuedFunction", resourceCulture); }
        }

        public static string NoEncryption
        {
            get { return ResourceManager.GetString("NoEncryption", resourceCulture); }
        }

        public static string NotDetachFromSourceServer
        {
            get { return ResourceManager.GetString("NotDetachFromSourceServer", resourceCulture); }
        }

        public static string NotDetachFromTargetServer
        {
            get { return ResourceManager.GetString("NotDetachFromTargetServer", resourceCulture); }
        }

        public static string OperationStatus
        {
            get { return ResourceManager.GetString("OperationStatus", resourceCulture); }
        }

        public static string OptionsRestorePage_CreateRollbackFile
        {
            get { return ResourceManager.GetString("OptionsRestorePage_CreateRollbackFile", resourceCulture); }
        }

        public static string ParamValidationFailed
        {
            get { return ResourceManager.GetString("ParamValidationFailed", resourceCulture); }
        }

        public static string PreparingTransferOperation
        {
            get { return ResourceManager.GetString("PreparingTransferOperation", resourceCulture); }
        }

        public static string ProtectionСhangeInProgress
        {
            get { return ResourceManager.GetString("ProtectionСhangeInProgress", resourceCulture); }
        }

        public static string ReattachToServer
        {
            get { return ResourceManager.GetString("ReattachToServer", resourceCulture); }
        }

        public static string RebuildAllIndexesCmdText
        {
            get { return ResourceManager.GetString("RebuildAllIndexesCmdText", resourceCulture); }
        }

        public static string RebuildIndexCmdText
        {
            get { return ResourceManager.GetString("RebuildIndexCmdText", resourceCulture); }
        }

        public static string RemoveOperatingSystemProxy
        {
            get { return ResourceManager.GetString("RemoveOperatingSystemProxy", resourceCulture); }
        }

        public static string RenameDatabaseFileTo
        {
            get { return ResourceManager.GetString("RenameDatabaseFileTo", resourceCulture); }
        }

        public static string ReorganizeAllIndexesCmdText
        {
            get { return ResourceManager.GetString("ReorganizeAllIndexesCmdText", resourceCulture); }
        }

        public static string ReorganizeIndexCmdText
        {
            get { return ResourceManager.GetString("ReorganizeIndexCmdText", resourceCulture); }
        }

        public static string RestoreBackupCmdText
        {
            get { return ResourceManager.GetString("RestoreBackupCmdText", resourceCulture); }
        }

        public static string RestoreBackupCmdToolTip
        {
            get { return ResourceManager.GetString("RestoreBackupCmdToolTip", resourceCulture); }
        }

        public static string RestoreDatabaseFinishPage_RestoreAgainText
        {
            get { return ResourceManager.GetString("RestoreDatabaseFinishPage_RestoreAgainText", resourceCulture); }
        }

        public static string RestoreFilesPage_Caption
        {
            get { return ResourceManager.GetString("RestoreFilesPage_Caption", resourceCulture); }
        }

        public static string RestoreFilesPage_Desc
        {
            get { return ResourceManager.GetString("RestoreFilesPage_Desc", resourceCulture); }
        }

        public static string RestoreNameOfDatabaseFileTo
        {
            get { return ResourceManager.GetString("RestoreNameOfDatabaseFileTo", resourceCulture); }
        }

        public static string RestoreOptionsPage_Desc
        {
            get { return ResourceManager.GetString("RestoreOptionsPage_Desc", resourceCulture); }
        }

        public static string RestoreProgressPage_Caption
        {
            get { return ResourceManager.GetString("RestoreProgressPage_Caption", resourceCulture); }
        }

        public static string RestoreProgressPage_Desc
        {
            get { return ResourceManager.GetString("RestoreProgressPage_Desc", resourceCulture); }
        }

        public static string RestoreSourceTargetPage_BrowseFiles_Caption
        {
            get { return ResourceManager.GetString("RestoreSourceTargetPage_BrowseFiles_Caption", resourceCulture); }
        }

        public static string RestoreSourceTargetPage_BrowseFiles_Header
        {
            get { return ResourceManager.GetString("RestoreSourceTargetPage_BrowseFiles_Header", resourceCulture); }
        }

        public static string RestoreSourceTargetPage_Caption
        {
            get { return ResourceManager.GetString("RestoreSourceTargetPage_Caption", resourceCulture); }
        }

        public static string RestoreSourceTargetPage_Desc
        {
            get { return ResourceManager.GetString("RestoreSourceTargetPage_Desc", resourceCulture); }
        }

        public static string RestoreWizardCaption
        {
            get { return ResourceManager.GetString("RestoreWizardCaption", resourceCulture); }
        }

        public static string RestoreWizardFinishMessageAborted
        {
            get { return ResourceManager.GetString("RestoreWizardFinishMessageAborted", resourceCulture); }
        }

        public static string RestoreWizardFinishMessageDone
        {
            get { return ResourceManager.GetString("RestoreWizardFinishMessageDone", resourceCulture); }
        }

        public static string RestoreWizardFinishMessageFailed
        {
            get { return ResourceManager.GetString("RestoreWizardFinishMessageFailed", resourceCulture); }
        }

        public static string RestoreWizard_RestoreText
        {
            get { return ResourceManager.GetString("RestoreWizard_RestoreText", resourceCulture); }
        }

        public static string Selected
        {
            get { return ResourceManager.GetString("Selected", resourceCulture); }
        }

        public static string SingleUserDatabaseText
        {
            get { return ResourceManager.GetString("SingleUserDatabaseText", resourceCulture); }
        }

        public static string Snapshots
        {
            get { return ResourceManager.GetString("Snapshots", resourceCulture); }
        }

        public static string SqlBackupDatabaseFolderBrowserFilter
        {
            get { return ResourceManager.GetString("SqlBackupDatabaseFolderBrowserFilter", resourceCulture); }
        }

        public static string SqlBackupFinishPage_Caption
        {
            get { return ResourceManager.GetString("SqlBackupFinishPage_Caption", resourceCulture); }
        }

        public static string SqlBackupFinishPage_Description
        {
            get { return ResourceManager.GetString("SqlBackupFinishPage_Description", resourceCulture); }
        }

        public static string SqlBackupGeneralPageCaption
        {
            get { return ResourceManager.GetString("SqlBackupGeneralPageCaption", resourceCulture); }
        }

        public static string SqlBackupGeneralPageDescription
        {
            get { return ResourceManager.GetString("SqlBackupGeneralPageDescription", resourceCulture); }
        }

        public static string SqlBackupMediaPageCaption
        {
            get { return ResourceManager.GetString("SqlBackupMediaPageCaption", resourceCulture); }
        }

        public static string SqlBackupMediaPageDescription
        {
            get { return ResourceManager.GetString("SqlBackupMediaPageDescription", resourceCulture); }
        }

        public static string SqlBackupOptionsPageCaption
        {
            get { return ResourceManager.GetString("SqlBackupOptionsPageCaption", resourceCulture); }
        }

        public static string SqlBackupOptionsPageDescription
        {
            get { return ResourceManager.GetString("SqlBackupOptionsPageDescription", resourceCulture); }
        }

        public static string SqlBackupProgressPage_Caption
        {
            get { return ResourceManager.GetString("SqlBackupProgressPage_Caption", resourceCulture); }
        }

        public static string SqlBackupProgressPage_Description
        {
            get { return ResourceManager.GetString("SqlBackupProgressPage_Description", resourceCulture); }
        }

        public static string SqlChangePasswordFrom_Warning_EmptyPassword
        {
            get { return ResourceManager.GetString("SqlChangePasswordFrom_Warning_EmptyPassword", resourceCulture); }
        }

        public static string SqlChangePasswordFrom_Warning_NotEqualPasswords
        {
            get { return ResourceManager.GetString("SqlChangePasswordFrom_Warning_NotEqualPasswords", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_lbUser_WinAuthText
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_lbUser_WinAuthText", resourceCulture); }
        }

        public static string SqlFolderBrowserProvider_DriveNotFoundError
        {
            get { return ResourceManager.GetString("SqlFolderBrowserProvider_DriveNotFoundError", resourceCulture); }
        }

        public static string SqlFormatterCmdText
        {
            get { return ResourceManager.GetString("SqlFormatterCmdText", resourceCulture); }
        }

        public static string SqlFormatterCmdToolTip
        {
            get { return ResourceManager.GetString("SqlFormatterCmdToolTip", resourceCulture); }
        }

        public static string SqlNetworkFolderBrowserProvider_ErrorAccessDenied
        {
            get { return ResourceManager.GetString("SqlNetworkFolderBrowserProvider_ErrorAccessDenied", resourceCulture); }
        }

        public static string SqlNetworkFolderBrowserProvider_ErrorServerNotFound
        {
            get { return ResourceManager.GetString("SqlNetworkFolderBrowserProvider_ErrorServerNotFound", resourceCulture); }
        }

        public static string SqlStatistics_Edit
        {
            get { return ResourceManager.GetString("SqlStatistics_Edit", resourceCulture); }
        }

        public static string StateDatabaseFormatText
        {
            get { return ResourceManager.GetString("StateDatabaseFormatText", resourceCulture); }
        }

        public static string StateTargetDatabaseFormatText
        {
            get { return ResourceManager.GetString("StateTargetDatabaseFormatText", resourceCulture); }
        }

        public static string SystemDatabaseText
        {
            get { return ResourceManager.GetString("SystemDatabaseText", resourceCulture); }
        }

        public static string SystemDatabases
        {
            get { return ResourceManager.GetString("SystemDatabases", resourceCulture); }
        }

        public static string TableDestinationControl_RowCount
        {
            get { return ResourceManager.GetString("TableDestinationControl_RowCount", resourceCulture); }
        }

        public static string TakeDbOfflineCmdText
        {
            get { return ResourceManager.GetString("TakeDbOfflineCmdText", resourceCulture); }
        }

        public static string TakeDbOfflineCmdToolTip
        {
            get { return ResourceManager.GetString("TakeDbOfflineCmdToolTip", resourceCulture); }
        }

        public static string TasksMenuText
        {
            get { return ResourceManager.GetString("TasksMenuText", resourceCulture); }
        }

        public static string TransferDatabase_LoginSidAlreadyExists
        {
            get { return ResourceManager.GetString("TransferDatabase_LoginSidAlreadyExists", resourceCulture); }
        }

        public static string TransferDatabase_SystemLoginAlreadyExists
        {
            get { return ResourceManager.GetString("TransferDatabase_SystemLoginAlreadyExists", resourceCulture); }
        }

        public static string Unencrypted
        {
            get { return ResourceManager.GetString("Unencrypted", resourceCulture); }
        }

        public static string UnsupportedBackupSetType
        {
            get { return ResourceManager.GetString("UnsupportedBackupSetType", resourceCulture); }
        }

        public static string UpdateAllStatisticsCmdText
        {
            get { return ResourceManager.GetString("UpdateAllStatisticsCmdText", resourceCulture); }
        }

        public static string UpdateStatistics
        {
            get { return ResourceManager.GetString("UpdateStatistics", resourceCulture); }
        }

        public static string UpdateStatisticsCmdText
        {
            get { return ResourceManager.GetString("UpdateStatisticsCmdText", resourceCulture); }
        }

        public static string UpdateStatisticsCmdToolTip
        {
            get { return ResourceManager.GetString("UpdateStatisticsCmdToolTip", resourceCulture); }
        }

        public static string VerificationMark
        {
            get { return ResourceManager.GetString("VerificationMark", resourceCulture); }
        }

        public static string WarningExecuteToSchema
        {
            get { return ResourceManager.GetString("WarningExecuteToSchema", resourceCulture); }
        }

        public static string WarningNotReattachedTo
        {
            get { return ResourceManager.GetString("WarningNotReattachedTo", resourceCulture); }
        }

        public static string ProtectionChangeInProgress
        {
            get { return ResourceManager.GetString("ProtectionChangeInProgress", resourceCulture); }
        }
    }
}
