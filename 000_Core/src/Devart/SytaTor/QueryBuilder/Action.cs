using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Ole.UndoManager;
using Devart.Shell;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// One change of the query builder's statement (no file held it; written from 004's callers, which make it with the
  /// kind of change, the part of the statement it acts on, the value it puts there and the builder): a table added
  /// (a database object or a name, also dropped or pasted on the diagram), a join of two tables on a condition, a column picked or taken out, a criterion added to WHERE,
  /// a grouping, a sort order, a select item's text with its function (the alias kept), the Group By and Order By tabs'
  /// items taken out, swapped and toggled, the HAVING and a join's ON from their trees. Do makes the change on the builder's statement and hands it to the undo manager, whose
  /// undo puts the statement's clauses back as they were (and its redo as they became). The other kinds of 004's
  /// clause editors are not written yet: they raise NotSupportedException.
  /// </summary>
  public class Action<T> : ISelectStatementUndoUnit
  {
    private readonly QueryBuilderControl queryBuilder;
    private readonly string description;
    private SelectStatement statement;
    private ClauseState before, after;

    public Action(ActionType actionType, object target, T value, QueryBuilderControl queryBuilder)
      : this(actionType, target, value, string.Empty, queryBuilder)
    {
    }

    public Action(ActionType actionType, object target, T value, string description, QueryBuilderControl queryBuilder)
    {
      ActionType = actionType;
      Target = target;
      Value = value;
      this.description = description;
      this.queryBuilder = queryBuilder;
    }

    public ActionType ActionType { get; private set; }

    public object Target { get; private set; }

    public T Value { get; private set; }

    public bool IsEmpty { get; private set; }

    public HResult Do(IOleUndoManager undoManager)
    {
      statement = TargetStatement;
      before = new ClauseState(statement);
      try
      {
        IsEmpty = !Apply();
        if (IsEmpty)
          return HResult.False;
      }
      catch
      {
        before.Restore();
        throw;
      }
      after = new ClauseState(statement);
      if (undoManager != null)
        undoManager.Add(this);
      queryBuilder.OnStatementChanged(statement, this);
      return HResult.OK;
    }

    /// <summary>The statement whose clauses the action changes (and its undo puts back): the one shown now.</summary>
    protected virtual SelectStatement TargetStatement
    {
      get { return queryBuilder.CurrentSelectStatement; }
    }

    protected virtual bool Apply()
    {
      switch (ActionType)
      {
        case ActionType.Insert:
        case ActionType.InsertTable:
        case ActionType.AddTable:
        case ActionType.DropTable:
          IDbObject dbObject = Value as IDbObject;
          statement.FromList.Add((FromListItem)Read(SelectClauseType.FromList, dbObject != null ? dbObject.Name : Value as string));
          return true;
        case ActionType.AddJoinWithoutCondition:
          JoinItem join = (JoinItem)Target;
          join.Condition = Value as Expression;
          statement.JoinList.Add(join);
          return true;
        case ActionType.SelectField:
        case ActionType.SetInSelectList:
          statement.SelectList.Add((SelectListItem)Read(SelectClauseType.SelectList, Value as string));
          return true;
        case ActionType.RemoveFromSelectList:
          return statement.SelectList.Remove((SelectListItem)Target);
        case ActionType.ChangeFilter:
        case ActionType.SetFilter:
        case ActionType.AddFilter:
          if (string.IsNullOrEmpty(Value as string))
            return false;
          Expression where = statement.WhereList;
          SelectStatement.InsertExpression(ref where, Read(SelectClauseType.WhereList, Value as string), false);
          statement.WhereList = where;
          return true;
        case ActionType.SetFunction:
          SelectListItem item = (SelectListItem)Read(SelectClauseType.SelectList, Value as string);
          item.Alias = ((SelectListItem)Target).Alias;
          statement.SelectList[statement.SelectList.IndexOf((SelectListItem)Target)] = item;
          return true;
        case ActionType.GroupByField:
        case ActionType.AddGroupBy:
        case ActionType.AddGroupExpression: // the Group By tab's expression, or a column of a table
          statement.GroupList.Add((GroupListItem)Read(SelectClauseType.GroupList, Value as string));
          return true;
        case ActionType.SetOrderType:
        case ActionType.AddToOrder:
          return SetOrder((Expression)Target, (OrderType)(object)Value);
        case ActionType.SetOrder: // the Sort cell of a select item: its column in its FROM item
        case ActionType.AddOrder: // the Order By tab's column moved right
          SelectListItem sorted = (SelectListItem)Target;
          return SetOrder(new Expression(null) { Reference = sorted.Reference, ParentExpression = statement.FindFromListItem(sorted) }, (OrderType)(object)Value);
        case ActionType.AddGroup: // the Group By tab's column moved right: the select item's column in its FROM item
          SelectListItem grouped = (SelectListItem)Target;
          statement.GroupList.Add((GroupListItem)Read(SelectClauseType.GroupList, ColumnText(new Expression(null) { Reference = grouped.Reference, ParentExpression = statement.FindFromListItem(grouped) })));
          return true;
        case ActionType.AddOrderExpression:
          statement.OrderList.Add((GroupListItem)Read(SelectClauseType.OrderList, Value as string));
          return true;
        case ActionType.DeleteGroupItem: // the tabs' move-left button: the item out of its list
          return statement.GroupList.Remove((GroupListItem)Target) || statement.OrderList.Remove((GroupListItem)Target);
        case ActionType.SwapGroups: // the tabs' move up and down: the two items change places
          GroupItemCollection swapped = statement.GroupList.Contains((GroupListItem)Target) ? statement.GroupList : statement.OrderList;
          int first = swapped.IndexOf((GroupListItem)Target), second = swapped.IndexOf((GroupListItem)(object)Value);
          swapped[first] = (GroupListItem)(object)Value;
          swapped[second] = (GroupListItem)Target;
          return true;
        case ActionType.ToggleOrder: // the Order By tab's sort button
          ((GroupListItem)Target).Order = (OrderType)(object)Value;
          return true;
        case ActionType.HavingInsertConditionNode: // the Having tab's tree read as one condition, in place of the HAVING
        case ActionType.HavingPutLogicalElement:
          if (Equals(statement.HavingList, Value))
            return false;
          statement.HavingList = Value as Expression;
          return true;
        case ActionType.SetJoinCondition: // a join's ON tree read as one condition
          ((JoinItem)Target).Condition = Value as Expression;
          return true;
        case ActionType.WhereCondition: // the Where tab's tree read as one condition, in place of the WHERE (null: none)
        case ActionType.AddWhereCondition:
          if (Equals(statement.WhereList, Value))
            return false;
          statement.WhereList = Value as Expression;
          return true;
        default:
          throw new NotSupportedException("The query builder action " + ActionType + " is not written yet");
      }
    }

    private Expression Read(SelectClauseType clause, string text)
    {
      return queryBuilder.Analyzer.Analyze(statement, clause, text, null);
    }

    // The column that the target names: its reference and its FROM item, as the diagram's field hands them.
    private bool SetOrder(Expression target, OrderType order)
    {
      GroupListItem item = statement.OrderList.FirstOrDefault(o => Reference(o) != null && Reference(o) == target.Reference);
      if (order == OrderType.None)
      {
        if (item == null)
          return false;
        statement.OrderList.Remove(item);
        return true;
      }
      if (item == null)
      {
        item = (GroupListItem)Read(SelectClauseType.OrderList, ColumnText(target));
        statement.OrderList.Add(item);
      }
      item.Order = order;
      return true;
    }

    // The column's text as the statement names it: its FROM item's name or alias, a dot and the column.
    private string ColumnText(Expression target)
    {
      FromListItem from = (FromListItem)target.ParentExpression;
      string column = statement.NameConverter.Validate(((IDbObject)target.Reference).Name, ValidateOptions.QuoteIfNeeded);
      return from.GetIdentifier(IdentifierOptions.MarkAliases | IdentifierOptions.OmitQuotation) + "." + column;
    }

    private static object Reference(Expression expression)
    {
      CompoundExpression compound = expression as CompoundExpression;
      return expression.Reference ?? (compound != null && compound.Expression != null ? compound.Expression.Reference : null);
    }

    // Undo: the clauses as they were; the redo it leaves puts them back as the action made them.
    void IOleUndoUnit.Do(IOleUndoManager undoManager)
    {
      before.Restore();
      if (undoManager != null)
        undoManager.Add(new Redo(this));
      queryBuilder.OnStatementChanged(statement, this);
    }

    public int GetDescription(out string pBstr)
    {
      pBstr = string.IsNullOrEmpty(description) ? ActionType.ToString() : description;
      return 0;
    }

    public void GetUnitType(out Guid pClsid, out int plID)
    {
      pClsid = Guid.Empty;
      plID = (int)ActionType;
    }

    public void OnNextAdd()
    {
    }

    private class Redo : IOleUndoUnit
    {
      private readonly Action<T> action;

      public Redo(Action<T> action)
      {
        this.action = action;
      }

      public void Do(IOleUndoManager undoManager)
      {
        action.after.Restore();
        if (undoManager != null)
          undoManager.Add(action);
        action.queryBuilder.OnStatementChanged(action.statement, action);
      }

      public int GetDescription(out string pBstr)
      {
        return action.GetDescription(out pBstr);
      }

      public void GetUnitType(out Guid pClsid, out int plID)
      {
        action.GetUnitType(out pClsid, out plID);
      }

      public void OnNextAdd()
      {
      }
    }

    // The items of a statement's clauses at one moment (with the sort order of each ORDER BY item).
    private class ClauseState
    {
      private readonly SelectStatement statement;
      private readonly SelectListItem[] select;
      private readonly FromListItem[] from;
      private readonly JoinItem[] joins;
      private readonly Expression[] conditions;
      private readonly Expression where, having;
      private readonly GroupListItem[] groups, orders;
      private readonly OrderType[] orderTypes;

      public ClauseState(SelectStatement statement)
      {
        this.statement = statement;
        select = statement.SelectList.ToArray();
        from = statement.FromList.ToArray();
        joins = statement.JoinList.ToArray();
        conditions = joins.Select(j => j.Condition).ToArray();
        where = statement.WhereList;
        having = statement.HavingList;
        groups = statement.GroupList.ToArray();
        orders = statement.OrderList.ToArray();
        orderTypes = orders.Select(o => o.Order).ToArray();
      }

      public void Restore()
      {
        Refill(statement.SelectList, select);
        Refill(statement.FromList, from);
        Refill(statement.JoinList, joins);
        for (int i = 0; i < joins.Length; i++)
          joins[i].Condition = conditions[i];
        statement.WhereList = where;
        statement.HavingList = having;
        Refill(statement.GroupList, groups);
        Refill(statement.OrderList, orders);
        for (int i = 0; i < orders.Length; i++)
          orders[i].Order = orderTypes[i];
      }

      private static void Refill<TItem>(IList<TItem> list, TItem[] items)
      {
        list.Clear();
        foreach (TItem item in items)
          list.Add(item);
      }
    }
  }
}
