using Devart.Diagram;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// What the link transmitter asks of the builder's statement editor (QueryBuilderControl.GetStatementEditor) while a
  /// join line is drawn or moved: one undo step, the join condition of two fields (the open diagram's), and the link's
  /// ends put in the join's order. Built with 004 (its diagram models).
  /// </summary>
  public class LinkStatementEditor
  {
    private readonly QueryBuilderControl queryBuilder;

    public LinkStatementEditor(QueryBuilderControl queryBuilder)
    {
      this.queryBuilder = queryBuilder;
    }

    /// <summary>An UPDATE's tables take no join lines.</summary>
    public bool IsUpdateStatement()
    {
      return queryBuilder.CurrentStatementType == DesignStatementType.Update;
    }

    public void BeginUndo()
    {
      queryBuilder.BeginUndoTask();
    }

    public void EndUndo()
    {
      queryBuilder.EndUndoTask();
    }

    public MultiOperation CreateJoinCondition(SelectFieldModel outField, SelectFieldModel inField)
    {
      return queryBuilder.View.CreateConditionByFields(outField, inField);
    }

    /// <summary>The link's out end is the field of the join's left table: the ends are swapped where the join reads the other way.</summary>
    public void UpdateJoinType(JoinItem join, MultiOperation condition, ref ILinkableModel outModel, ref ILinkableModel inModel)
    {
      SelectFieldModel outField = outModel as SelectFieldModel;
      if (outField == null || join.LeftJoinItem == null)
        return;
      if (((SelectTableModel)outField.Parent.Parent).Identifier != join.LeftJoinItem.GetIdentifier(IdentifierOptions.TableAlias))
      {
        ILinkableModel model = outModel;
        outModel = inModel;
        inModel = model;
      }
    }
  }
}
