namespace Devart.SytaTor
{
  /// <summary>
  /// The connection list's and the connection's strings (035 DataConnectionService, 054 DataConnection): each answers its own key.
  /// </summary>
  public static partial class CommonServicesSR
  {
    public static string BeginTrans
    {
      get { return "BeginTrans"; }
    }

    public static string BeginTransCmdText
    {
      get { return "BeginTransCmdText"; }
    }

    public static string BeginTransCmdToolTip
    {
      get { return "BeginTransCmdToolTip"; }
    }

    public static string CommitTrans
    {
      get { return "CommitTrans"; }
    }

    public static string CommitTransCmdText
    {
      get { return "CommitTransCmdText"; }
    }

    public static string CommitTransCmdToolTip
    {
      get { return "CommitTransCmdToolTip"; }
    }

    public static string Connected
    {
      get { return "Connected"; }
    }

    public static string Connection
    {
      get { return "Connection"; }
    }

    public static string ConnectionAdded
    {
      get { return "ConnectionAdded"; }
    }

    public static string ConnectionEditorForm_EmptyConnectionString
    {
      get { return "ConnectionEditorForm_EmptyConnectionString"; }
    }

    public static string ConnectionModified
    {
      get { return "ConnectionModified"; }
    }

    public static string ConnectionModifiedRename
    {
      get { return "ConnectionModifiedRename"; }
    }

    public static string ConnectionNameExists
    {
      get { return "ConnectionNameExists"; }
    }

    public static string ConnectionRemoved
    {
      get { return "ConnectionRemoved"; }
    }

    public static string DataConnection_Close
    {
      get { return "DataConnection_Close"; }
    }

    public static string DataConnection_CloseTooltip
    {
      get { return "DataConnection_CloseTooltip"; }
    }

    public static string DataConnection_ConfirmRemove
    {
      get { return "DataConnection_ConfirmRemove"; }
    }

    public static string DataConnection_ConfirmRemoveMultiple
    {
      get { return "DataConnection_ConfirmRemoveMultiple"; }
    }

    public static string DataConnection_ConfirmRemoveNote
    {
      get { return "DataConnection_ConfirmRemoveNote"; }
    }

    public static string DataConnection_ConfirmRemoveNoteMultiple
    {
      get { return "DataConnection_ConfirmRemoveNoteMultiple"; }
    }

    public static string DataConnection_Duplicate
    {
      get { return "DataConnection_Duplicate"; }
    }

    public static string DataConnection_Modify
    {
      get { return "DataConnection_Modify"; }
    }

    public static string DataConnection_Open
    {
      get { return "DataConnection_Open"; }
    }

    public static string DataConnection_OpenTooltip
    {
      get { return "DataConnection_OpenTooltip"; }
    }

    public static string Disconnected
    {
      get { return "Disconnected"; }
    }

    public static string DocumentsService_Connection
    {
      get { return "DocumentsService_Connection"; }
    }

    public static string DocumentsService_DocumentConnection
    {
      get { return "DocumentsService_DocumentConnection"; }
    }

    public static string ExplorerCaption
    {
      get { return "ExplorerCaption"; }
    }

    public static string FreezeView
    {
      get { return "FreezeView"; }
    }

    public static string GroupObjects
    {
      get { return "GroupObjects"; }
    }

    public static string IdeDataConnectionService_NoProviders
    {
      get { return "IdeDataConnectionService_NoProviders"; }
    }

    public static string NewConnectionCmdToolTip
    {
      get { return "NewConnectionCmdToolTip"; }
    }

    public static string NewConnectionNewCmdText
    {
      get { return "NewConnectionNewCmdText"; }
    }

    public static string RollbackTrans
    {
      get { return "RollbackTrans"; }
    }

    public static string RollbackTransCmdText
    {
      get { return "RollbackTransCmdText"; }
    }

    public static string RollbackTransCmdToolTip
    {
      get { return "RollbackTransCmdToolTip"; }
    }

    public static string SuccessfullyConnected
    {
      get { return "SuccessfullyConnected"; }
    }

    public static string UnfreezeView
    {
      get { return "UnfreezeView"; }
    }

    public static string UnknownProvider
    {
      get { return "UnknownProvider"; }
    }

    public static string UnknownProviderName
    {
      get { return "UnknownProviderName"; }
    }

    public static string AskConnectionsDelete
    {
      get { return "AskConnectionsDelete"; }
    }

    public static string SaveModifiedObjects
    {
      get { return "SaveModifiedObjects"; }
    }

    public static string AssignConnectionToProject
    {
      get { return "AssignConnectionToProject"; }
    }
  }
}
