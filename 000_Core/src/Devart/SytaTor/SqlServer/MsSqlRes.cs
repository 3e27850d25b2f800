namespace Devart.SytaTor.SqlServer
{
    /// <summary>
    /// The MsSqlRes string table of the SQL Server screens' texts (Devart.SytaTor.SqlServer.MsSqlRes.resources). The tables were not shipped: 000_Core/resources holds it with each key answering its own name.
    /// </summary>
    public class MsSqlRes
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal MsSqlRes()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("Devart.SytaTor.SqlServer.MsSqlRes", typeof(MsSqlRes).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AttachDatabaseView_btAddDatabase_Caption
        {
            get { return ResourceManager.GetString("AttachDatabaseView_btAddDatabase_Caption", resourceCulture); }
        }

        public static string AttachDatabaseView_btAddDatabase_Hint
        {
            get { return ResourceManager.GetString("AttachDatabaseView_btAddDatabase_Hint", resourceCulture); }
        }

        public static string AttachDatabaseView_btRemoveDatabase_Caption
        {
            get { return ResourceManager.GetString("AttachDatabaseView_btRemoveDatabase_Caption", resourceCulture); }
        }

        public static string AttachDatabaseView_btRemoveDatabase_Hint
        {
            get { return ResourceManager.GetString("AttachDatabaseView_btRemoveDatabase_Hint", resourceCulture); }
        }

        public static string CopyLoginsPage_btRefresh_Text
        {
            get { return ResourceManager.GetString("CopyLoginsPage_btRefresh_Text", resourceCulture); }
        }

        public static string CopyLoginsPage_chkShowAll_Properties_Caption
        {
            get { return ResourceManager.GetString("CopyLoginsPage_chkShowAll_Properties_Caption", resourceCulture); }
        }

        public static string CopyLoginsPage_colCheckHidden_ColumnName
        {
            get { return ResourceManager.GetString("CopyLoginsPage_colCheckHidden_ColumnName", resourceCulture); }
        }

        public static string CopyLoginsPage_colCheck_ColumnName
        {
            get { return ResourceManager.GetString("CopyLoginsPage_colCheck_ColumnName", resourceCulture); }
        }

        public static string CopyLoginsPage_colDestName_Caption
        {
            get { return ResourceManager.GetString("CopyLoginsPage_colDestName_Caption", resourceCulture); }
        }

        public static string CopyLoginsPage_colDestName_ColumnName
        {
            get { return ResourceManager.GetString("CopyLoginsPage_colDestName_ColumnName", resourceCulture); }
        }

        public static string CopyLoginsPage_colDestStatus_Caption
        {
            get { return ResourceManager.GetString("CopyLoginsPage_colDestStatus_Caption", resourceCulture); }
        }

        public static string CopyLoginsPage_colDestStatus_ColumnName
        {
            get { return ResourceManager.GetString("CopyLoginsPage_colDestStatus_ColumnName", resourceCulture); }
        }

        public static string CopyLoginsPage_colInfo_ColumnName
        {
            get { return ResourceManager.GetString("CopyLoginsPage_colInfo_ColumnName", resourceCulture); }
        }

        public static string CopyLoginsPage_colLogin_Caption
        {
            get { return ResourceManager.GetString("CopyLoginsPage_colLogin_Caption", resourceCulture); }
        }

        public static string CopyLoginsPage_colLogin_ColumnName
        {
            get { return ResourceManager.GetString("CopyLoginsPage_colLogin_ColumnName", resourceCulture); }
        }

        public static string CopyLoginsPage_repositoryItemCheck_Caption
        {
            get { return ResourceManager.GetString("CopyLoginsPage_repositoryItemCheck_Caption", resourceCulture); }
        }

        public static string EncryptionView_cheEncryptionEnabled_Properties_Caption
        {
            get { return ResourceManager.GetString("EncryptionView_cheEncryptionEnabled_Properties_Caption", resourceCulture); }
        }

        public static string EncryptionView_cheReencrypt_Properties_Caption
        {
            get { return ResourceManager.GetString("EncryptionView_cheReencrypt_Properties_Caption", resourceCulture); }
        }

        public static string EncryptionView_cheRegenerate_Properties_Caption
        {
            get { return ResourceManager.GetString("EncryptionView_cheRegenerate_Properties_Caption", resourceCulture); }
        }

        public static string EncryptionView_cheUseAsymmetricKey_Properties_Caption
        {
            get { return ResourceManager.GetString("EncryptionView_cheUseAsymmetricKey_Properties_Caption", resourceCulture); }
        }

        public static string EncryptionView_cheUseCertificate_Properties_Caption
        {
            get { return ResourceManager.GetString("EncryptionView_cheUseCertificate_Properties_Caption", resourceCulture); }
        }

        public static string EncryptionView_labelControl2_Text
        {
            get { return ResourceManager.GetString("EncryptionView_labelControl2_Text", resourceCulture); }
        }

        public static string EncryptionView_labelControl3_Text
        {
            get { return ResourceManager.GetString("EncryptionView_labelControl3_Text", resourceCulture); }
        }

        public static string EncryptionView_labelControl4_Text
        {
            get { return ResourceManager.GetString("EncryptionView_labelControl4_Text", resourceCulture); }
        }

        public static string EncryptionView_lblEncrypionKey_Text
        {
            get { return ResourceManager.GetString("EncryptionView_lblEncrypionKey_Text", resourceCulture); }
        }

        public static string FilesAndFilegroupsBrowser_btCancel_Text
        {
            get { return ResourceManager.GetString("FilesAndFilegroupsBrowser_btCancel_Text", resourceCulture); }
        }

        public static string FilesAndFilegroupsBrowser_btOK_Text
        {
            get { return ResourceManager.GetString("FilesAndFilegroupsBrowser_btOK_Text", resourceCulture); }
        }

        public static string FilesAndFilegroupsBrowser_this_Text
        {
            get { return ResourceManager.GetString("FilesAndFilegroupsBrowser_this_Text", resourceCulture); }
        }

        public static string FilesRestorePage_clFileType_Caption
        {
            get { return ResourceManager.GetString("FilesRestorePage_clFileType_Caption", resourceCulture); }
        }

        public static string FilesRestorePage_clLogicalFileName_Caption
        {
            get { return ResourceManager.GetString("FilesRestorePage_clLogicalFileName_Caption", resourceCulture); }
        }

        public static string FilesRestorePage_clOrigFileName_Caption
        {
            get { return ResourceManager.GetString("FilesRestorePage_clOrigFileName_Caption", resourceCulture); }
        }

        public static string FilesRestorePage_clRestoreAs_Caption
        {
            get { return ResourceManager.GetString("FilesRestorePage_clRestoreAs_Caption", resourceCulture); }
        }

        public static string FilesRestorePage_conditionValidationRule1_ErrorText
        {
            get { return ResourceManager.GetString("FilesRestorePage_conditionValidationRule1_ErrorText", resourceCulture); }
        }

        public static string FilesRestorePage_conditionValidationRule2_ErrorText
        {
            get { return ResourceManager.GetString("FilesRestorePage_conditionValidationRule2_ErrorText", resourceCulture); }
        }

        public static string FilesRestorePage_gbRelocateDatabase_Text
        {
            get { return ResourceManager.GetString("FilesRestorePage_gbRelocateDatabase_Text", resourceCulture); }
        }

        public static string FilesRestorePage_gbRestoreFiles_Text
        {
            get { return ResourceManager.GetString("FilesRestorePage_gbRestoreFiles_Text", resourceCulture); }
        }

        public static string FilesRestorePage_lbDataFileFolder_Text
        {
            get { return ResourceManager.GetString("FilesRestorePage_lbDataFileFolder_Text", resourceCulture); }
        }

        public static string FilesRestorePage_lbLogFileFolder_Text
        {
            get { return ResourceManager.GetString("FilesRestorePage_lbLogFileFolder_Text", resourceCulture); }
        }

        public static string OptionsRestorePage_cbCloseConnections_Properties_Caption
        {
            get { return ResourceManager.GetString("OptionsRestorePage_cbCloseConnections_Properties_Caption", resourceCulture); }
        }

        public static string OptionsRestorePage_cbTakeTailLog_Properties_Caption
        {
            get { return ResourceManager.GetString("OptionsRestorePage_cbTakeTailLog_Properties_Caption", resourceCulture); }
        }

        public static string OptionsRestorePage_cbWithReplace_Properties_Caption
        {
            get { return ResourceManager.GetString("OptionsRestorePage_cbWithReplace_Properties_Caption", resourceCulture); }
        }

        public static string OptionsRestorePage_cbWithReplication_Properties_Caption
        {
            get { return ResourceManager.GetString("OptionsRestorePage_cbWithReplication_Properties_Caption", resourceCulture); }
        }

        public static string OptionsRestorePage_cbWithRestrictedUser_Properties_Caption
        {
            get { return ResourceManager.GetString("OptionsRestorePage_cbWithRestrictedUser_Properties_Caption", resourceCulture); }
        }

        public static string OptionsRestorePage_chkWithNorecovery_Properties_Caption
        {
            get { return ResourceManager.GetString("OptionsRestorePage_chkWithNorecovery_Properties_Caption", resourceCulture); }
        }

        public static string OptionsRestorePage_gbRestoreOptions_Text
        {
            get { return ResourceManager.GetString("OptionsRestorePage_gbRestoreOptions_Text", resourceCulture); }
        }

        public static string OptionsRestorePage_gbTailLog_Text
        {
            get { return ResourceManager.GetString("OptionsRestorePage_gbTailLog_Text", resourceCulture); }
        }

        public static string OptionsRestorePage_lbBackupFile_Text
        {
            get { return ResourceManager.GetString("OptionsRestorePage_lbBackupFile_Text", resourceCulture); }
        }

        public static string OptionsRestorePage_lbRecoveryState_Text
        {
            get { return ResourceManager.GetString("OptionsRestorePage_lbRecoveryState_Text", resourceCulture); }
        }

        public static string OptionsRestorePage_lbSingleModeNotification_Text
        {
            get { return ResourceManager.GetString("OptionsRestorePage_lbSingleModeNotification_Text", resourceCulture); }
        }

        public static string OptionsRestorePage_lbStandbyFile_Text
        {
            get { return ResourceManager.GetString("OptionsRestorePage_lbStandbyFile_Text", resourceCulture); }
        }

        public static string ProxySettingsControl_chkOperatingSystemProxy_Text
        {
            get { return ResourceManager.GetString("ProxySettingsControl_chkOperatingSystemProxy_Text", resourceCulture); }
        }

        public static string ProxySettingsControl_chkWindowsAccount_Text
        {
            get { return ResourceManager.GetString("ProxySettingsControl_chkWindowsAccount_Text", resourceCulture); }
        }

        public static string ProxySettingsControl_lbPassword_Text
        {
            get { return ResourceManager.GetString("ProxySettingsControl_lbPassword_Text", resourceCulture); }
        }

        public static string ProxySettingsControl_lbUser_Text
        {
            get { return ResourceManager.GetString("ProxySettingsControl_lbUser_Text", resourceCulture); }
        }

        public static string SelectConnectionsPage_btCopySourceToTarget_Text
        {
            get { return ResourceManager.GetString("SelectConnectionsPage_btCopySourceToTarget_Text", resourceCulture); }
        }

        public static string SelectConnectionsPage_btCopyTargetToSource_Text
        {
            get { return ResourceManager.GetString("SelectConnectionsPage_btCopyTargetToSource_Text", resourceCulture); }
        }

        public static string SelectDatabasesPage_biDeselect_Caption
        {
            get { return ResourceManager.GetString("SelectDatabasesPage_biDeselect_Caption", resourceCulture); }
        }

        public static string SelectDatabasesPage_biRefresh_Caption
        {
            get { return ResourceManager.GetString("SelectDatabasesPage_biRefresh_Caption", resourceCulture); }
        }

        public static string SelectDatabasesPage_colCopy_Caption
        {
            get { return ResourceManager.GetString("SelectDatabasesPage_colCopy_Caption", resourceCulture); }
        }

        public static string SelectDatabasesPage_colMove_Caption
        {
            get { return ResourceManager.GetString("SelectDatabasesPage_colMove_Caption", resourceCulture); }
        }

        public static string SelectDatabasesPage_colName_Caption
        {
            get { return ResourceManager.GetString("SelectDatabasesPage_colName_Caption", resourceCulture); }
        }

        public static string SelectDatabasesPage_colOverride_Caption
        {
            get { return ResourceManager.GetString("SelectDatabasesPage_colOverride_Caption", resourceCulture); }
        }

        public static string SelectDatabasesPage_colStatus_Caption
        {
            get { return ResourceManager.GetString("SelectDatabasesPage_colStatus_Caption", resourceCulture); }
        }

        public static string ServerBrowseDialog_btnCancel_Text
        {
            get { return ResourceManager.GetString("ServerBrowseDialog_btnCancel_Text", resourceCulture); }
        }

        public static string ServerBrowseDialog_btnOk_Text
        {
            get { return ResourceManager.GetString("ServerBrowseDialog_btnOk_Text", resourceCulture); }
        }

        public static string ServerBrowseDialog_btnRefresh_Text
        {
            get { return ResourceManager.GetString("ServerBrowseDialog_btnRefresh_Text", resourceCulture); }
        }

        public static string ServerBrowseDialog_lbLoading_Text
        {
            get { return ResourceManager.GetString("ServerBrowseDialog_lbLoading_Text", resourceCulture); }
        }

        public static string ServerBrowseDialog_lbLocalServers_Text
        {
            get { return ResourceManager.GetString("ServerBrowseDialog_lbLocalServers_Text", resourceCulture); }
        }

        public static string ServerBrowseDialog_lbNetworkServers_Text
        {
            get { return ResourceManager.GetString("ServerBrowseDialog_lbNetworkServers_Text", resourceCulture); }
        }

        public static string ServerBrowseDialog_this_Text
        {
            get { return ResourceManager.GetString("ServerBrowseDialog_this_Text", resourceCulture); }
        }

        public static string ServerBrowseDialog_tpLocalServers_Text
        {
            get { return ResourceManager.GetString("ServerBrowseDialog_tpLocalServers_Text", resourceCulture); }
        }

        public static string ServerBrowseDialog_tpNetworkServers_Text
        {
            get { return ResourceManager.GetString("ServerBrowseDialog_tpNetworkServers_Text", resourceCulture); }
        }

        public static string SourceTargetRestorePage_clDatabase_Caption
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_clDatabase_Caption", resourceCulture); }
        }

        public static string SourceTargetRestorePage_clFinishDate_Caption
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_clFinishDate_Caption", resourceCulture); }
        }

        public static string SourceTargetRestorePage_clName_Caption
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_clName_Caption", resourceCulture); }
        }

        public static string SourceTargetRestorePage_clPosition_Caption
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_clPosition_Caption", resourceCulture); }
        }

        public static string SourceTargetRestorePage_clRestore_Caption
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_clRestore_Caption", resourceCulture); }
        }

        public static string SourceTargetRestorePage_clServer_Caption
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_clServer_Caption", resourceCulture); }
        }

        public static string SourceTargetRestorePage_clSize_Caption
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_clSize_Caption", resourceCulture); }
        }

        public static string SourceTargetRestorePage_clStartDate_Caption
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_clStartDate_Caption", resourceCulture); }
        }

        public static string SourceTargetRestorePage_clType_Caption
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_clType_Caption", resourceCulture); }
        }

        public static string SourceTargetRestorePage_clUserName_Caption
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_clUserName_Caption", resourceCulture); }
        }

        public static string SourceTargetRestorePage_gbBackupSet_Text
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_gbBackupSet_Text", resourceCulture); }
        }

        public static string SourceTargetRestorePage_gbRestoreSource_Text
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_gbRestoreSource_Text", resourceCulture); }
        }

        public static string SourceTargetRestorePage_gbRestoreTarget_Text
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_gbRestoreTarget_Text", resourceCulture); }
        }

        public static string SourceTargetRestorePage_lbFileDatabase_Text
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_lbFileDatabase_Text", resourceCulture); }
        }

        public static string SourceTargetRestorePage_lbRestoreTo_Text
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_lbRestoreTo_Text", resourceCulture); }
        }

        public static string SourceTargetRestorePage_lbTargetDatabase_Text
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_lbTargetDatabase_Text", resourceCulture); }
        }

        public static string SourceTargetRestorePage_rbDatabase_Properties_Caption
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_rbDatabase_Properties_Caption", resourceCulture); }
        }

        public static string SourceTargetRestorePage_rbFiles_Properties_Caption
        {
            get { return ResourceManager.GetString("SourceTargetRestorePage_rbFiles_Properties_Caption", resourceCulture); }
        }

        public static string SqlBackupMediaPage_cbCheckMediaSetName_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_cbCheckMediaSetName_Text", resourceCulture); }
        }

        public static string SqlBackupMediaPage_cbContinueOnError_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_cbContinueOnError_Text", resourceCulture); }
        }

        public static string SqlBackupMediaPage_cbPerformChecksum_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_cbPerformChecksum_Text", resourceCulture); }
        }

        public static string SqlBackupMediaPage_cbVerifyBackup_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_cbVerifyBackup_Text", resourceCulture); }
        }

        public static string SqlBackupMediaPage_gbOverwriteMedia_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_gbOverwriteMedia_Text", resourceCulture); }
        }

        public static string SqlBackupMediaPage_gbReliability_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_gbReliability_Text", resourceCulture); }
        }

        public static string SqlBackupMediaPage_gbTransactionLog_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_gbTransactionLog_Text", resourceCulture); }
        }

        public static string SqlBackupMediaPage_lbMediaSetDescription_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_lbMediaSetDescription_Text", resourceCulture); }
        }

        public static string SqlBackupMediaPage_lbMediaSetName_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_lbMediaSetName_Text", resourceCulture); }
        }

        public static string SqlBackupMediaPage_rbAppendToExisting_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_rbAppendToExisting_Text", resourceCulture); }
        }

        public static string SqlBackupMediaPage_rbBackupToExisting_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_rbBackupToExisting_Text", resourceCulture); }
        }

        public static string SqlBackupMediaPage_rbBackupToNew_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_rbBackupToNew_Text", resourceCulture); }
        }

        public static string SqlBackupMediaPage_rbOwerrideExisting_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_rbOwerrideExisting_Text", resourceCulture); }
        }

        public static string SqlBackupMediaPage_rbTailTransactionLog_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_rbTailTransactionLog_Text", resourceCulture); }
        }

        public static string SqlBackupMediaPage_rbTruncateTransactionLog_Text
        {
            get { return ResourceManager.GetString("SqlBackupMediaPage_rbTruncateTransactionLog_Text", resourceCulture); }
        }

        public static string SqlBackupOptionsPage_chkCompressBackup_Text
        {
            get { return ResourceManager.GetString("SqlBackupOptionsPage_chkCompressBackup_Text", resourceCulture); }
        }

        public static string SqlBackupOptionsPage_gbBackupSet_Text
        {
            get { return ResourceManager.GetString("SqlBackupOptionsPage_gbBackupSet_Text", resourceCulture); }
        }

        public static string SqlBackupOptionsPage_gbEncryptBackup_Text
        {
            get { return ResourceManager.GetString("SqlBackupOptionsPage_gbEncryptBackup_Text", resourceCulture); }
        }

        public static string SqlBackupOptionsPage_lbAfterDays_Text
        {
            get { return ResourceManager.GetString("SqlBackupOptionsPage_lbAfterDays_Text", resourceCulture); }
        }

        public static string SqlBackupOptionsPage_lbAlgorithm_Text
        {
            get { return ResourceManager.GetString("SqlBackupOptionsPage_lbAlgorithm_Text", resourceCulture); }
        }

        public static string SqlBackupOptionsPage_lbBackupSetWillExpire_Text
        {
            get { return ResourceManager.GetString("SqlBackupOptionsPage_lbBackupSetWillExpire_Text", resourceCulture); }
        }

        public static string SqlBackupOptionsPage_lbCertificate_Text
        {
            get { return ResourceManager.GetString("SqlBackupOptionsPage_lbCertificate_Text", resourceCulture); }
        }

        public static string SqlBackupOptionsPage_lbDescription_Text
        {
            get { return ResourceManager.GetString("SqlBackupOptionsPage_lbDescription_Text", resourceCulture); }
        }

        public static string SqlBackupOptionsPage_lbName_Text
        {
            get { return ResourceManager.GetString("SqlBackupOptionsPage_lbName_Text", resourceCulture); }
        }

        public static string SqlBackupOptionsPage_rbAfter_Text
        {
            get { return ResourceManager.GetString("SqlBackupOptionsPage_rbAfter_Text", resourceCulture); }
        }

        public static string SqlBackupOptionsPage_rbOn_Text
        {
            get { return ResourceManager.GetString("SqlBackupOptionsPage_rbOn_Text", resourceCulture); }
        }

        public static string SqlChangePasswordFrom_btCancel_Text
        {
            get { return ResourceManager.GetString("SqlChangePasswordFrom_btCancel_Text", resourceCulture); }
        }

        public static string SqlChangePasswordFrom_btOk_Text
        {
            get { return ResourceManager.GetString("SqlChangePasswordFrom_btOk_Text", resourceCulture); }
        }

        public static string SqlChangePasswordFrom_lbConfirmPassword_Text
        {
            get { return ResourceManager.GetString("SqlChangePasswordFrom_lbConfirmPassword_Text", resourceCulture); }
        }

        public static string SqlChangePasswordFrom_lbDescription_Text
        {
            get { return ResourceManager.GetString("SqlChangePasswordFrom_lbDescription_Text", resourceCulture); }
        }

        public static string SqlChangePasswordFrom_lbLogin_Text
        {
            get { return ResourceManager.GetString("SqlChangePasswordFrom_lbLogin_Text", resourceCulture); }
        }

        public static string SqlChangePasswordFrom_lbNewPassword_Text
        {
            get { return ResourceManager.GetString("SqlChangePasswordFrom_lbNewPassword_Text", resourceCulture); }
        }

        public static string SqlChangePasswordFrom_lbServerName_Text
        {
            get { return ResourceManager.GetString("SqlChangePasswordFrom_lbServerName_Text", resourceCulture); }
        }

        public static string SqlChangePasswordFrom_lbServer_Text
        {
            get { return ResourceManager.GetString("SqlChangePasswordFrom_lbServer_Text", resourceCulture); }
        }

        public static string SqlChangePasswordFrom_this_Text
        {
            get { return ResourceManager.GetString("SqlChangePasswordFrom_this_Text", resourceCulture); }
        }

        public static string SqlConnectForm_btCancel_Text
        {
            get { return ResourceManager.GetString("SqlConnectForm_btCancel_Text", resourceCulture); }
        }

        public static string SqlConnectForm_btConnect_Text
        {
            get { return ResourceManager.GetString("SqlConnectForm_btConnect_Text", resourceCulture); }
        }

        public static string SqlConnectForm_this_Text
        {
            get { return ResourceManager.GetString("SqlConnectForm_this_Text", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_cbServerName_ImportedServers
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_cbServerName_ImportedServers", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_cbServerName_LocalServers
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_cbServerName_LocalServers", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_cbServerName_NetworkServers
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_cbServerName_NetworkServers", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_cbServerName_RecentServers
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_cbServerName_RecentServers", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_cbServerName_waitMessage
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_cbServerName_waitMessage", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_chkEncryptConnection_Properties_Caption
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_chkEncryptConnection_Properties_Caption", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_chkSavePassword_Properties_Caption
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_chkSavePassword_Properties_Caption", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_chkShowAllDatabases_Properties_Caption
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_chkShowAllDatabases_Properties_Caption", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_lbAuthentication_Text
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_lbAuthentication_Text", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_lbCaption_Text
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_lbCaption_Text", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_lbConnectSeconds_Text
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_lbConnectSeconds_Text", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_lbConnectTimeout_Text
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_lbConnectTimeout_Text", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_lbConnectionName_Text
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_lbConnectionName_Text", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_lbDatabase_Text
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_lbDatabase_Text", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_lbExecSeconds_Text
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_lbExecSeconds_Text", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_lbExecTimeout_Text
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_lbExecTimeout_Text", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_lbPassword_Text
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_lbPassword_Text", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_lbServerName_Text
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_lbServerName_Text", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_lbUser_Text
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_lbUser_Text", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_tpAdvanced_Text
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_tpAdvanced_Text", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_tpAdvanced_Tooltip
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_tpAdvanced_Tooltip", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_tpGeneral_Text
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_tpGeneral_Text", resourceCulture); }
        }

        public static string SqlDataConnectionEditor_tpGeneral_Tooltip
        {
            get { return ResourceManager.GetString("SqlDataConnectionEditor_tpGeneral_Tooltip", resourceCulture); }
        }

        public static string SqlServerAuthenticationControl_lbAuthentication_Text
        {
            get { return ResourceManager.GetString("SqlServerAuthenticationControl_lbAuthentication_Text", resourceCulture); }
        }

        public static string SqlServerAuthenticationControl_lbDatabase_Text
        {
            get { return ResourceManager.GetString("SqlServerAuthenticationControl_lbDatabase_Text", resourceCulture); }
        }

        public static string TableDestinationControlWithSchema_lbSchema_Text
        {
            get { return ResourceManager.GetString("TableDestinationControlWithSchema_lbSchema_Text", resourceCulture); }
        }

        public static string TransferSettingsPage_lbImportantInfo_Text
        {
            get { return ResourceManager.GetString("TransferSettingsPage_lbImportantInfo_Text", resourceCulture); }
        }

        public static string TransferSettingsPage_lbSharedFolder_Text
        {
            get { return ResourceManager.GetString("TransferSettingsPage_lbSharedFolder_Text", resourceCulture); }
        }

        public static string TransferSettingsPage_lbWarning_Text
        {
            get { return ResourceManager.GetString("TransferSettingsPage_lbWarning_Text", resourceCulture); }
        }

        public static string TransferSettingsPage_sourceProxySettingsControl_Caption
        {
            get { return ResourceManager.GetString("TransferSettingsPage_sourceProxySettingsControl_Caption", resourceCulture); }
        }

        public static string TransferSettingsPage_targetProxySettingsControl_Caption
        {
            get { return ResourceManager.GetString("TransferSettingsPage_targetProxySettingsControl_Caption", resourceCulture); }
        }
    }
}
