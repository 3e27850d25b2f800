/*
 * Connects the query diagram's field models to the values list of a SELECT statement. Every field
 * it creates has a check box, and a field counts as selected when the values collection references
 * it. The all-columns field is checked, unchecked or indeterminate depending on how many table
 * columns appear there. Checking or unchecking a field yields an undo unit that inserts the field
 * or removes its values pair, and clearing a filter yields one that removes the filter's
 * operation.
 */
namespace SelectStatementFields
{
  using Devart.SytaTor;
  using Devart.SytaTor.LanguageService.StatementExpressions;
  using Devart.SytaTor.QueryBuilder;

  /// <summary>
  /// Represents a field controller that maps checked fields to the values of a statement.
  /// </summary>
  class SelectFieldController : SelectFieldBase
  {
    public SelectFieldController(ProcessorContext context)
      : base(context)
    {
    }

    #region Overrides

    public override void UpdateFieldSelection(object model, ITableSourceInfo tableSource, IFieldModel fieldModel)
    {
      base.UpdateFieldSelection(model, tableSource, fieldModel);

      // When the statement has no values clause, Selected keeps whatever the base call set.
      var values = (ValuesPairCollection)QueryStatementHost.GetOperationManager()[SelectClauseType.Values];
      if (values != null)
      {
        fieldModel.Selected = (null != values.FindReference(model, true));
      }
    }

    public override IFieldModel CreateFieldModel()
    {
      IFieldModel model = base.CreateFieldModel();
      ((DmlFieldModel)model).HasCheck = true;

      return model;
    }

    public override ISelectStatementUndoUnit CreateFieldUndoUnit(IFieldModel model, bool toBeSelected)
    {
      DmlFieldModel fieldModel = (DmlFieldModel)model;

      // Inserting passes the column name validated with view aliases and functions denied, or null
      // for the all-columns field. Unchecking the all-columns field removes the whole values
      // clause.
      if (toBeSelected)
        return new Action<string>(
          ActionType.InsertField,
          null,
          fieldModel.IsMultiField ? null : QueryStatementHost.GetOperationManager().NameConverter.Validate(model.Name, ValidateOptions.None | ValidateOptions.DenyViewAlias | ValidateOptions.DenyFunction),
          string.Empty,
          QueryStatementHost.QueryBuilder);
      else if (fieldModel.IsMultiField)
        return new Action<Expression>(ActionType.RemoveField, QueryStatementHost.GetOperationManager()[SelectClauseType.Values], null, string.Empty, QueryStatementHost.QueryBuilder);
      else
      {
        // A single field removes the values pair that wraps its column. If the column is not
        // listed, null is returned and no undo unit is made.
        Expression exp = FindValuesPair(model);
        if (exp != null)
          return new Action<Expression>(
            ActionType.RemoveField,
            (ValuesPairExpression)exp,
            null,
            string.Empty,
            QueryStatementHost.QueryBuilder);
        else
          return null;
      }
    }

    public override IFieldModel CreateAllColumnsField(SimpleTableModel tableModel, ITableSourceInfo tableSource)
    {
      DmlFieldModel fieldModel = (DmlFieldModel)CreateFieldModel();
      // The name is the AllColumns resource string with its leading '*' characters removed.
      fieldModel.Name = DbStringsRes.AllColumns.TrimStart('*');
      fieldModel.IsMultiField = true;
      
      FillMultiColumnProperties(fieldModel, tableSource);
      return AddFieldModel(fieldModel, tableModel, 0);
    }

    private void FillMultiColumnProperties(DmlFieldModel dmlModel, ITableSourceInfo tableSource)
    {
      bool hasColumnsAsGroup = false;
      bool hasColumnsAsSeparatedFields = false;
      var values = QueryStatementHost.GetOperationManager()[SelectClauseType.Values];

      // For example, with columns A, B and C, where A and B are referenced and C is not, both
      // flags become true and the loop stops early, giving Indeterminate. A null values clause
      // marks every column as separate, which gives Unchecked. An empty column list leaves both
      // flags false, which gives Checked.
      foreach (IDbColumn column in tableSource.Columns)
      {
        if (values == null || values.FindReference(column, true) == null)
          hasColumnsAsSeparatedFields = true;
        else
          hasColumnsAsGroup = true;
        if (hasColumnsAsGroup && hasColumnsAsSeparatedFields)
          break;
      }

      if (hasColumnsAsSeparatedFields == false)
        dmlModel.CheckState = System.Windows.Forms.CheckState.Checked;
      else if (hasColumnsAsGroup == false)
        dmlModel.CheckState = System.Windows.Forms.CheckState.Unchecked;
      else
        dmlModel.CheckState = System.Windows.Forms.CheckState.Indeterminate;
    }

    /// <summary>
    /// Finds the model's column, then returns the parent of its reference in the values list, cast
    /// to ValuesPairExpression. Returns null when there is no values clause or no reference.
    /// </summary>
    internal override Expression FindValuesPair(IFieldModel model)
    {
      ValuesPairCollection values = (ValuesPairCollection)QueryStatementHost.GetOperationManager()[SelectClauseType.Values];

      if (values != null)
      {
        Expression expression = values.FindReference(QueryStatementHost.FindColumn(model), true);

        if (expression != null)
          return (ValuesPairExpression)expression.ParentExpression;
      }

      return null;
    }

    public override ISelectStatementUndoUnit CreateFilterUndoUnit(IFieldModel fieldModel)
    {
      // The filter is extracted for the field's column against the FROM clause, cast to a table
      // source. Its operation becomes the target of the RemoveField action.
      FilterInfo filterInfo = QueryStatementHost.GetOperationManager().ExtractFilter(QueryStatementHost.FindColumn(fieldModel), (ITableSourceInfo)QueryStatementHost.GetOperationManager()[SelectClauseType.From]);
      return new Action<Expression>(
        ActionType.RemoveField,
        filterInfo.Operation,
        null,
        string.Empty,
        QueryStatementHost.QueryBuilder);
    }

    #endregion Overrides
  }
}
