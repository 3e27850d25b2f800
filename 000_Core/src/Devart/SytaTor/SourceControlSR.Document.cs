namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of 020's source control document (its activity view, top panel, progress output and TFS work item
  /// picker) that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static partial class SourceControlSR
  {
    public static string ActivityViewCaption
    {
      get { return "ActivityViewCaption"; }
    }

    public static string ConflictsTitle
    {
      get { return "ConflictsTitle"; }
    }

    public static string Dedicated
    {
      get { return "Dedicated"; }
    }

    public static string EnterCommentString
    {
      get { return "EnterCommentString"; }
    }

    public static string LocalChangesTitle
    {
      get { return "LocalChangesTitle"; }
    }

    public static string NoObjectsMarkedForCommit
    {
      get { return "NoObjectsMarkedForCommit"; }
    }

    public static string NoObjectsMarkedForConflict
    {
      get { return "NoObjectsMarkedForConflict"; }
    }

    public static string NoObjectsMarkedForGetLatest
    {
      get { return "NoObjectsMarkedForGetLatest"; }
    }

    public static string NoObjectsMarkedForUndo
    {
      get { return "NoObjectsMarkedForUndo"; }
    }

    public static string PleaseEnterComment
    {
      get { return "PleaseEnterComment"; }
    }

    public static string RemoteChangesTitle
    {
      get { return "RemoteChangesTitle"; }
    }

    public static string Shared
    {
      get { return "Shared"; }
    }

    public static string SourceControlCanceled
    {
      get { return "SourceControlCanceled"; }
    }

    public static string SourceControlDone
    {
      get { return "SourceControlDone"; }
    }

    public static string SourceControlFailed
    {
      get { return "SourceControlFailed"; }
    }

    public static string SourceControlOutput
    {
      get { return "SourceControlOutput"; }
    }

    public static string SourceControlStarted
    {
      get { return "SourceControlStarted"; }
    }

    public static string SourceControlUndoWarning
    {
      get { return "SourceControlUndoWarning"; }
    }

    public static string TfsAssociateTaskControl_ColumnAssociationGridColumnName
    {
      get { return "TfsAssociateTaskControl_ColumnAssociationGridColumnName"; }
    }

    public static string TfsAssociateTaskControl_ColumnProjectGridColumnName
    {
      get { return "TfsAssociateTaskControl_ColumnProjectGridColumnName"; }
    }

    public static string TfsAssociateTaskControl_ColumnQueryGridColumnName
    {
      get { return "TfsAssociateTaskControl_ColumnQueryGridColumnName"; }
    }

    public static string TfsAssociateTaskControl_ColumnTaskGridColumnName
    {
      get { return "TfsAssociateTaskControl_ColumnTaskGridColumnName"; }
    }

    public static string TfsAssociateTaskControl_DeleteRowMenuItem_Caption
    {
      get { return "TfsAssociateTaskControl_DeleteRowMenuItem_Caption"; }
    }

    public static string TopPanelToolTipConnectionName
    {
      get { return "TopPanelToolTipConnectionName"; }
    }

    public static string TopPanelToolTipDevelopmentModel
    {
      get { return "TopPanelToolTipDevelopmentModel"; }
    }

    public static string TopPanelToolTipRepositoryName
    {
      get { return "TopPanelToolTipRepositoryName"; }
    }

    public static string TopPanelToolTipTitle
    {
      get { return "TopPanelToolTipTitle"; }
    }

    public static string TopPanelToolTipVcFolder
    {
      get { return "TopPanelToolTipVcFolder"; }
    }

    public static string TopPanelToolTipVcType
    {
      get { return "TopPanelToolTipVcType"; }
    }

    public static string WarningOperationCanCauseLossOfData
    {
      get { return "WarningOperationCanCauseLossOfData"; }
    }
  }
}
