/*
 * Compiles one SqlUpdate into executors when the command is constructed, and runs them in Execute.
 * Initialize validates the statement and converts literal constants in place. It then builds
 * either a preview SELECT or a rewritten UPDATE in which every value is a parameter, plus an
 * optional key SELECT and an optional RETURNING SELECT. The key SELECT, when present, runs first.
 * Its rows feed the update executor, so expression values are computed by the SELECT rather than
 * sent as SQL. ownParameters is created during building and holds the values of literal constants.
 * ReturningUpdateBuilder is a helper for derived commands that reread the updated rows by key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data
{
  /// <summary>
  /// All planning happens in the constructor. Execute only runs the executors that were stored and
  /// combines their results.
  /// </summary>
  internal abstract class SqlUpdateCommandBase<THost, TStatement> : am<THost, SqlUpdate> where THost : bc
  {
    /// <summary>
    /// Captures the parameter names used in the WHERE clause when it is constructed, and builds the
    /// DataResult that reports the updated rows or their count.
    /// </summary>
    protected abstract class ReturningUpdateBuilder : a4<THost, TStatement, SqlUpdate>
    {
      private string[] keyNames;
      private bool isSingleRowWhere;

      public ReturningUpdateBuilder(THost host, SqlUpdate statement)
        : base(host, statement)
      {
        // GetWhereKeyNames is virtual and is called here. An override therefore runs before the
        // body of any derived constructor and cannot rely on fields that constructor sets.
        this.KeyNames = this.GetWhereKeyNames(statement.Where);
      }

      protected string[] KeyNames
      {
        get { return this.keyNames; }
        private set { this.keyNames = value; }
      }

      protected bool HasKeyColumns
      {
        get { return !(this.e() == null); }
      }

      protected bool IsSingleRowWhere
      {
        get { return this.isSingleRowWhere; }
        private set { this.isSingleRowWhere = value; }
      }

      /// <summary>
      /// With key columns there are three cases. If every RETURNING column is a key, the keys
      /// themselves are the rows (av). If there are keys, the rows are selected again with
      /// BuildKeyWhere. With zero keys only a count is returned. Without key columns only the count
      /// is returned. Example: keys [5, 7] with a non-key RETURNING column means the rows are
      /// selected again with IN (5, 7), and the count is 2.
      /// </summary>
      protected virtual DataResult CreateResult<T>(T[] keys)
      {
        if (this.HasKeyColumns)
        {
          if (this.IsSingleRowWhere)
            return new av<T>(this.e(), keys.Length, keys);

          if (keys.Length > 0)
            return new cu(this.g().@if(this.BuildKeyWhere(keys), true).Execute(null, CommandBehavior.a), keys.Length);

          return new CountResult(keys.Length, this.e());
        }

        return new CountResult(keys.Length);
      }

      /// <summary>
      /// Works on a clone of eiu.Returning and replaces its WHERE clause. It filters on the first
      /// Primary field, and First throws if no field is Primary. One key produces an equality test
      /// and several produce an IN list. CreateResult calls this only when there is at least one
      /// key.
      /// </summary>
      protected virtual SqlSelect BuildKeyWhere<T>(T[] keys)
      {
        KeyConstantFactory<T> factory = new KeyConstantFactory<T>();
        SqlSelect select = (SqlSelect) this.eiu.Returning.Clone();
        factory.keyField = this.d().Fields.First((ColumnInfo field) => field.Primary);
        if (keys.Length == 1)
        {
          SqlBinary condition = new SqlBinary();
          condition.Operation = BinaryOperation.Equals;
          condition.Right = new SqlColumn
          {
            Name = factory.keyField.Name,
            Alias = factory.keyField.Name,
            ColumnType = TypeMapper.a(factory.keyField.DbType)
          };
          // The constant sits on the left and the column on the right. Both are typed from the key
          // field's DbType.
          condition.Left = new SqlConstant(keys[0], TypeMapper.a(factory.keyField.DbType));
          select.Where = condition;
        }
        else
        {
          SqlIn inList = new SqlIn();
          inList.Argument = new SqlColumn
          {
            Name = factory.keyField.Name,
            Alias = factory.keyField.Name,
            ColumnType = TypeMapper.a(factory.keyField.DbType)
          };
          // The bound CreateConstant gives every IN item the key field's type. OfType widens the
          // constants to SqlNode for the list.
          inList.Expressions = keys.Select(factory.CreateConstant).OfType<SqlNode>().ToList<SqlNode>();
          select.Where = inList;
        }

        return select;
      }

      protected override DataObject ResolveTable(SqlUpdate statement)
      {
        return this.h().boq(statement.Table.Name);
      }

      /// <summary>
      /// IsSingleRowWhere changes only here and stays false without RETURNING. LINQ All returns
      /// true for an empty list, so a RETURNING clause with no columns also counts as all keys.
      /// </summary>
      protected override ColumnCollection ResolveReturningColumns(DataObject table, SqlUpdate statement)
      {
        if (statement.HasReturning)
        {
          ColumnCollection columns = TypeMapper.a(table, statement.Returning.Columns);
          this.IsSingleRowWhere = columns.All((x column) => column.IsKey);
          return columns;
        }

        return null;
      }

      /// <summary>
      /// Expects the WHERE to be a tree of SqlBinary nodes. A null WHERE yields no names; a
      /// non-binary WHERE makes the cast fail.
      /// </summary>
      protected virtual string[] GetWhereKeyNames(SqlNode where)
      {
        List<string> names = new List<string>();
        if (where != null)
          CollectKeyNames((SqlBinary) where, names);
        return names.ToArray();
      }

      /// <summary>
      /// Recurses until a node's right side is a parameter, then records the name from the right
      /// side. Every other node is assumed to be binary on both sides.
      /// </summary>
      private static void CollectKeyNames(SqlBinary node, List<string> names)
      {
        // Example: for (Id = @p1) AND (Code = @p2), the root's right side is a binary node, so the
        // method recurses. The left node yields p1 and the right node yields p2, giving [p1, p2].
        // A left side is never read once the right side is a parameter.
        if (node.Right.Type == SqlNodeType.Parameter)
        {
          names.Add(((SqlParameter) node.Right).Name);
          return;
        }

        CollectKeyNames((SqlBinary) node.Left, names);
        CollectKeyNames((SqlBinary) node.Right, names);
      }

      /// <summary>
      /// Holds the key field so that CreateConstant can be passed as a method group to Select.
      /// </summary>
      private sealed class KeyConstantFactory<T>
      {
        public ColumnInfo keyField;

        public SqlConstant CreateConstant(T value)
        {
          return new SqlConstant(value, TypeMapper.a(this.keyField.DbType));
        }
      }
    }

    private sealed class UpdateContext
    {
      public SqlUpdate Statement;
    }

    /// <summary>
    /// Carries the statement and the current index so that MatchesColumnAlias can be passed to Any.
    /// columnIndex is read on every call, so it must be set before each Any.
    /// </summary>
    private sealed class ColumnMatchContext
    {
      public UpdateContext context;
      public int columnIndex;

      public bool MatchesColumnAlias(SqlColumn column)
      {
        // Compares names ordinally and ignores case, so an alias "id" matches a column "Id".
        return string.Equals(column.Alias, this.context.Statement.Columns[this.columnIndex].Name, StringComparison.OrdinalIgnoreCase);
      }
    }

    private bool isPreview;
    /// <summary>
    /// Set only outside preview, by CreateUpdateExecutor.
    /// </summary>
    private ai updateExecutor;
    /// <summary>
    /// Set for preview, or when BuildUpdate produced a key select for keys or computed values.
    /// </summary>
    private ai keySelectExecutor;
    private ai returningExecutor;
    private ColumnCollection returningColumns;
    /// <summary>
    /// Created in BuildUpdate on the first non-parameter value, or afterwards if it is still null.
    /// Later calls to BuildUpdate reuse it.
    /// </summary>
    private CompiledQuery ownParameters;

    internal SqlUpdateCommandBase(THost host, SqlUpdate statement)
      : base(host, statement)
    {
      this.Initialize(statement);
    }

    /// <summary>
    /// Disposes the executors this command created and clears its references, then lets the base
    /// release its own resources.
    /// </summary>
    protected override void ReleaseResources(bool disposing)
    {
      if (disposing)
      {
        if (this.keySelectExecutor != null)
        {
          this.keySelectExecutor.Dispose();
          this.keySelectExecutor = null;
        }

        this.returningExecutor = null;
        if (this.updateExecutor != null)
        {
          this.updateExecutor.Dispose();
          this.updateExecutor = null;
        }

        this.ownParameters = null;
      }

      base.ReleaseResources(disposing);
    }

    public override DataResult Execute(CompiledQuery parameters, CommandBehavior behavior)
    {
      DataResult result = null;
      if (this.keySelectExecutor != null)
      {
        // Preview only runs the SELECT built in Initialize. The -1 stands in place of a real count
        // of affected rows.
        if (this.isPreview)
          return new cu(this.keySelectExecutor.Execute(parameters, behavior), -1);

        // keyRows is disposed when the using block ends, so the update must consume the rows
        // wrapped in by inside it.
        using (DataResult keyRows = this.keySelectExecutor.Execute(parameters, behavior))
        {
          by rows = new by(keyRows);
          // When ownParameters exists, the caller's parameters reach it only through f, and
          // ownParameters is what is paired with the key rows.
          if (this.ownParameters != null)
          {
            if (parameters != null)
              this.ownParameters.f(parameters);
            TypeMapper.a(this.ownParameters, (CompiledQuery) rows);
          }
          else if (parameters != null)
            TypeMapper.a(parameters, (CompiledQuery) rows);

          result = this.updateExecutor.bmp(rows);
        }
      }
      else
      {
        // Without a key select the update runs once. ownParameters, which BuildUpdate sets, takes
        // precedence over the caller's collection.
        if (parameters != null && this.ownParameters != null)
          this.ownParameters.f(parameters);
        result = this.updateExecutor.Execute(this.ownParameters ?? parameters, behavior);
      }

      // Wraps the update result with the RETURNING executor and columns, so the returned rows come
      // from a second query.
      if (this.returningExecutor != null)
        return new b2((bc) this.g(), this.a(), this.returningColumns, this.returningExecutor, new by(result), result.bmh());

      return result;
    }

    private void Initialize(SqlUpdate statement)
    {
      UpdateContext context = new UpdateContext();
      context.Statement = statement;
      // Validate runs before ConvertConstants, so the null and empty-string checks see the
      // literals as written. ConvertConstants runs before BuildUpdate, so ownParameters receives
      // the converted values.
      this.Validate(context.Statement);
      this.ConvertConstants(context.Statement);
      ColumnInfo[] keyFields = this.GetUpdateFields(this.a());
      List<ColumnInfo> conditionalFields = this.GetConditionalFields(this.a(), context.Statement);

      // Assigns and tests at once: isPreview keeps the flag that Execute reads.
      if (this.isPreview = context.Statement.Preview)
      {
        SqlSelect previewSelect = new SqlSelect();
        previewSelect.From = (SqlTable) context.Statement.Table.Clone();
        if (context.Statement.Where != null)
          previewSelect.Where = (SqlNode) context.Statement.Where.Clone();

        for (int index = 0; index < keyFields.Length; index++)
        {
          ColumnInfo field = keyFields[index];
          SqlColumn keyColumn = new SqlColumn();
          keyColumn.Name = field.Name;
          keyColumn.Alias = field.Name;
          previewSelect.AddColumn(keyColumn);
        }

        ColumnMatchContext match = new ColumnMatchContext();
        match.context = context;

        // Adds each non-parameter value as a column under its target column's name, unless a key
        // column already has that alias. Example: SET Name='x', Qty=@q with key Id selects Id and
        // 'x' AS Name. Qty is skipped because it is a parameter.
        for (match.columnIndex = 0; match.columnIndex < context.Statement.Values.Count; match.columnIndex++)
        {
          SqlNode valueNode = context.Statement.Values[match.columnIndex];
          if (valueNode.Type != SqlNodeType.Parameter && !previewSelect.Columns.Any(match.MatchesColumnAlias))
          {
            SqlColumn valueColumn = new SqlColumn();
            valueColumn.Alias = context.Statement.Columns[match.columnIndex].Name;
            valueColumn.Expression = (SqlNode) valueNode.Clone();
            previewSelect.AddColumn(valueColumn);
          }
        }

        this.keySelectExecutor = this.g().@if(previewSelect, false);
        return;
      }

      SqlSelect returningSelect = null;
      SqlSelect keySelect;
      SqlUpdate update = this.BuildUpdate(context.Statement, keyFields, conditionalFields, out keySelect, ref returningSelect);
      if (keySelect != null)
      {
        // A key select without columns means that neither key columns nor computed values could be
        // selected for the rows to update.
        if (keySelect.Columns == null)
          throw new InvalidOperationException(string.Format("Table '{0}' does not have any key columns.", this.a().Name));
        this.keySelectExecutor = this.g().@if(keySelect, false);
      }

      if (returningSelect != null)
        this.returningExecutor = this.g().@if(returningSelect, true);
      this.updateExecutor = this.CreateUpdateExecutor(update);
    }

    private void Validate(SqlUpdate statement)
    {
      // The table must carry flag i.e, or any UPDATE is rejected.
      if ((this.a().Flags & i.e) != i.e)
        throw new InvalidOperationException(string.Format("Table '{0}' does not support UPDATE statement.", this.a().Name));

      if (statement.HasReturning)
        am<THost, SqlUpdate>.a(this.a(), statement.Returning);

      for (int index = 0; index < statement.Columns.Count; index++)
      {
        SqlColumn column = statement.Columns[index];
        SqlNode valueNode = statement.Values[index];
        ColumnInfo field = this.a().bpa(column.Name);
        // A column with neither k.i nor k.h is reported as read-only. One with k.h but not k.i is
        // reported as not updatable.
        if ((field.Flags & k.i) != k.i && (field.Flags & k.h) != k.h)
          throw new InvalidOperationException(string.Format("Column '{0}' is read-only and cannot be used in the 'UPDATE' statement.", column.Name));

        if ((field.Flags & k.i) != k.i)
          throw new InvalidOperationException(string.Format("Column '{0}' is not updatable and cannot be used in the 'UPDATE' statement.", column.Name));

        // Only literal nulls are caught here: a Null node, a null constant, or an empty or null
        // string when TreatsEmptyStringAsNull is set. Parameters and expressions pass through.
        if (!field.Nullable)
        {
          SqlNodeType nodeType = valueNode.Type;
          bool isNull = nodeType == SqlNodeType.Null;
          if (!isNull && nodeType == SqlNodeType.Constant)
          {
            object constant = ((SqlConstant) valueNode).Value;
            isNull = constant == null || this.TreatsEmptyStringAsNull && constant is string && string.IsNullOrEmpty((string) constant);
          }

          if (isNull)
            throw new InvalidOperationException(string.Format("Column '{0}' does not accept NULL values.", column.Name));
        }
      }
    }

    /// <summary>
    /// Rewrites the statement so that every value is a parameter. Incoming parameters keep their
    /// names. Constants, nulls and expressions get generated names, and the extra fields are
    /// appended after them. The method also builds the WHERE clause and any key select.
    /// </summary>
    private SqlUpdate BuildUpdate(SqlUpdate source, ColumnInfo[] keyFields, List<ColumnInfo> extraFields, out SqlSelect keySelect, ref SqlSelect returningSelect)
    {
      SqlUpdate update = new SqlUpdate();
      update.Table = (SqlTable) source.Table.Clone();
      if (source.Returning != null)
      {
        update.Returning = (SqlSelect) source.Returning.Clone();
        returningSelect = this.a((SqlUpdateStatementBase) update, out this.returningColumns);
      }

      foreach (SqlColumn column in source.Columns)
      {
        update.AddColumn((SqlColumn) column.Clone());
        // Removes columns the statement already sets from extraFields, which changes the caller's
        // list, so each extra column is added only once.
        if (extraFields != null && extraFields.Contains(this.a().bpa(column.Name)))
          extraFields.Remove(this.a().bpa(column.Name));
      }

      if (extraFields != null)
      {
        foreach (ColumnInfo field in extraFields)
        {
          SqlColumn extraColumn = new SqlColumn();
          extraColumn.Name = field.Name;
          extraColumn.TableName = field.Parent.Name;
          extraColumn.ColumnType = SqlDataType.Unknown;
          update.AddColumn(extraColumn);
        }
      }

      bool hasExpressions = false;
      string prefix = null;

      for (int index = 0; index < source.Values.Count; index++)
      {
        SqlNode valueNode = source.Values[index];
        if (valueNode.Type == SqlNodeType.Parameter)
        {
          SqlDataType dataType = TypeMapper.a(this.a().bpa(source.Columns[index].Name).DbType);
          SqlParameter parameter = (SqlParameter) valueNode.Clone();
          parameter.DataType = dataType;
          ((SqlParameter) valueNode).DataType = dataType;
          update.AddValue(parameter);
        }
        else
        {
          if (this.ownParameters == null)
          {
            // The prefix is an underscore plus 32 hex digits, and it is made once per build. The
            // value at index 2 becomes "<prefix>2".
            prefix = "_" + Guid.NewGuid().ToString("N");
            this.ownParameters = SqlCompiler.a(source) ?? new a5();
          }

          string name = prefix + index.ToString();
          DbType dbType = this.a().bpa(source.Columns[index].Name).DbType;
          update.AddValue(new SqlParameter(name, TypeMapper.a(dbType)));
          // Constant and null values are stored in ownParameters now. Any other node is an
          // expression, which the key select must compute.
          if (valueNode.Type == SqlNodeType.Constant || valueNode.Type == SqlNodeType.Null)
            this.ownParameters.d(name, dbType, valueNode.Type == SqlNodeType.Constant ? ((SqlConstant) valueNode).Value : (object) null);
          else
            hasExpressions = true;
        }
      }

      Dictionary<string, ColumnInfo> extraParameters = null;
      if (extraFields != null)
      {
        // Extra parameters continue the numbering after the statement's values. If every value was
        // a parameter, prefix is null and the names are only the digits, for example "3".
        int parameterIndex = source.Values.Count;
        extraParameters = new Dictionary<string, ColumnInfo>();
        foreach (ColumnInfo field in extraFields)
        {
          string name = prefix + parameterIndex.ToString();
          DbType dbType = field.DbType;
          update.AddValue(new SqlParameter(name, TypeMapper.a(dbType)));
          extraParameters.Add(name, field);
          parameterIndex++;
        }
      }

      if (this.ownParameters == null)
        this.ownParameters = SqlCompiler.a(source) ?? new a5();
      // Builds the WHERE clause from the key fields, the extra-field parameters and ownParameters,
      // and may produce the key select as an out value.
      update.Where = am<THost, SqlUpdate>.a(source.Table, source.Where, keyFields, extraParameters, this.ownParameters, out keySelect);
      // Expression values are computed by the key select. A new select with the original FROM and
      // WHERE is made when none was produced.
      if (hasExpressions)
      {
        if (keySelect == null)
        {
          keySelect = new SqlSelect();
          keySelect.From = (SqlTable) source.Table.Clone();
          if (source.Where != null)
            keySelect.Where = (SqlNode) source.Where.Clone();
        }

        for (int index = 0; index < source.Values.Count; index++)
        {
          SqlNode valueNode = source.Values[index];
          if (valueNode.Type != SqlNodeType.Constant && valueNode.Type != SqlNodeType.Parameter && valueNode.Type != SqlNodeType.Null)
          {
            // Every non-parameter value was replaced by a generated SqlParameter at the same
            // index, so this cast holds. The alias gives each selected value the name of the
            // update parameter it replaced.
            SqlParameter parameter = (SqlParameter) update.Values[index];
            SqlColumn expressionColumn = new SqlColumn();
            expressionColumn.Alias = parameter.Name;
            expressionColumn.Expression = (SqlNode) valueNode.Clone();
            keySelect.AddColumn(expressionColumn);
          }
        }
      }

      return update;
    }

    /// <summary>
    /// Changes constants in the statement itself. It only handles values that are constants.
    /// </summary>
    private void ConvertConstants(SqlUpdate statement)
    {
      for (int index = 0; index < statement.Columns.Count; index++)
      if (statement.Values[index].Type == SqlNodeType.Constant)
        this.ConvertConstant((SqlConstant) statement.Values[index], this.a().bpa(statement.Columns[index].Name));
    }

    /// <summary>
    /// Byte and Decimal targets keep their value and type. Date and time targets parse strings, and
    /// Boolean targets parse text. A Double target only gets its ValueType set while its Value
    /// stays as it is. Other target types are left alone.
    /// </summary>
    private void ConvertConstant(SqlConstant constant, ColumnInfo field)
    {
      SqlDataType targetType = TypeMapper.a(field.DbType);
      if (constant.ValueType != targetType)
      {
        switch (targetType)
        {
          case SqlDataType.Byte:
            return;
          case SqlDataType.Decimal:
            return;
          case SqlDataType.DateTime:
          case SqlDataType.Time:
          case SqlDataType.Date:
            constant.Value = ToDateTime(constant.Value);
            constant.ValueType = targetType;
            return;
          case SqlDataType.Boolean:
            constant.Value = ToBoolean(constant.Value);
            constant.ValueType = targetType;
            return;
          case SqlDataType.Double:
            constant.ValueType = targetType;
            return;
        }
      }
    }

    private static object ToDateTime(object value)
    {
      if (value != null && value is string)
        return DateTime.Parse((string) value);
      return value;
    }

    private static object ToBoolean(object value)
    {
      if (value != null && value is string)
      {
        bool flag;
        // bool.TryParse accepts "true" or "false" in any case, with surrounding whitespace.
        if (bool.TryParse((string) value, out flag))
          return flag;
        int number;
        // Integer text maps to false for 0 and true for any other number, so "2" becomes true.
        if (int.TryParse((string) value, out number))
          return Convert.ToBoolean(number);
      }

      return value;
    }
  }
}
