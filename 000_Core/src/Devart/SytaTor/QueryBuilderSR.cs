namespace Devart.SytaTor
{
  /// <summary>
  /// The query builder's string resources, by name (its settings option looks its caption and description up
  /// here); each answers its own name.
  /// </summary>
  internal static class QueryBuilderSR
  {
    public static string ActionOrderAscending { get { return "ActionOrderAscending"; } }
    public static string ActionOrderDescending { get { return "ActionOrderDescending"; } }
    public static string ActionSelectField { get { return "ActionSelectField"; } }
    public static string ActionSetJoinType { get { return "ActionSetJoinType"; } }
    public static string ActionUnselectField { get { return "ActionUnselectField"; } }
    public static string AddToOutputCmdText { get { return "AddToOutputCmdText"; } }
    public static string AddToOutputCmdToolTip { get { return "AddToOutputCmdToolTip"; } }
    public static string AllFunctions { get { return "AllFunctions"; } }
    public static string AllTables { get { return "AllTables"; } }
    public static string AskCreateInvalidJoin { get { return "AskCreateInvalidJoin"; } }
    public static string CannotAddSecondTableToInsert { get { return "CannotAddSecondTableToInsert"; } }
    public static string CannotFindObject { get { return "CannotFindObject"; } }
    public static string ChangeTypeCmdText { get { return "ChangeTypeCmdText"; } }
    public static string ChangeTypeCmdTooltip { get { return "ChangeTypeCmdTooltip"; } }
    public static string ChooseTable { get { return "ChooseTable"; } }
    public static string ColumnAliasCannotBeUsedHere { get { return "ColumnAliasCannotBeUsedHere"; } }
    public static string ColumnGroupByHint { get { return "ColumnGroupByHint"; } }
    public static string ColumnIsAmbiguous { get { return "ColumnIsAmbiguous"; } }
    public static string ColumnNameHint { get { return "ColumnNameHint"; } }
    public static string ColumnSortAscHint { get { return "ColumnSortAscHint"; } }
    public static string ColumnSortDescHint { get { return "ColumnSortDescHint"; } }
    public static string MenuPopupSettingsText { get { return "MenuPopupSettingsText"; } }
    public static string CouldNotPaste { get { return "CouldNotPaste"; } }
    public static string CreateSubqueryCmdText { get { return "CreateSubqueryCmdText"; } }
    public static string CreateSubqueryCmdToolTip { get { return "CreateSubqueryCmdToolTip"; } }
    public static string DesignTypeDeleteCmdText { get { return "DesignTypeDeleteCmdText"; } }
    public static string DesignTypeDeleteCmdTooltip { get { return "DesignTypeDeleteCmdTooltip"; } }
    public static string DesignTypeInsertResultsCmdText { get { return "DesignTypeInsertResultsCmdText"; } }
    public static string DesignTypeInsertResultsCmdTooltip { get { return "DesignTypeInsertResultsCmdTooltip"; } }
    public static string DesignTypeInsertValuesCmdText { get { return "DesignTypeInsertValuesCmdText"; } }
    public static string DesignTypeInsertValuesCmdTooltip { get { return "DesignTypeInsertValuesCmdTooltip"; } }
    public static string DesignTypeSelectCmdText { get { return "DesignTypeSelectCmdText"; } }
    public static string DesignTypeSelectCmdTooltip { get { return "DesignTypeSelectCmdTooltip"; } }
    public static string DesignTypeUpdateCmdText { get { return "DesignTypeUpdateCmdText"; } }
    public static string DesignTypeUpdateCmdTooltip { get { return "DesignTypeUpdateCmdTooltip"; } }
    public static string DragFromExplorer { get { return "DragFromExplorer"; } }
    public static string DragFromModalExplorer { get { return "DragFromModalExplorer"; } }
    public static string DualInJoin { get { return "DualInJoin"; } }
    public static string DuplicateColumnName { get { return "DuplicateColumnName"; } }
    public static string EditSubQueryCmdText { get { return "EditSubQueryCmdText"; } }
    public static string EditSubQueryCmdToolTip { get { return "EditSubQueryCmdToolTip"; } }
    public static string EnterColumnName { get { return "EnterColumnName"; } }
    public static string EnterSubquery { get { return "EnterSubquery"; } }
    public static string EnterTableName { get { return "EnterTableName"; } }
    public static string ExecuteSubQueryCmdText { get { return "ExecuteSubQueryCmdText"; } }
    public static string ExecuteSubQueryCmdToolTip { get { return "ExecuteSubQueryCmdToolTip"; } }
    public static string GroupByCmdText { get { return "GroupByCmdText"; } }
    public static string GroupByCmdToolTip { get { return "GroupByCmdToolTip"; } }
    public static string GroupEditorGroupBy { get { return "GroupEditorGroupBy"; } }
    public static string GroupEditorOrderBy { get { return "GroupEditorOrderBy"; } }
    public static string InsertObjectsCmdText { get { return "InsertObjectsCmdText"; } }
    public static string LeftJoinCmdText { get { return "LeftJoinCmdText"; } }
    public static string LeftJoinCmdToolTip { get { return "LeftJoinCmdToolTip"; } }
    public static string NothingToExecute { get { return "NothingToExecute"; } }
    public static string ObjectNumbersLimitMessage { get { return "ObjectNumbersLimitMessage"; } }
    public static string OperandEditorContainerControl_lbFunction_Text { get { return "OperandEditorContainerControl_lbFunction_Text"; } }
    public static string OperandEditorContainerControl_lbTable_Text { get { return "OperandEditorContainerControl_lbTable_Text"; } }
    public static string OptionsCmdText { get { return "OptionsCmdText"; } }
    public static string OptionsCmdToolTip { get { return "OptionsCmdToolTip"; } }
    public static string ParentQueryCmdText { get { return "ParentQueryCmdText"; } }
    public static string ParentQueryCmdToolTip { get { return "ParentQueryCmdToolTip"; } }
    public static string RefreshCmdText { get { return "RefreshCmdText"; } }
    public static string RefreshCmdToolTip { get { return "RefreshCmdToolTip"; } }
    public static string RemoveFilterCmdText { get { return "RemoveFilterCmdText"; } }
    public static string RemoveFilterToolTip { get { return "RemoveFilterToolTip"; } }
    public static string RightJoinCmdText { get { return "RightJoinCmdText"; } }
    public static string RightJoinCmdToolTip { get { return "RightJoinCmdToolTip"; } }
    public static string SelectAllColumnsCmdText { get { return "SelectAllColumnsCmdText"; } }
    public static string SelectAllColumnsCmdToolTip { get { return "SelectAllColumnsCmdToolTip"; } }
    public static string SelectAllRows { get { return "SelectAllRows"; } }
    public static string SelectColumn { get { return "SelectColumn"; } }
    public static string SelectedColumn { get { return "SelectedColumn"; } }
    public static string SelectedColumnAlias { get { return "SelectedColumnAlias"; } }
    public static string ShowTabbedEditorCmdText { get { return "ShowTabbedEditorCmdText"; } }
    public static string ShowTabbedEditorCmdToolTip { get { return "ShowTabbedEditorCmdToolTip"; } }
    public static string StatementExecutedSuccessfully { get { return "StatementExecutedSuccessfully"; } }
    public static string StopRefreshCmdText { get { return "StopRefreshCmdText"; } }
    public static string StopRefreshCmdToolTip { get { return "StopRefreshCmdToolTip"; } }
    public static string SwitchTabbedEditorCmdText { get { return "SwitchTabbedEditorCmdText"; } }
    public static string TableInBracketsLeft { get { return "TableInBracketsLeft"; } }
    public static string TableInBracketsRight { get { return "TableInBracketsRight"; } }
    public static string ToolTipDoubleClickColumn { get { return "ToolTipDoubleClickColumn"; } }
    public static string ToolTipDoubleClickFunction { get { return "ToolTipDoubleClickFunction"; } }
    public static string ToolTipDoubleClickOperator { get { return "ToolTipDoubleClickOperator"; } }
    public static string ToolTipEditSubQuery { get { return "ToolTipEditSubQuery"; } }
    public static string UnSelectAllCmdText { get { return "UnSelectAllCmdText"; } }
    public static string UnSelectAllCmdToolTip { get { return "UnSelectAllCmdToolTip"; } }
    public static string UnknownIdentifier { get { return "UnknownIdentifier"; } }
    public static string UserSettings_QueryBuilderCaption { get { return "UserSettings_QueryBuilderCaption"; } }
    public static string UserSettings_QueryBuilderDescription { get { return "UserSettings_QueryBuilderDescription"; } }
    public static string WrapToInsertCmdText { get { return "WrapToInsertCmdText"; } }
    public static string WrapToInsertCmdToolTop { get { return "WrapToInsertCmdToolTop"; } }
    public static string WrapToSubQueryCmdText { get { return "WrapToSubQueryCmdText"; } }
    public static string WrapToSubQueryCmdToolTip { get { return "WrapToSubQueryCmdToolTip"; } }
  }
}
