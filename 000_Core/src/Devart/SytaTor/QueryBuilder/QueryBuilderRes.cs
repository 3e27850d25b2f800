namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// The query builder's form and editor captions (the designers' resource keys: tab pages, grid columns, the dialog's
  /// buttons), whose resources were not shipped: each answers its own key, the same each time.
  /// </summary>
  internal static class QueryBuilderRes
  {
    /// <summary>The query builder dialog's title and buttons (their words are plain).</summary>
    public static string QueryBuilderForm_btOK_Text { get { return "OK"; } }
    public static string QueryBuilderForm_btCancel_Text { get { return "Cancel"; } }
    public static string QueryBuilderForm_btExecute_Text { get { return "Execute"; } }
    public static string QueryBuilderForm_this_Text { get { return "Query Builder"; } }
    public static string GroupEditor_btAdd_ToolTip { get { return "GroupEditor_btAdd_ToolTip"; } }
    public static string GroupEditor_btMoveDown_ToolTip { get { return "GroupEditor_btMoveDown_ToolTip"; } }
    public static string GroupEditor_btMoveLeft_ToolTip { get { return "GroupEditor_btMoveLeft_ToolTip"; } }
    public static string GroupEditor_btMoveRight_ToolTip { get { return "GroupEditor_btMoveRight_ToolTip"; } }
    public static string GroupEditor_btMoveUp_ToolTip { get { return "GroupEditor_btMoveUp_ToolTip"; } }
    public static string GroupEditor_lbColumns_Text { get { return "GroupEditor_lbColumns_Text"; } }
    public static string GroupEditor_lbExpression_Text { get { return "GroupEditor_lbExpression_Text"; } }
    public static string GroupEditor_lbGrouping_Text { get { return "GroupEditor_lbGrouping_Text"; } }
    public static string InsertEditor_colColumnDefault_ColumnName { get { return "InsertEditor_colColumnDefault_ColumnName"; } }
    public static string InsertEditor_colColumnName_ColumnName { get { return "InsertEditor_colColumnName_ColumnName"; } }
    public static string InsertEditor_colColumnValue_ColumnName { get { return "InsertEditor_colColumnValue_ColumnName"; } }
    public static string InsertResultsEditor_colTargetColumnName_ColumnName { get { return "InsertResultsEditor_colTargetColumnName_ColumnName"; } }
    public static string OperandEditorContainerControl_lbFunction_Text { get { return "OperandEditorContainerControl_lbFunction_Text"; } }
    public static string OperandEditorContainerControl_lbTable_Text { get { return "OperandEditorContainerControl_lbTable_Text"; } }
    public static string SelectionEditor_chkDistinct_Text { get { return "SelectionEditor_chkDistinct_Text"; } }
    public static string SelectionEditor_colAlias_ColumnName { get { return "SelectionEditor_colAlias_ColumnName"; } }
    public static string SelectionEditor_colColumn_ColumnName { get { return "SelectionEditor_colColumn_ColumnName"; } }
    public static string SelectionEditor_colFilterText_ColumnName { get { return "SelectionEditor_colFilterText_ColumnName"; } }
    public static string SelectionEditor_colFunction_ColumnName { get { return "SelectionEditor_colFunction_ColumnName"; } }
    public static string SelectionEditor_colSort_ColumnName { get { return "SelectionEditor_colSort_ColumnName"; } }
    public static string SelectionEditor_colTable_ColumnName { get { return "SelectionEditor_colTable_ColumnName"; } }
    public static string SelectionEditor_toolTip_SetToolTip_btMoveDown { get { return "SelectionEditor_toolTip_SetToolTip_btMoveDown"; } }
    public static string SelectionEditor_toolTip_SetToolTip_btMoveUp { get { return "SelectionEditor_toolTip_SetToolTip_btMoveUp"; } }
    public static string SelectionEditor_toolTip_SetToolTip_btRemove { get { return "SelectionEditor_toolTip_SetToolTip_btRemove"; } }
    public static string SelectionEditor_toolTip_SetToolTip_chkDistinct { get { return "SelectionEditor_toolTip_SetToolTip_chkDistinct"; } }
    public static string TabbedQueryEditor_tpGroupBy_Text { get { return "TabbedQueryEditor_tpGroupBy_Text"; } }
    public static string TabbedQueryEditor_tpHaving_Text { get { return "TabbedQueryEditor_tpHaving_Text"; } }
    public static string TabbedQueryEditor_tpInsertResult_Text { get { return "TabbedQueryEditor_tpInsertResult_Text"; } }
    public static string TabbedQueryEditor_tpInsert_Text { get { return "TabbedQueryEditor_tpInsert_Text"; } }
    public static string TabbedQueryEditor_tpJoins_Text { get { return "TabbedQueryEditor_tpJoins_Text"; } }
    public static string TabbedQueryEditor_tpOrderBy_Text { get { return "TabbedQueryEditor_tpOrderBy_Text"; } }
    public static string TabbedQueryEditor_tpSelection_Text { get { return "TabbedQueryEditor_tpSelection_Text"; } }
    public static string TabbedQueryEditor_tpUpdate_Text { get { return "TabbedQueryEditor_tpUpdate_Text"; } }
    public static string TabbedQueryEditor_tpWhere_Text { get { return "TabbedQueryEditor_tpWhere_Text"; } }
    public static string UpdateEditor_colFilterText_ColumnName { get { return "UpdateEditor_colFilterText_ColumnName"; } }
  }
}
