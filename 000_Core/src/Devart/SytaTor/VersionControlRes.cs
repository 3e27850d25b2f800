namespace Devart.SytaTor
{
  /// <summary>
  /// Texts of the version control dialogs that no resource file holds: each property answers its own key, the same
  /// each time.
  /// </summary>
  public static class VersionControlRes
  {
    public static string CreateFolderForm_btCancel_Text
    {
      get { return "CreateFolderForm_btCancel_Text"; }
    }

    public static string CreateFolderForm_btOk_Text
    {
      get { return "CreateFolderForm_btOk_Text"; }
    }

    public static string CreateFolderForm_lbComment_Text
    {
      get { return "CreateFolderForm_lbComment_Text"; }
    }

    public static string CreateFolderForm_lbFolderName_Text
    {
      get { return "CreateFolderForm_lbFolderName_Text"; }
    }

    public static string CreateFolderForm_lbWarning_Text
    {
      get { return "CreateFolderForm_lbWarning_Text"; }
    }

    public static string CreateFolderForm_this_Text
    {
      get { return "CreateFolderForm_this_Text"; }
    }

    public static string CreatePerfoceWorkspaceForm_btCancel_Text
    {
      get { return "CreatePerfoceWorkspaceForm_btCancel_Text"; }
    }

    public static string CreatePerfoceWorkspaceForm_btOk_Text
    {
      get { return "CreatePerfoceWorkspaceForm_btOk_Text"; }
    }

    public static string CreatePerfoceWorkspaceForm_lbDepot_Text
    {
      get { return "CreatePerfoceWorkspaceForm_lbDepot_Text"; }
    }

    public static string CreatePerfoceWorkspaceForm_lbFolder_Text
    {
      get { return "CreatePerfoceWorkspaceForm_lbFolder_Text"; }
    }

    public static string CreatePerfoceWorkspaceForm_lbName_Text
    {
      get { return "CreatePerfoceWorkspaceForm_lbName_Text"; }
    }

    public static string CreatePerfoceWorkspaceForm_this_Text
    {
      get { return "CreatePerfoceWorkspaceForm_this_Text"; }
    }

    public static string DatabaseScriptsFolderForm_btCancel_Text
    {
      get { return "DatabaseScriptsFolderForm_btCancel_Text"; }
    }

    public static string DatabaseScriptsFolderForm_btCreateFolder_Text
    {
      get { return "DatabaseScriptsFolderForm_btCreateFolder_Text"; }
    }

    public static string DatabaseScriptsFolderForm_btOK_Text
    {
      get { return "DatabaseScriptsFolderForm_btOK_Text"; }
    }

    public static string DatabaseScriptsFolderForm_lbPath_Text
    {
      get { return "DatabaseScriptsFolderForm_lbPath_Text"; }
    }

    public static string DatabaseScriptsFolderForm_lbTree_Text
    {
      get { return "DatabaseScriptsFolderForm_lbTree_Text"; }
    }

    public static string DatabaseScriptsFolderForm_lbWarning_Text
    {
      get { return "DatabaseScriptsFolderForm_lbWarning_Text"; }
    }

    public static string DatabaseScriptsFolderForm_this_Text
    {
      get { return "DatabaseScriptsFolderForm_this_Text"; }
    }

    public static string HistoryView_btRefresh_Text
    {
      get { return "HistoryView_btRefresh_Text"; }
    }

    public static string HistoryView_btRefresh_ToolTip
    {
      get { return "HistoryView_btRefresh_ToolTip"; }
    }

    public static string HistoryView_lbHistoryisNotSupported_Text
    {
      get { return "HistoryView_lbHistoryisNotSupported_Text"; }
    }

    public static string ProxyEditorControl_lbAddress_Text
    {
      get { return "ProxyEditorControl_lbAddress_Text"; }
    }

    public static string ProxyEditorControl_lbPassword_Text
    {
      get { return "ProxyEditorControl_lbPassword_Text"; }
    }

    public static string ProxyEditorControl_lbPort_Text
    {
      get { return "ProxyEditorControl_lbPort_Text"; }
    }

    public static string ProxyEditorControl_lbUser_Text
    {
      get { return "ProxyEditorControl_lbUser_Text"; }
    }

    public static string ProxyEditorForm_btCancel_Text
    {
      get { return "ProxyEditorForm_btCancel_Text"; }
    }

    public static string ProxyEditorForm_btOK_Text
    {
      get { return "ProxyEditorForm_btOK_Text"; }
    }

    public static string ProxyEditorForm_this_Text
    {
      get { return "ProxyEditorForm_this_Text"; }
    }

    public static string RepositoryEditorCommandLine_lbConfig_Text
    {
      get { return "RepositoryEditorCommandLine_lbConfig_Text"; }
    }

    public static string RepositoryEditorCommandLine_lbConfiguration_Text
    {
      get { return "RepositoryEditorCommandLine_lbConfiguration_Text"; }
    }

    public static string RepositoryEditorCommandLine_lbDatabaseFolderExample_Text
    {
      get { return "RepositoryEditorCommandLine_lbDatabaseFolderExample_Text"; }
    }

    public static string RepositoryEditorCommandLine_lbDatabaseFolder_Text
    {
      get { return "RepositoryEditorCommandLine_lbDatabaseFolder_Text"; }
    }

    public static string RepositoryEditorCommandLine_lbRepositoryName_Text
    {
      get { return "RepositoryEditorCommandLine_lbRepositoryName_Text"; }
    }

    public static string RepositoryEditorForm_btCancel_Text
    {
      get { return "RepositoryEditorForm_btCancel_Text"; }
    }

    public static string RepositoryEditorForm_btOk_Text
    {
      get { return "RepositoryEditorForm_btOk_Text"; }
    }

    public static string RepositoryEditorForm_btTest_Text
    {
      get { return "RepositoryEditorForm_btTest_Text"; }
    }

    public static string RepositoryEditorForm_gbSourceControlSettings_Text
    {
      get { return "RepositoryEditorForm_gbSourceControlSettings_Text"; }
    }

    public static string RepositoryEditorForm_lbSourceControlSystem_Text
    {
      get { return "RepositoryEditorForm_lbSourceControlSystem_Text"; }
    }

    public static string RepositoryEditorForm_this_Text
    {
      get { return "RepositoryEditorForm_this_Text"; }
    }

    public static string RepositoryEditorForm_waitControl_Caption
    {
      get { return "RepositoryEditorForm_waitControl_Caption"; }
    }

    public static string RepositoryEditorGit_chkAllowSavingPassword_Properties_Caption
    {
      get { return "RepositoryEditorGit_chkAllowSavingPassword_Properties_Caption"; }
    }

    public static string RepositoryEditorGit_chkUseExisting_Properties_Caption
    {
      get { return "RepositoryEditorGit_chkUseExisting_Properties_Caption"; }
    }

    public static string RepositoryEditorGit_lbBranch_Text
    {
      get { return "RepositoryEditorGit_lbBranch_Text"; }
    }

    public static string RepositoryEditorGit_lbCertificate_Text
    {
      get { return "RepositoryEditorGit_lbCertificate_Text"; }
    }

    public static string RepositoryEditorGit_lbInsecure_Text
    {
      get { return "RepositoryEditorGit_lbInsecure_Text"; }
    }

    public static string RepositoryEditorGit_lbLogin_Text
    {
      get { return "RepositoryEditorGit_lbLogin_Text"; }
    }

    public static string RepositoryEditorGit_lbMail_Text
    {
      get { return "RepositoryEditorGit_lbMail_Text"; }
    }

    public static string RepositoryEditorGit_lbPassword_Text
    {
      get { return "RepositoryEditorGit_lbPassword_Text"; }
    }

    public static string RepositoryEditorGit_lbRemote_Text
    {
      get { return "RepositoryEditorGit_lbRemote_Text"; }
    }

    public static string RepositoryEditorGit_lbRepName_Text
    {
      get { return "RepositoryEditorGit_lbRepName_Text"; }
    }

    public static string RepositoryEditorGit_lbRepositoryFolder_Text
    {
      get { return "RepositoryEditorGit_lbRepositoryFolder_Text"; }
    }

    public static string RepositoryEditorGit_lbUserName_Text
    {
      get { return "RepositoryEditorGit_lbUserName_Text"; }
    }

    public static string RepositoryEditorMercurial_chkUseExisting_Properties_Caption
    {
      get { return "RepositoryEditorMercurial_chkUseExisting_Properties_Caption"; }
    }

    public static string RepositoryEditorMercurial_lbRepositoryName_Text
    {
      get { return "RepositoryEditorMercurial_lbRepositoryName_Text"; }
    }

    public static string RepositoryEditorMercurial_lbServerUrlExample_Text
    {
      get { return "RepositoryEditorMercurial_lbServerUrlExample_Text"; }
    }

    public static string RepositoryEditorMercurial_lbServerUrl_Text
    {
      get { return "RepositoryEditorMercurial_lbServerUrl_Text"; }
    }

    public static string RepositoryEditorPerforce_btNewWorkspace_Text
    {
      get { return "RepositoryEditorPerforce_btNewWorkspace_Text"; }
    }

    public static string RepositoryEditorPerforce_chkAllowSavingPassword_Properties_Caption
    {
      get { return "RepositoryEditorPerforce_chkAllowSavingPassword_Properties_Caption"; }
    }

    public static string RepositoryEditorPerforce_gbWorkspace_Text
    {
      get { return "RepositoryEditorPerforce_gbWorkspace_Text"; }
    }

    public static string RepositoryEditorPerforce_lbPassword_Text
    {
      get { return "RepositoryEditorPerforce_lbPassword_Text"; }
    }

    public static string RepositoryEditorPerforce_lbRepositoryName_Text
    {
      get { return "RepositoryEditorPerforce_lbRepositoryName_Text"; }
    }

    public static string RepositoryEditorPerforce_lbSelectedMap_Text
    {
      get { return "RepositoryEditorPerforce_lbSelectedMap_Text"; }
    }

    public static string RepositoryEditorPerforce_lbServerUrlExample_Text
    {
      get { return "RepositoryEditorPerforce_lbServerUrlExample_Text"; }
    }

    public static string RepositoryEditorPerforce_lbServerUrl_Text
    {
      get { return "RepositoryEditorPerforce_lbServerUrl_Text"; }
    }

    public static string RepositoryEditorPerforce_lbUserName_Text
    {
      get { return "RepositoryEditorPerforce_lbUserName_Text"; }
    }

    public static string RepositoryEditorSvn_chkAllowSavingPassword_Properties_Caption
    {
      get { return "RepositoryEditorSvn_chkAllowSavingPassword_Properties_Caption"; }
    }

    public static string RepositoryEditorSvn_lbDatabaseFolderExample_Text
    {
      get { return "RepositoryEditorSvn_lbDatabaseFolderExample_Text"; }
    }

    public static string RepositoryEditorSvn_lbDatabaseFolder_Text
    {
      get { return "RepositoryEditorSvn_lbDatabaseFolder_Text"; }
    }

    public static string RepositoryEditorSvn_lbPassword_Text
    {
      get { return "RepositoryEditorSvn_lbPassword_Text"; }
    }

    public static string RepositoryEditorSvn_lbRepositoryName_Text
    {
      get { return "RepositoryEditorSvn_lbRepositoryName_Text"; }
    }

    public static string RepositoryEditorSvn_lbServerUrlExample_Text
    {
      get { return "RepositoryEditorSvn_lbServerUrlExample_Text"; }
    }

    public static string RepositoryEditorSvn_lbServerUrl_Text
    {
      get { return "RepositoryEditorSvn_lbServerUrl_Text"; }
    }

    public static string RepositoryEditorSvn_lbUserName_Text
    {
      get { return "RepositoryEditorSvn_lbUserName_Text"; }
    }

    public static string RepositoryEditorTfs_btClearWebCache_Text
    {
      get { return "RepositoryEditorTfs_btClearWebCache_Text"; }
    }

    public static string RepositoryEditorTfs_chkAllowSavingPassword_Properties_Caption
    {
      get { return "RepositoryEditorTfs_chkAllowSavingPassword_Properties_Caption"; }
    }

    public static string RepositoryEditorTfs_chkUseWindowsAuthentication_Properties_Caption
    {
      get { return "RepositoryEditorTfs_chkUseWindowsAuthentication_Properties_Caption"; }
    }

    public static string RepositoryEditorTfs_emptySpaceItemClearWebCache_Text
    {
      get { return "RepositoryEditorTfs_emptySpaceItemClearWebCache_Text"; }
    }

    public static string RepositoryEditorTfs_emptySpaceItemWinUser_Text
    {
      get { return "RepositoryEditorTfs_emptySpaceItemWinUser_Text"; }
    }

    public static string RepositoryEditorTfs_emptySpaceItem_Text
    {
      get { return "RepositoryEditorTfs_emptySpaceItem_Text"; }
    }

    public static string RepositoryEditorTfs_lbDatabaseFolderExample_Text
    {
      get { return "RepositoryEditorTfs_lbDatabaseFolderExample_Text"; }
    }

    public static string RepositoryEditorTfs_lbDatabaseFolder_Text
    {
      get { return "RepositoryEditorTfs_lbDatabaseFolder_Text"; }
    }

    public static string RepositoryEditorTfs_lbPassword_Text
    {
      get { return "RepositoryEditorTfs_lbPassword_Text"; }
    }

    public static string RepositoryEditorTfs_lbRepositoryName_Text
    {
      get { return "RepositoryEditorTfs_lbRepositoryName_Text"; }
    }

    public static string RepositoryEditorTfs_lbServerUrlExample_Text
    {
      get { return "RepositoryEditorTfs_lbServerUrlExample_Text"; }
    }

    public static string RepositoryEditorTfs_lbServerUrl_Text
    {
      get { return "RepositoryEditorTfs_lbServerUrl_Text"; }
    }

    public static string RepositoryEditorTfs_lbTfsNotInstalled_Text
    {
      get { return "RepositoryEditorTfs_lbTfsNotInstalled_Text"; }
    }

    public static string RepositoryEditorTfs_lbUsername_Text
    {
      get { return "RepositoryEditorTfs_lbUsername_Text"; }
    }

    public static string RepositoryEditorTfs_lcgAuthTypeBase_Text
    {
      get { return "RepositoryEditorTfs_lcgAuthTypeBase_Text"; }
    }

    public static string RepositoryEditorTfs_lcgRoot_Text
    {
      get { return "RepositoryEditorTfs_lcgRoot_Text"; }
    }

    public static string RepositoryEditorTfs_lcgTfsInstalled_Text
    {
      get { return "RepositoryEditorTfs_lcgTfsInstalled_Text"; }
    }

    public static string RepositoryEditorTfs_lciAllowSavingPassword_Text
    {
      get { return "RepositoryEditorTfs_lciAllowSavingPassword_Text"; }
    }

    public static string RepositoryEditorTfs_lciAuthType_Text
    {
      get { return "RepositoryEditorTfs_lciAuthType_Text"; }
    }

    public static string RepositoryEditorTfs_lciClearWebCache_Text
    {
      get { return "RepositoryEditorTfs_lciClearWebCache_Text"; }
    }

    public static string RepositoryEditorTfs_lciDatabaseFolder_Text
    {
      get { return "RepositoryEditorTfs_lciDatabaseFolder_Text"; }
    }

    public static string RepositoryEditorTfs_lciPassword_Text
    {
      get { return "RepositoryEditorTfs_lciPassword_Text"; }
    }

    public static string RepositoryEditorTfs_lciRepositoryName_Text
    {
      get { return "RepositoryEditorTfs_lciRepositoryName_Text"; }
    }

    public static string RepositoryEditorTfs_lciServerUrl_Text
    {
      get { return "RepositoryEditorTfs_lciServerUrl_Text"; }
    }

    public static string RepositoryEditorTfs_lciTfsNotInstalled_Text
    {
      get { return "RepositoryEditorTfs_lciTfsNotInstalled_Text"; }
    }

    public static string RepositoryEditorTfs_lciToken_Text
    {
      get { return "RepositoryEditorTfs_lciToken_Text"; }
    }

    public static string RepositoryEditorTfs_lciUserName_Text
    {
      get { return "RepositoryEditorTfs_lciUserName_Text"; }
    }

    public static string RepositoryEditorTfs_lciWinUser_Text
    {
      get { return "RepositoryEditorTfs_lciWinUser_Text"; }
    }

    public static string RepositoryEditorVault_chkAllowSavingPassword_Properties_Caption
    {
      get { return "RepositoryEditorVault_chkAllowSavingPassword_Properties_Caption"; }
    }

    public static string RepositoryEditorVault_chkUseSsl_Properties_Caption
    {
      get { return "RepositoryEditorVault_chkUseSsl_Properties_Caption"; }
    }

    public static string RepositoryEditorVault_lbDatabaseFolderExample_Text
    {
      get { return "RepositoryEditorVault_lbDatabaseFolderExample_Text"; }
    }

    public static string RepositoryEditorVault_lbDatabaseFolder_Text
    {
      get { return "RepositoryEditorVault_lbDatabaseFolder_Text"; }
    }

    public static string RepositoryEditorVault_lbPassword_Text
    {
      get { return "RepositoryEditorVault_lbPassword_Text"; }
    }

    public static string RepositoryEditorVault_lbRepo_Text
    {
      get { return "RepositoryEditorVault_lbRepo_Text"; }
    }

    public static string RepositoryEditorVault_lbRepositoryName_Text
    {
      get { return "RepositoryEditorVault_lbRepositoryName_Text"; }
    }

    public static string RepositoryEditorVault_lbServerUrlExample_Text
    {
      get { return "RepositoryEditorVault_lbServerUrlExample_Text"; }
    }

    public static string RepositoryEditorVault_lbServerUrl_Text
    {
      get { return "RepositoryEditorVault_lbServerUrl_Text"; }
    }

    public static string RepositoryEditorVault_lbUsername_Text
    {
      get { return "RepositoryEditorVault_lbUsername_Text"; }
    }

    public static string RepositoryEditorWorkingFolder_lbDatabaseFolderExample_Text
    {
      get { return "RepositoryEditorWorkingFolder_lbDatabaseFolderExample_Text"; }
    }

    public static string RepositoryEditorWorkingFolder_lbDatabaseFolder_Text
    {
      get { return "RepositoryEditorWorkingFolder_lbDatabaseFolder_Text"; }
    }

    public static string RepositoryEditorWorkingFolder_lbDescription_Text
    {
      get { return "RepositoryEditorWorkingFolder_lbDescription_Text"; }
    }

    public static string RepositoryEditorWorkingFolder_lbRepositoryName_Text
    {
      get { return "RepositoryEditorWorkingFolder_lbRepositoryName_Text"; }
    }

    public static string RepositoryManagerForm_btDelete_Text
    {
      get { return "RepositoryManagerForm_btDelete_Text"; }
    }

    public static string RepositoryManagerForm_btEdit_Text
    {
      get { return "RepositoryManagerForm_btEdit_Text"; }
    }

    public static string RepositoryManagerForm_btNew_Text
    {
      get { return "RepositoryManagerForm_btNew_Text"; }
    }

    public static string RepositoryManagerForm_btOk_Text
    {
      get { return "RepositoryManagerForm_btOk_Text"; }
    }

    public static string RepositoryManagerForm_lbRepositories_Text
    {
      get { return "RepositoryManagerForm_lbRepositories_Text"; }
    }

    public static string RepositoryManagerForm_lbRepositoryInfo_Text
    {
      get { return "RepositoryManagerForm_lbRepositoryInfo_Text"; }
    }

    public static string RepositoryManagerForm_this_Text
    {
      get { return "RepositoryManagerForm_this_Text"; }
    }

    public static string RevisionHistoryForm_btCancel_Text
    {
      get { return "RevisionHistoryForm_btCancel_Text"; }
    }

    public static string RevisionHistoryForm_btHelp_Text
    {
      get { return "RevisionHistoryForm_btHelp_Text"; }
    }

    public static string RevisionHistoryForm_btSelect_Text
    {
      get { return "RevisionHistoryForm_btSelect_Text"; }
    }

    public static string RevisionHistoryForm_this_Text
    {
      get { return "RevisionHistoryForm_this_Text"; }
    }

    public static string RevisionSelectorControl_btRefresh_Text
    {
      get { return "RevisionSelectorControl_btRefresh_Text"; }
    }

    public static string RevisionSelectorControl_btSelectHead_Text
    {
      get { return "RevisionSelectorControl_btSelectHead_Text"; }
    }

    public static string RevisionSelectorControl_btSelect_Text
    {
      get { return "RevisionSelectorControl_btSelect_Text"; }
    }

    public static string SshOptionsEditor_chgbKey_Text
    {
      get { return "SshOptionsEditor_chgbKey_Text"; }
    }

    public static string SshOptionsEditor_chgbPassword_Text
    {
      get { return "SshOptionsEditor_chgbPassword_Text"; }
    }

    public static string SshOptionsEditor_chkSavePassphrase_Properties_Caption
    {
      get { return "SshOptionsEditor_chkSavePassphrase_Properties_Caption"; }
    }

    public static string SshOptionsEditor_chkSavePassword_Properties_Caption
    {
      get { return "SshOptionsEditor_chkSavePassword_Properties_Caption"; }
    }

    public static string SshOptionsEditor_lbKey_Text
    {
      get { return "SshOptionsEditor_lbKey_Text"; }
    }

    public static string SshOptionsEditor_lbPassphrase_Text
    {
      get { return "SshOptionsEditor_lbPassphrase_Text"; }
    }

    public static string SshOptionsEditor_lbPassword_Text
    {
      get { return "SshOptionsEditor_lbPassword_Text"; }
    }
  }
}
