using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Devart.Shell;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>
  /// The model of a SELECT statement that the query builder edits: its select list, FROM list and the
  /// joins between the FROM list's items, WHERE, GROUP BY, HAVING and ORDER BY. A statement held by
  /// another node is a subquery.
  /// </summary>
  public class SelectStatement : StatementBase, ISelectExpression
  {
    public SelectStatement(IDbLanguageService languageService, Expression parent)
    {
      LanguageService = languageService;
      ParentExpression = parent;
      SelectList = Own(new SelectItemCollection());
      FromList = Own(new FromItemCollection());
      JoinList = Own(new ExpressionCollection<JoinItem>());
      GroupList = Own(new GroupItemCollection());
      OrderList = Own(new GroupItemCollection());
    }

    private T Own<T>(T list) where T : Expression
    {
      if (list != null)
        list.ParentExpression = this;
      return list;
    }

    public IDbLanguageService LanguageService { get; private set; }

    public override ExpressionType ExpressionType
    {
      get { return ExpressionType.SelectStatement; }
    }

    public override DesignStatementType StatementType
    {
      get { return DesignStatementType.Select; }
    }

    public SelectItemCollection SelectList { get; private set; }

    public FromItemCollection FromList { get; private set; }

    public ExpressionCollection<JoinItem> JoinList { get; private set; }

    private Expression whereList;
    private Expression havingList;

    /// <summary>The WHERE condition, held by the statement.</summary>
    public Expression WhereList
    {
      get { return whereList; }
      set { whereList = Own(value); }
    }

    public GroupItemCollection GroupList { get; private set; }

    /// <summary>The HAVING condition, held by the statement.</summary>
    public Expression HavingList
    {
      get { return havingList; }
      set { havingList = Own(value); }
    }

    public GroupItemCollection OrderList { get; private set; }

    /// <summary>SELECT DISTINCT.</summary>
    public bool UniqueOption { get; set; }

    public string PreOptions { get; set; }

    public string PostOptions { get; set; }

    /// <summary>Whether the item is the bare "*" (all columns of all tables).</summary>
    public static bool IsGlobalMultiIdentifier(SelectListItem item)
    {
      return item != null && item.Text != null && (item.Text.Trim() == "*" || (item.Text.Length == 0 && item.ExpressionType == ExpressionType.WildcardIdentifier));
    }

    /// <summary>Whether a join of the item's statement joins the item.</summary>
    public static bool InJoin(FromListItem item)
    {
      SelectStatement statement = item.Statement;
      return statement != null && statement.JoinList.Any(j => j.LeftJoinItem == item || j.RightJoinItem == item);
    }

    /// <summary>
    /// The joins in chains, in the order they were added: a join goes into the chain that holds its
    /// left or right item already, else it starts a chain.
    /// </summary>
    public JoinGroups GetJoinGroups()
    {
      JoinGroups groups = new JoinGroups();
      foreach (JoinItem join in JoinList)
      {
        JoinGroup group = groups.FirstOrDefault(g => g.Any(j => j.LeftJoinItem == join.LeftJoinItem || j.RightJoinItem == join.LeftJoinItem
          || j.LeftJoinItem == join.RightJoinItem || j.RightJoinItem == join.RightJoinItem));
        if (group == null)
          groups.Add(group = new JoinGroup());
        group.Add(join);
      }
      return groups;
    }

    /// <summary>The longest alias the server takes (0: no limit).</summary>
    public int MaxAliasLength { get; set; }

    /// <summary>Whether the statement groups its rows (it has a GROUP BY list).</summary>
    public bool Grouped
    {
      get { return GroupList.Count > 0; }
    }

    /// <summary>Whether the select list holds the bare "*".</summary>
    public bool GlobalAsteriskSelected
    {
      get { return SelectList.Any(IsGlobalMultiIdentifier); }
    }

    /// <summary>The GROUP BY (GroupList) or ORDER BY item of the select item; with byReferenceOnly, only one that names the item itself.</summary>
    public GroupListItem FindGroupListItem(SelectListItem select, SelectClauseType clause, bool byReferenceOnly)
    {
      GroupItemCollection list = clause == SelectClauseType.GroupList ? GroupList : OrderList;
      return list.FirstOrDefault(item => byReferenceOnly ? item.Reference == select : FindSelectListItem(item) == select);
    }

    /// <summary>Whether the select list holds a wildcard (*, t.*).</summary>
    public bool AsteriskSelected
    {
      get { return SelectList.Any(item => item.ExpressionType == ExpressionType.AsteriskReference || IsGlobalMultiIdentifier(item)); }
    }

    /// <summary>Whether the statement selects nothing from nothing (no select list and no FROM items).</summary>
    public override Expression this[SelectClauseType clause]
    {
      get
      {
        switch (clause)
        {
          case SelectClauseType.SelectList: return SelectList;
          case SelectClauseType.FromList: return FromList;
          case SelectClauseType.JoinList: return JoinList;
          case SelectClauseType.WhereList: return WhereList;
          case SelectClauseType.GroupList: return GroupList;
          case SelectClauseType.HavingList: return HavingList;
          case SelectClauseType.OrderList: return OrderList;
          default: return null;
        }
      }
    }

    protected override Expression FilterCondition
    {
      get { return WhereList; }
    }

    public override bool IsEmpty
    {
      get { return SelectList.Count == 0 && FromList.Count == 0; }
    }

    /// <summary>
    /// The FROM item whose column the expression names: the item whose links hold the expression or, for a select,
    /// group or function item, the one of the first column inside it; null where none does.
    /// </summary>
    public FromListItem FindFromListItem(Expression expression)
    {
      if (expression == null)
        return null;
      foreach (FromListItem item in FromList)
        if (item.Links.Contains(expression))
          return item;
      foreach (Expression part in expression.GetParts())
      {
        FromListItem item = part == null ? null : FindFromListItem(part);
        if (item != null)
          return item;
      }
      return null;
    }

    /// <summary>The select item that a group or order item names: its reference, else the select item of the same expression or column.</summary>
    public SelectListItem FindSelectListItem(GroupListItem item)
    {
      SelectListItem select = item.Reference as SelectListItem;
      if (select != null && SelectList.Contains(select))
        return select;
      if (item.Expression == null) // a column: the select item of the same column of the same FROM item
        return item.Reference == null ? null : SelectList.FirstOrDefault(s => s.Expression == null && s.Reference == item.Reference && FindFromListItem(s) == FindFromListItem(item));
      return SelectList.FirstOrDefault(s => s.Expression != null && s.Expression.IsEqual(item.Expression));
    }

    public override IEnumerable<Expression> GetParts()
    {
      return new Expression[] { SelectList, FromList, JoinList, WhereList, GroupList, HavingList, OrderList };
    }

    /// <summary>The clause that the statement's own part is.</summary>
    public SelectClauseType GetClauseType(Expression part)
    {
      if (part == SelectList) return SelectClauseType.SelectList;
      if (part == FromList) return SelectClauseType.FromList;
      if (part == JoinList) return SelectClauseType.JoinList;
      if (part == WhereList) return SelectClauseType.WhereList;
      if (part == GroupList) return SelectClauseType.GroupList;
      if (part == HavingList) return SelectClauseType.HavingList;
      if (part == OrderList) return SelectClauseType.OrderList;
      return SelectClauseType.Unknown;
    }

    private bool SameName(string name1, string name2)
    {
      return NameConverter != null ? NameConverter.Compare(name1, name2, false) == 0 : string.Equals(name1, name2, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Refuses an alias that one of the items has already (by the names' rules, or exactly with caseSensitive).</summary>
    public void CheckAlias(string alias, IList<FromListItem> items, bool caseSensitive)
    {
      foreach (FromListItem item in items)
        if (caseSensitive ? item.Alias == alias : SameName(item.Alias, alias))
          throw new MessageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.AliasExists, alias));
    }

    /// <summary>Refuses a select item's alias longer than the server takes.</summary>
    public void CheckSelectAliases()
    {
      foreach (SelectListItem item in SelectList)
        if (MaxAliasLength > 0 && item.Alias != null && item.Alias.Length > MaxAliasLength)
          throw new MessageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.AliasNotAllowed, item.Alias));
    }

    private string UniqueAlias(string name, IEnumerable<string> taken)
    {
      List<string> names = taken.Where(n => !string.IsNullOrEmpty(n)).ToList();
      string alias = name;
      for (int i = 1; names.Any(n => SameName(n, alias)); i++)
      {
        string number = i.ToString(CultureInfo.InvariantCulture);
        alias = (MaxAliasLength > 0 && name.Length + number.Length > MaxAliasLength ? name.Substring(0, MaxAliasLength - number.Length) : name) + number;
      }
      return alias;
    }

    /// <summary>Gives the FROM item an alias of its table's name (a subquery: "t"), with a number where another item has it.</summary>
    public void GenerateFromItemAlias(FromListItem item)
    {
      string name = item.ExpressionType == ExpressionType.GeneralComplex ? "t" : item.GetIdentifier(IdentifierOptions.SkipWildCards);
      item.Alias = UniqueAlias(name, FromList.Where(other => other != item).Select(other => other.Alias));
    }

    /// <summary>Gives the select item an alias "Expr" with a number that no other item's alias (nor, within a subquery, column name) has.</summary>
    public void GenerateColumnAlias(SelectListItem item, bool aliasesOnly)
    {
      IEnumerable<string> taken = SelectList.Where(other => other != item).Select(other => other.Alias);
      if (!aliasesOnly)
        taken = taken.Concat(SelectList.Where(other => other != item && other.ExpressionType == ExpressionType.ColumnReference).Select(other => GetName(other, false)));
      item.Alias = UniqueAlias("Expr", taken.Concat(new[] { "Expr" }));
    }

    /// <summary>Whether the item is more than a name, a wildcard or (unless literals) a literal; with subqueries, a subquery counts.</summary>
    public bool IsComplex(SelectListItem item, SelectClauseType clause, bool literals, bool subqueries)
    {
      switch (item.ExpressionType)
      {
        case ExpressionType.GeneralComplex:
          return subqueries || FindSubQueries(item, 0, null) == 0;
        case ExpressionType.Literal:
          return literals;
        default:
          return false;
      }
    }

    /// <summary>The subqueries within the expression (the enumerator sees each and may stop the search): their count.</summary>
    public static int FindSubQueries(Expression expression, int transitionOffset, SubQueryEnumerator enumerator)
    {
      int count = 0;
      Stack<Expression> pending = new Stack<Expression>(expression.GetParts());
      while (pending.Count > 0)
      {
        Expression part = pending.Pop();
        if (part == null)
          continue;
        SelectStatement subquery = part as SelectStatement;
        if (subquery != null)
        {
          count++;
          if (enumerator != null && enumerator(subquery, transitionOffset))
            break;
        }
        foreach (Expression inner in part.GetParts())
          pending.Push(inner);
      }
      return count;
    }

    /// <summary>The position in the select list that a number of ORDER BY or GROUP BY names (0: no number).</summary>
    public static int GetGliIndex(GroupListItem item)
    {
      int index;
      return int.TryParse(item.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) ? index : 0;
    }

    /// <summary>The item that the handler finds for the expression in the statements around the statement, nearest first.</summary>
    public static Expression FindItemInSuperQueries(SelectStatement statement, Expression expression, SelectClauseType clause, FindItemHandler find)
    {
      for (SelectStatement outer = Outer(statement); outer != null; outer = Outer(outer))
      {
        Expression item = find(outer, expression, clause);
        if (item != null)
          return item;
      }
      return null;
    }

    private static SelectStatement Outer(SelectStatement statement)
    {
      return statement.ParentExpression == null ? null : statement.ParentExpression.Statement;
    }

    /// <summary>The join whose condition holds the expression.</summary>
    public static JoinItem FindJoinByCondition(Expression expression)
    {
      for (Expression e = expression; e != null; e = e.ParentExpression)
        if (e is JoinItem)
          return (JoinItem)e;
      return null;
    }

    /// <summary>The chain of joins that holds the join.</summary>
    public JoinGroup FindFirstJoinGroup(JoinItem join)
    {
      return GetJoinGroups().FirstOrDefault(group => group.Contains(join));
    }

    /// <summary>Puts the new node in the old one's place within the parent (a list, a wrapper, a join, a statement's condition).</summary>
    public static void SwapExpressions(Expression parent, Expression oldExpression, Expression newExpression)
    {
      if (oldExpression == newExpression || parent == null)
        return;
      IExpressionCollection list = parent as IExpressionCollection;
      CompoundExpression compound = parent as CompoundExpression;
      JoinItem join = parent as JoinItem;
      SelectStatement statement = parent as SelectStatement;
      if (list != null)
        list.Replace(oldExpression, newExpression);
      else if (compound != null && compound.Expression == oldExpression)
        compound.Expression = newExpression;
      else if (join != null && join.Condition == oldExpression)
        join.Condition = newExpression;
      else if (statement != null && statement.WhereList == oldExpression)
        statement.WhereList = newExpression;
      else if (statement != null && statement.HavingList == oldExpression)
        statement.HavingList = newExpression;
      else
        return;
      oldExpression.ParentExpression = null;
    }

    /// <summary>
    /// Takes a part out of its condition: out of an AND or OR list (a list left with one operand gives way to it),
    /// or the whole WHERE, HAVING or join condition.
    /// </summary>
    public static void DropPartExpression(Expression part)
    {
      Expression parent = part.ParentExpression;
      MultiOperation operation = parent as MultiOperation;
      if (operation != null)
      {
        int index = operation.IndexOf(part);
        operation.RemoveAt(index);
        if (operation.Operators.Count > 1)
          operation.Operators.RemoveAt(Math.Max(0, index - 1));
        if (operation.Count == 1)
          SwapExpressions(operation.ParentExpression, operation, operation[0]);
      }
      else if (parent != null)
        SwapExpressions(parent, part, null);
      part.ParentExpression = null;
    }

    /// <summary>Adds the part to the condition with AND (OR with useOr): to its list where the condition is one, else a new one of both.</summary>
    public static void InsertExpression(ref Expression condition, Expression part, bool useOr)
    {
      string op = useOr ? "Or" : "And";
      MultiOperation operation = condition as MultiOperation;
      if (condition == null)
        condition = part;
      else if (operation != null && operation.Operators.Count == 1 && operation.Operators[0] == op)
        operation.Add(part);
      else
      {
        operation = new MultiOperation();
        operation.Operators.Add(op);
        operation.Add(condition);
        operation.Add(part);
        condition = operation;
      }
    }

    /// <summary>The FROM item (of this statement or one around it) whose links hold the column.</summary>
    private static FromListItem LinkedItem(Expression column)
    {
      for (SelectStatement statement = column.Statement; statement != null; statement = Outer(statement))
        foreach (FromListItem item in statement.FromList)
          if (item.Links.Contains(column))
            return item;
      return null;
    }

    private static IEnumerable<Expression> Columns(Expression expression)
    {
      if (expression == null || expression is SelectStatement)
        yield break;
      if (expression.ExpressionType == ExpressionType.ColumnReference)
        yield return expression;
      foreach (Expression part in expression.GetParts())
        foreach (Expression column in Columns(part))
          yield return column;
    }

    /// <summary>
    /// Refuses a join condition (once the columns are linked) that names a column of a FROM item of this statement
    /// that is neither side of the join nor an item joined before it in its chain.
    /// </summary>
    public void ValidateJoinCondition(Expression condition, JoinItem join, bool linked)
    {
      if (condition == null || !linked)
        return;
      JoinGroup group = FindFirstJoinGroup(join);
      List<FromListItem> joined = new List<FromListItem>();
      foreach (JoinItem item in group.Take(group.IndexOf(join) + 1))
        joined.AddRange(new[] { item.LeftJoinItem, item.RightJoinItem });
      foreach (Expression column in Columns(condition))
      {
        FromListItem item = LinkedItem(column);
        if (item != null && item.Statement == this && !joined.Contains(item))
          throw new MessageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.InvalidJoinCondition, column.GetIdentifier(IdentifierOptions.None)));
      }
    }

    /// <summary>
    /// Writes each comparison of a join's condition (alone or in its AND list) between a column of the right item
    /// and one of the left item the other way round, so that the left item's column comes first.
    /// </summary>
    public void NormalizeJoinConditions()
    {
      Dictionary<string, string> mirrored = new Dictionary<string, string> { { "Equality", "Equality" }, { "Inequality", "Inequality" },
        { "Less", "Greater" }, { "Greater", "Less" }, { "LessOrEqual", "GreaterOrEqual" }, { "GreaterOrEqual", "LessOrEqual" } };
      foreach (JoinItem join in JoinList)
      {
        MultiOperation condition = join.Condition as MultiOperation;
        if (condition == null)
          continue;
        IEnumerable<Expression> comparisons = condition.Operators.Count == 1 && condition.Operators[0] == "And" ? condition : new Expression[] { condition };
        foreach (MultiOperation comparison in comparisons.OfType<MultiOperation>().ToList())
        {
          string mirror;
          if (comparison.Count != 2 || comparison.Operators.Count != 1 || !mirrored.TryGetValue(comparison.Operators[0], out mirror))
            continue;
          if (LinkedItem(comparison[0]) == join.RightJoinItem && LinkedItem(comparison[1]) == join.LeftJoinItem)
          {
            Expression left = comparison[0], right = comparison[1];
            comparison.Clear();
            comparison.Add(right);
            comparison.Add(left);
            comparison.Operators[0] = mirror;
          }
        }
      }
    }

    /// <summary>The columns of each FROM item by its table (the select editor's column list: each after its item's alias).</summary>
    public Dictionary<ITableSourceInfo, List<ColumnSourceInfo>> GetAvailableColumnsByTables(bool validated)
    {
      var result = new Dictionary<ITableSourceInfo, List<ColumnSourceInfo>>();
      foreach (FromListItem item in FromList)
        result[item.TableInfo] = item.Columns.Cast<object>().Select(column => new ColumnSourceInfo(NameConverter, null, null, null, GetName(column, false), null,
          item.GetIdentifier(IdentifierOptions.MarkAliases | IdentifierOptions.SkipWildCards), ColumnSourceType.Unknown, item.Expression is SelectStatement)).ToList();
      return result;
    }

    /// <summary>The aggregate function call in the expression (COUNT, SUM... of the language's functions); null where it calls none.</summary>
    public FunctionOperation ExtractAggregateFunction(Expression expression)
    {
      FunctionOperation function = expression as FunctionOperation;
      if (function != null && Functions != null && Functions.GetFunctions("Aggregate").Any(f => string.Equals(f.Name, function.Function, StringComparison.OrdinalIgnoreCase)))
        return function;
      foreach (Expression part in expression == null ? Enumerable.Empty<Expression>() : expression.GetParts())
      {
        FunctionOperation found = ExtractAggregateFunction(part);
        if (found != null)
          return found;
      }
      return null;
    }

    /// <summary>Checks a FROM item's new alias: a subquery needs one, and no other item may be known by it (MessageException).</summary>
    public void CheckFromListItem(string alias, FromListItem item, bool isTable)
    {
      if (string.IsNullOrWhiteSpace(alias))
      {
        if (!isTable)
          throw new MessageException("A subquery needs an alias.");
        return;
      }
      FromListItem other = FromList.GetByAlias(alias);
      if (other != null && other != item)
        throw new MessageException(string.Format(CultureInfo.CurrentCulture, "The alias '{0}' is used in the query already.", alias));
    }

    /// <summary>
    /// The columns that a FROM item (all the statement's items with null) gives: its table's, or its subquery's select
    /// items. The two flags of the designer's column lists change nothing here.
    /// </summary>
    public IList<ColumnInfo> GetAvailableColumns(FromListItem fromItem, bool qualified, bool validated)
    {
      List<ColumnInfo> columns = new List<ColumnInfo>();
      foreach (FromListItem item in fromItem == null ? (IEnumerable<FromListItem>)FromList : new[] { fromItem })
      {
        SelectStatement subquery = item.Expression as SelectStatement;
        IDbColumnsContainer table = item.Reference as IDbColumnsContainer;
        if (subquery != null)
          columns.AddRange(subquery.SelectList.Select(column => item.CreateColumnInfo(column)));
        else if (table != null)
          columns.AddRange(table.Columns.Select(column => item.CreateColumnInfo(column)));
      }
      return columns;
    }

    /// <summary>Tells the statement's listeners of the changes of a subquery whose analysis ended within this statement's (once).</summary>
    public void Subscribe(SelectStatement subquery)
    {
      subquery.Changed -= OnSubqueryChanged;
      subquery.Changed += OnSubqueryChanged;
    }

    /// <summary>Tells of a change of the statement made by the action (an undo or redo of it as well).</summary>
    public void OnChanged(Devart.Ole.UndoManager.IOleUndoUnit action)
    {
      OnSubqueryChanged(this, new StatementChangedEventArgs(action));
    }

    private void OnSubqueryChanged(object sender, StatementChangedEventArgs e)
    {
      RaiseChanged(sender, e);
    }

    /// <summary>The select list as a script's select analyzer reads it (016's SelectQueryAnalyzer, a view's columns).</summary>
    public IEnumerable<SelectedItemInfo> GetSelectList()
    {
      return SelectList.Select(item => new SelectedItemInfo { Name = item.Text, Alias = item.Alias, Type = GetItemKind(item.ExpressionType) });
    }

    /// <summary>The FROM list as the analyzer reads it: a table's name, or a subquery as a calculated item.</summary>
    public IEnumerable<SelectedItemInfo> GetFromList()
    {
      return FromList.Select(item => new SelectedItemInfo { Name = item.Text, Alias = item.Alias, Type = GetItemKind(item.ExpressionType) });
    }

    /// <summary>A name, a table's or all columns (t.*, *: their qualifier), a text (a literal), else a calculated item.</summary>
    private static Devart.SytaTor.ExpressionType GetItemKind(ExpressionType type)
    {
      return type == ExpressionType.Reference ? Devart.SytaTor.ExpressionType.ObjectNames : type == ExpressionType.WildcardIdentifier ? Devart.SytaTor.ExpressionType.ObjectColumnNames
        : type == ExpressionType.Expression ? Devart.SytaTor.ExpressionType.Text : Devart.SytaTor.ExpressionType.CalculatedExpression;
    }
  }
}
