using System;
using System.Drawing;
using DevExpress.Data.Filtering;
using DevExpress.LegacyFiltering;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
  using ClauseType = DevExpress.LegacyFiltering.ClauseType;

  /// <summary>
  /// The condition tree editor of the query builder (WHERE, HAVING and a join's ON), on the legacy filter control: the
  /// tree is built from the statement's condition, and edits go to the statement as the builder's actions. No file held
  /// it; written from what WhereEditorControl and JoinEditorControl override and call and what the criteria captions
  /// read. Built with 004.
  /// </summary>
  public class CriteriaEditorControl : FilterControl
  {
    protected QueryBuilderControl queryBuilder;
    protected CriteriaItem lastCriteriaItemModified;
    private FocusChangeInfo focusChangeInfo;
    private int updateCount;

    public CriteriaEditorControl(QueryBuilderControl queryBuilder)
    {
      this.queryBuilder = queryBuilder;
      RepositoryCollection = new CriteriaRepositoryCollection();
    }

    public event EventHandler OperandEditActivated;

    public event EventHandler OperandEditClosed;

    public QueryBuilderControl QueryBuilder
    {
      get { return queryBuilder; }
    }

    /// <summary>The statement whose condition is edited: the builder's current one.</summary>
    public virtual StatementBase Statement
    {
      get { return queryBuilder == null ? null : queryBuilder.CurrentStatement; }
    }

    /// <summary>The clause of the statement that the tree shows.</summary>
    protected virtual SelectClauseType SelectClauseType
    {
      get { return SelectClauseType.WhereList; }
    }

    public CriteriaRepositoryCollection RepositoryCollection { get; private set; }

    /// <summary>The group kinds offered for a group: the plain ones and Xor.</summary>
    public GroupType[] GroupValues
    {
      get
      {
        string[] names = { "And", "Or", "NotAnd", "NotOr", "Xor" };
        return Array.ConvertAll(names, name => (GroupType)CriteriaGroupType.Create(name, this));
      }
    }

    /// <summary>The operand editor open now (null: none).</summary>
    public BaseEdit ActiveEditor { get; protected set; }

    /// <summary>Set while an operand's value is refused, so that the builder keeps the page open.</summary>
    public bool SuppressApplyChanges { get; set; }

    public FocusChangeInfo FocusChangeInfo
    {
      get { return focusChangeInfo; }
    }

    public Point ScrollBarValues { get; set; }

    protected override FilterControlViewInfo CreateFilterViewInfo()
    {
      return new CriteriaEditorControlViewInfo(this);
    }

    protected override GroupNode CreateGroupNode(GroupNode currentNode)
    {
      return new CriteriaGroupNode();
    }

    /// <summary>The editor of a clause's values; a HAVING clause with no column of its own takes the select list's aggregates.</summary>
    public override RepositoryItem GetRepositoryItem(Node currentNode)
    {
      var clause = currentNode as ClauseNode;
      if (SelectClauseType == SelectClauseType.HavingList && RepositoryCollection.Aggregates != null
          && (clause == null || FilterColumns[clause.FirstOperand] == null))
        return RepositoryCollection.Aggregates;
      return base.GetRepositoryItem(currentNode);
    }

    public new void BeginUpdate()
    {
      updateCount++;
    }

    public new void EndUpdate()
    {
      if (updateCount > 0 && --updateCount == 0)
        RefreshTree();
    }

    /// <summary>Builds the tree anew from the statement (a derived editor adds the clause's condition).</summary>
    public virtual void SynchronizeWithControls()
    {
      SourceControl = CreateColumnsSource();
      BuildTreeFromCondition();
    }

    /// <summary>The columns a condition can name (the source of the editor's columns): each FROM item's, as the statement names them (alias.column).</summary>
    private System.Data.DataTable CreateColumnsSource()
    {
      var source = new System.Data.DataTable();
      var select = Statement as SelectStatement;
      if (select != null)
        foreach (FromListItem item in select.FromList)
          foreach (object column in item.Columns)
          {
            string name = item.GetIdentifier(IdentifierOptions.MarkAliases) + "." + select.GetName(column, false);
            if (!source.Columns.Contains(name))
              source.Columns.Add(name, typeof(string));
          }
      return source;
    }

    public virtual void Clear()
    {
      RootNode.SubNodes.Clear();
      ((CriteriaGroupNode)RootNode).Tag = null;
      FocusInfo = new FilterControlFocusInfo(RootNode, 0);
      RefreshTree();
    }

    /// <summary>Empties the tree; a derived editor then adds its clause's condition.</summary>
    protected virtual void BuildTreeFromCondition()
    {
      RootNode.SubNodes.Clear();
      RootNode.NodeType = CriteriaGroupType.Create("And", this);
    }

    /// <summary>
    /// Adds the condition to the group (the root where null): an AND or OR list as a group of its parts (the root takes
    /// the list's kind itself), a NOT of anything but LIKE or IN as a NotAnd or NotOr group, anything else as a clause of
    /// its operator and operands.
    /// </summary>
    protected virtual void BuildTreeFromCondition(CriteriaGroupNode parent, Expression condition)
    {
      if (condition == null)
        return;
      CriteriaGroupNode group = parent ?? (CriteriaGroupNode)RootNode;
      var not = condition as UnaryOperation;
      not = not != null && not.Operator == "Not" ? not : null;
      var operation = (not != null ? not.Operand : condition) as MultiOperation;
      string kind = operation != null && operation.Operators.Count == 1 ? operation.Operators[0] : null;
      bool list = kind == "And" || kind == "Or";
      if (list || (not != null && kind != "Like" && kind != "In"))
      {
        CriteriaGroupNode target = group;
        if (parent != null)
        {
          target = (CriteriaGroupNode)CreateGroupNode(group);
          target.SetOwner(this, group);
          group.SubNodes.Add(target);
        }
        target.NodeType = CriteriaGroupType.Create((not != null ? "Not" : "") + (kind == "Or" ? "Or" : "And"), this);
        target.Tag = condition;
        foreach (Expression part in list ? (System.Collections.Generic.IEnumerable<Expression>)operation : new[] { not.Operand })
          BuildTreeFromCondition(target, part);
        return;
      }
      var clause = (Node)NodesFactory.Create(GetClauseType(kind, not != null, operation), new OperandProperty(OperandText(kind != null ? operation[0] : condition)),
        OtherOperands(kind != null ? operation : null));
      clause.SetOwner(this, group);
      group.SubNodes.Add(clause);
      var criteriaNode = clause as ICriteriaNode;
      if (criteriaNode != null)
        criteriaNode.Tag = condition;
    }

    // The clause kind, named as the statement's operators name it: the comparison's operator, IN as AnyOf (NOT IN:
    // NoneOf), NOT LIKE as NotLike, IS [NOT] NULL as IsNull/IsNotNull; None for a condition of no one operator.
    private ClauseType GetClauseType(string kind, bool negated, MultiOperation operation)
    {
      if (kind == "Is")
        kind = OperandText(operation[1]).Trim().StartsWith("NOT", StringComparison.OrdinalIgnoreCase) ? "IsNotNull" : "IsNull";
      else if (kind == "In")
        kind = negated ? "NoneOf" : "AnyOf";
      else if (negated)
        kind = "NotLike";
      return new CriteriaClauseType(kind ?? "None");
    }

    // The operands after the first: each value of an IN list; none of IS NULL.
    private CriteriaOperator[] OtherOperands(MultiOperation operation)
    {
      var operands = new System.Collections.Generic.List<CriteriaOperator>();
      for (int i = 1; operation != null && operation.Operators[0] != "Is" && i < operation.Count; i++)
      {
        var values = operation.Operators[0] == "In" ? operation[i] as ExpressionCollection<Expression> : null;
        foreach (Expression operand in values ?? (System.Collections.Generic.IEnumerable<Expression>)new[] { operation[i] })
          operands.Add(new OperandValue(OperandText(operand)));
      }
      return operands.ToArray();
    }

    private string OperandText(Expression expression)
    {
      if (expression == null)
        return string.Empty;
      return queryBuilder != null && queryBuilder.SqlGenerator != null ? queryBuilder.SqlGenerator.Generate(expression, false) : expression.Text;
    }

    /// <summary>Gives every node this owner again and draws the tree anew (after nodes were added or removed).</summary>
    protected void RefreshTreeAfterNodeChange()
    {
      if (updateCount == 0)
        RefreshTree();
    }

    /// <summary>The node at the line (counted from the root, 0, down the shown tree), or null past the last.</summary>
    protected Node GetFocusedNodeByLine(int line, Node root)
    {
      int current = 0;
      return FindByLine(root, line, ref current);
    }

    private static Node FindByLine(Node node, int line, ref int current)
    {
      if (current++ == line)
        return node;
      var group = node as GroupNode;
      if (group == null || (group is CriteriaGroupNode && ((CriteriaGroupNode)group).IsCollapsed))
        return null;
      foreach (INode child in group.SubNodes)
      {
        Node found = FindByLine((Node)child, line, ref current);
        if (found != null)
          return found;
      }
      return null;
    }

    /// <summary>Remembers the node's line and the element, so that the rebuilt tree gives them the focus again.</summary>
    protected void RememberFocusChangeInfo(Node node, int elementIndex)
    {
      focusChangeInfo.Line = LineOf(RootNode, node);
      focusChangeInfo.ElementIndex = elementIndex;
      focusChangeInfo.Update = focusChangeInfo.Line >= 0;
    }

    private static int LineOf(Node root, Node node)
    {
      int current = 0;
      return CountTo(root, node, ref current) ? current : -1;
    }

    private static bool CountTo(Node current, Node node, ref int line)
    {
      if (current == node)
        return true;
      line++;
      var group = current as GroupNode;
      if (group == null || (group is CriteriaGroupNode && ((CriteriaGroupNode)group).IsCollapsed))
        return false;
      foreach (INode child in group.SubNodes)
        if (CountTo((Node)child, node, ref line))
          return true;
      return false;
    }

    /// <summary>Keeps a scroll position within the tree's height.</summary>
    protected void CorrectScrollValue(int oldValue, int newValue)
    {
      int height = RootNode != null && RootNode.ViewInfo != null ? RootNode.ViewInfo.Height : 0;
      ScrollBarValues = new Point(ScrollBarValues.X, Math.Max(0, Math.Min(newValue, Math.Max(0, height - ClientSize.Height))));
    }

    /// <summary>A new column collection for the editor's source (the base one reads the source's columns).</summary>
    protected virtual FilterColumnCollection CreateNewFilterColumnCollection()
    {
      return new DataColumnInfoFilterColumnCollection(SourceControl);
    }

    /// <summary>Adds an operand to the focused clause.</summary>
    protected virtual void AddElementCollection()
    {
      var clause = FocusInfo == null ? null : FocusInfo.Node as ClauseNode;
      if (clause == null)
        return;
      clause.AdditionalOperands.Add(new OperandValue());
      OnFilterChanged(FilterChangedAction.ValueChanged, clause);
    }

    /// <summary>Whether a new condition can be added under the group: a new one starts on a column, so there must be one.</summary>
    public virtual bool ValidateNodeAdding(Node node)
    {
      return node != null && FilterColumns.Count > 0;
    }

    /// <summary>The additional operand whose caption element has the index (-1: none), as GetAdditionalOperandFocusIndex places them.</summary>
    public int GetAdditionalOperandIndexByElementIndex(CriteriaClauseNode node, int elementIndex)
    {
      for (int i = 0; i < node.AdditionalOperands.Count; i++)
        if (node.GetAdditionalOperandFocusIndex(i) == elementIndex)
          return i;
      return -1;
    }

    /// <summary>Takes the right operand's value from the editor open on the node.</summary>
    protected virtual void GetNodeInfoFromRightEditor(Node currentNode)
    {
      var clause = currentNode as ClauseNode;
      if (clause == null || ActiveEditor == null || FocusInfo == null)
        return;
      int index = FocusInfo.ElementIndex - clause.BaseElementsNumber;
      if (index >= 0 && index < clause.AdditionalOperands.Count)
        clause.AdditionalOperands[index] = new OperandValue(ActiveEditor.EditValue);
    }

    /// <summary>Does the action on the statement and builds the tree again from it; a refused action keeps the page open.</summary>
    protected void DoAction(ISelectStatementUndoUnit action, CriteriaGroupNode node)
    {
      SuppressApplyChanges = true;
      queryBuilder.DoAction(action);
      SuppressApplyChanges = false;
      BuildTreeFromCondition();
    }

    /// <summary>The action that puts a condition into its parent's list (partial: as a logical element of a list being built).</summary>
    protected virtual Action<Expression> MakeInsertConditionAction(Expression parentExpression, Expression insertingExpression, CriteriaGroupNode groupNode, bool partial)
    {
      return new Action<Expression>(partial ? ActionType.AddWhereCondition : ActionType.WhereCondition, parentExpression, insertingExpression, queryBuilder);
    }

    /// <summary>Opens a text editor over the clicked value of the clause; Enter or leaving it takes the value, Escape drops it.</summary>
    protected override void ShowValueEditor(ClauseNode clause, Rectangle bounds)
    {
      CloseValueEditor(false);
      int index = FocusInfo.ElementIndex - clause.BaseElementsNumber;
      var operand = index >= 0 && index < clause.AdditionalOperands.Count ? clause.AdditionalOperands[index] as OperandValue : null;
      var editor = new TextEdit { Bounds = new Rectangle(bounds.X, bounds.Y - 2, Math.Max(bounds.Width, 120), bounds.Height + 4) };
      editor.EditValue = ReferenceEquals(operand, null) ? null : operand.Value;
      editor.KeyDown += (s, e) => { if (e.KeyCode == System.Windows.Forms.Keys.Enter || e.KeyCode == System.Windows.Forms.Keys.Escape) CloseValueEditor(e.KeyCode == System.Windows.Forms.Keys.Enter); };
      editor.Leave += (s, e) => CloseValueEditor(true);
      ActiveEditor = editor;
      Controls.Add(editor);
      editor.Focus();
      OnOperandEditActivated(EventArgs.Empty);
    }

    /// <summary>Closes the value editor; applied, its value goes to the clause (GetNodeInfoFromRightEditor) and the tree to the statement.</summary>
    public void CloseValueEditor(bool apply)
    {
      BaseEdit editor = ActiveEditor;
      if (editor == null)
        return;
      Node node = FocusInfo == null ? null : FocusInfo.Node;
      if (apply)
        GetNodeInfoFromRightEditor(node);
      OnOperandEditClosed(EventArgs.Empty);
      Controls.Remove(editor);
      editor.Dispose();
      if (apply)
        OnFilterChanged(FilterChangedAction.ValueChanged, node);
    }

    /// <summary>
    /// A value, operation or group kind changed, or a node was removed: the tree (on the join editor, the changed node's
    /// join), read as one condition, goes to the statement through MakeInsertConditionAction; a clause not filled in yet
    /// changes nothing.
    /// </summary>
    protected override void OnFilterChanged(FilterChangedAction action, Node node)
    {
      base.OnFilterChanged(action, node);
      var select = Statement as SelectStatement;
      var group = SelectClauseType == SelectClauseType.JoinList ? null : (CriteriaGroupNode)RootNode;
      for (Node at = node; group == null && at != null; at = (Node)at.ParentNode)
        if (at is JoinGroupNode && ((JoinGroupNode)at).Tag is JoinItem)
          group = (JoinGroupNode)at;
      if (select == null || group == null || action == FilterChangedAction.AddConditionNode || action == FilterChangedAction.AddGroupNode
          || (node is ClauseNode && ClauseText((ClauseNode)node) == null))
        return;
      string text = ConditionText(group);
      Expression condition = string.IsNullOrEmpty(text) ? null : queryBuilder.Analyzer.Analyze(select, SelectClauseType, text, null);
      DoAction(MakeInsertConditionAction(group == RootNode ? select[SelectClauseType] : group.Tag, condition, group, false), group);
    }

    // The group's clauses with a value, joined by its kind (Or, NotOr: OR, else AND; a Not kind in NOT ( )); a clause with
    // an empty value is left out. A join's conditions are joined by AND.
    private string ConditionText(GroupNode group)
    {
      var parts = new System.Collections.Generic.List<string>();
      foreach (INode sub in group.SubNodes)
      {
        var subGroup = sub as GroupNode;
        string part = subGroup != null ? ConditionText(subGroup) : ClauseText(sub as ClauseNode);
        if (!string.IsNullOrEmpty(part))
          parts.Add(subGroup != null && parts.Count + group.SubNodes.Count > 1 ? "(" + part + ")" : part);
      }
      string kind = group is JoinGroupNode || group.NodeType == null ? "And" : group.NodeType.ToString();
      string text = string.Join(kind.EndsWith("Or", StringComparison.Ordinal) ? " OR " : " AND ", parts);
      return kind.StartsWith("Not", StringComparison.Ordinal) && parts.Count > 0 ? "NOT (" + text + ")" : text;
    }

    // The clause as SQL, its operator's text from the statement's operators: IN and BETWEEN with their lists, a LIKE
    // pattern for contains, begins and ends with; a clause of no operands (IS NULL, or a condition the tree does not
    // part) as its first operand and operator; null while a value is empty.
    private string ClauseText(ClauseNode clause)
    {
      if (clause == null || ReferenceEquals(clause.FirstOperand, null))
        return null;
      string column = clause.FirstOperand.PropertyName, operation = clause.Operation.ToString();
      var values = new System.Collections.Generic.List<string>();
      int pattern = Array.IndexOf(new[] { "BeginsWith", "EndsWith", "Contains", "DoesNotContain" }, operation);
      foreach (CriteriaOperator operand in clause.AdditionalOperands)
      {
        var value = operand as OperandValue;
        string text = ReferenceEquals(value, null) ? null : Convert.ToString(value.Value);
        if (string.IsNullOrEmpty(text))
          return null;
        values.Add(pattern < 0 ? ValueText(text) : "'" + (pattern == 0 ? "" : "%") + text.Trim('\'').Replace("'", "''") + (pattern == 1 ? "" : "%") + "'");
      }
      string sql = pattern < 0 ? Statement.Operators.ConstToString(operation) : pattern == 3 ? "NOT LIKE" : "LIKE";
      if (values.Count == 0)
        return (column + " " + sql).Trim();
      if (operation == "Between" || operation == "NotBetween")
        return values.Count == 2 ? column + " " + sql + " " + values[0] + " AND " + values[1] : null;
      if (operation == "AnyOf" || operation == "NoneOf")
        return column + " " + sql + " (" + string.Join(", ", values) + ")";
      return values.Count == 1 ? column + " " + sql + " " + values[0] : null;
    }

    // A value as SQL: a number, a quoted text or a column of the editor stays as it is (the tree shows the statement's
    // operands so); other text is quoted.
    private string ValueText(string text)
    {
      decimal number;
      if (text.StartsWith("'") || FilterColumns[text] != null
          || decimal.TryParse(text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out number))
        return text;
      return "'" + text.Replace("'", "''") + "'";
    }

    protected virtual void OnOperandEditActivated(EventArgs e)
    {
      OperandEditActivated?.Invoke(this, e);
    }

    protected virtual void OnOperandEditClosed(EventArgs e)
    {
      ActiveEditor = null;
      OperandEditClosed?.Invoke(this, e);
    }
  }
}
