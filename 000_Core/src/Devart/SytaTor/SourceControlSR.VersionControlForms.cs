namespace Devart.SytaTor
{
  /// <summary>
  /// The strings of SourceControlSR that the version control dialogs (052, 053) read: each property answers its own key, the same
  /// each time.
  /// </summary>
  public static partial class SourceControlSR
  {
    public static string ChangeTypeAddDisplayText
    {
      get { return "ChangeTypeAddDisplayText"; }
    }

    public static string ChangeTypeModifyDisplayText
    {
      get { return "ChangeTypeModifyDisplayText"; }
    }

    public static string ChangeTypeRemoveDisplayText
    {
      get { return "ChangeTypeRemoveDisplayText"; }
    }

    public static string ChangeTypeRenameDisplayText
    {
      get { return "ChangeTypeRenameDisplayText"; }
    }

    public static string ChangesHistoryAuthor
    {
      get { return "ChangesHistoryAuthor"; }
    }

    public static string ChangesHistoryComment
    {
      get { return "ChangesHistoryComment"; }
    }

    public static string ChangesHistoryDate
    {
      get { return "ChangesHistoryDate"; }
    }

    public static string ChangesHistoryNoRevision
    {
      get { return "ChangesHistoryNoRevision"; }
    }

    public static string ChangesHistoryOperation
    {
      get { return "ChangesHistoryOperation"; }
    }

    public static string ChangesHistoryPath
    {
      get { return "ChangesHistoryPath"; }
    }

    public static string ChangesHistoryRevision
    {
      get { return "ChangesHistoryRevision"; }
    }

    public static string ChangesHistorySourceTargetCaption
    {
      get { return "ChangesHistorySourceTargetCaption"; }
    }

    public static string DepotEmpty
    {
      get { return "DepotEmpty"; }
    }

    public static string ErrorNoLocationEntered
    {
      get { return "ErrorNoLocationEntered"; }
    }

    public static string ErrorNoRepositoryNameEntered
    {
      get { return "ErrorNoRepositoryNameEntered"; }
    }

    public static string ErrorNoValidUrlEntered
    {
      get { return "ErrorNoValidUrlEntered"; }
    }

    public static string ErrorNoVaultRepositoryEntered
    {
      get { return "ErrorNoVaultRepositoryEntered"; }
    }

    public static string ErrorSameName
    {
      get { return "ErrorSameName"; }
    }

    public static string GitNothingToConnectTo
    {
      get { return "GitNothingToConnectTo"; }
    }

    public static string HistoryView_lbSelect_Text
    {
      get { return "HistoryView_lbSelect_Text"; }
    }

    public static string MailMustNotBeEmpty
    {
      get { return "MailMustNotBeEmpty"; }
    }

    public static string MappingNotSelected
    {
      get { return "MappingNotSelected"; }
    }

    public static string ShowLineNumbersCmdTooltip
    {
      get { return "ShowLineNumbersCmdTooltip"; }
    }

    public static string SuccessfullyConnected
    {
      get { return "SuccessfullyConnected"; }
    }

    public static string UserNameEmpty
    {
      get { return "UserNameEmpty"; }
    }

    public static string ViewWhiteSpaceTooltip
    {
      get { return "ViewWhiteSpaceTooltip"; }
    }

    public static string WordWrapCmdTooltip
    {
      get { return "WordWrapCmdTooltip"; }
    }

    public static string WorkspaceAlreadyExists
    {
      get { return "WorkspaceAlreadyExists"; }
    }

    public static string WorkspaceEmptyName
    {
      get { return "WorkspaceEmptyName"; }
    }

    public static string WorkspaceNotSet
    {
      get { return "WorkspaceNotSet"; }
    }
  }
}
