using System;
using System.Collections.Generic;
using System.Linq;

#if MARKETO_COPIES // second copies of 080's SqlLike, SqlJoin, OrderItem, SqlCase, SqlCast, SqlNull, SqlCoreFunction and the DDL nodes (080_Devart/src/Devart/Data/Expressions is built)
namespace Devart.Data.Expressions
{
internal sealed class SqlLike : SqlNode
{
    internal SqlNode Argument;
    internal SqlNode Pattern;
    internal SqlNode Escape;
    internal SqlLike()
      : base(SqlNodeType.Like) { }
    internal SqlLike(SqlNode argument, SqlNode pattern, SqlNode escape)
      : this()
    {
        Argument = argument;
        Pattern = pattern;
        Escape = escape;
    }
    public override object Clone()
    {
        var s = new SqlLike();
        // Null children stay null in the copy. Every other child is deep-copied.
        if (Argument != null)
            s.Argument = (SqlNode)Argument.Clone();
        if (Pattern != null)
            s.Pattern = (SqlNode)Pattern.Clone();
        if (Escape != null)
            s.Escape = (SqlNode)Escape.Clone();
        return s;
    }
    internal override SqlNode Accept(SqlRewriter visitor)
    {
        return visitor.VisitLike(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
        visitor.VisitLike(this);
    }
}

internal sealed class SqlJoin : SqlInput
{
    internal SqlJoinType JoinType;
    internal SqlInput Left;
    internal SqlInput Right;
    internal SqlNode Condition;
    internal SqlJoin()
      : base(SqlNodeType.Join) { }
    public override object Clone()
    {
        var s = new SqlJoin();
        // Alias and Scoped are copied along with the children, so the copy keeps the same name in
        // scope.
        s.Alias = Alias;
        s.Scoped = Scoped;
        s.JoinType = JoinType;
        if (Left != null)
            s.Left = (SqlInput)Left.Clone();
        if (Right != null)
            s.Right = (SqlInput)Right.Clone();
        if (Condition != null)
            s.Condition = (SqlNode)Condition.Clone();
        return s;
    }
    internal override SqlNode Accept(SqlRewriter visitor)
    {
        return visitor.VisitJoin(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
        visitor.VisitJoin(this);
    }
}

internal sealed class OrderItem : SqlNode
{
    internal SqlNode Argument;
    internal bool Ascending;
    internal OrderItem(SqlNode argument, bool asc)
      : base(SqlNodeType.OrderItem)
    {
        Argument = argument;
        Ascending = asc;
    }
    public override object Clone()
    {
        SqlNode arg = null;
        if (Argument != null)
            arg = (SqlNode)Argument.Clone();
        return new OrderItem(arg, Ascending);
    }
    internal override SqlNode Accept(SqlRewriter visitor)
    {
        return visitor.VisitOrderItem(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
        visitor.VisitOrderItem(this);
    }
}

internal sealed class SqlCase : SqlNode
{
    internal SqlNode Input;
    internal List<SqlNode> When;
    internal List<SqlNode> Then;
    internal SqlNode Else;
    internal SqlCase()
      : base(SqlNodeType.Case)
    {
        When = new List<SqlNode>();
        Then = new List<SqlNode>();
    }
    /// <summary>
    /// Simple format means CASE with an input expression. Without Input, each When is a standalone
    /// condition.
    /// </summary>
    internal bool IsSimpleFormat => Input != null;
    public override object Clone()
    {
        var s = new SqlCase();
        if (Input != null)
            s.Input = (SqlNode)Input.Clone();
        if (Else != null)
            s.Else = (SqlNode)Else.Clone();
        if (When != null)
        {
            s.When = new List<SqlNode>(When.Count);
            foreach (var node in When)
                s.When.Add((SqlNode)node.Clone());
        }
        if (Then != null)
        {
            s.Then = new List<SqlNode>(Then.Count);
            foreach (var node in Then)
                s.Then.Add((SqlNode)node.Clone());
        }
        return s;
    }
    internal override SqlNode Accept(SqlRewriter visitor)
    {
        return visitor.VisitCase(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
        visitor.VisitCase(this);
    }
}

internal sealed class SqlCast : SqlNode
{
    internal SqlNode Input;
    internal string TypeName;
    internal SqlCast()
      : base(SqlNodeType.Cast) { }
    public override object Clone()
    {
        var s = new SqlCast();
        if (Input != null)
            s.Input = (SqlNode)Input.Clone();
        s.TypeName = TypeName;
        return s;
    }
    internal override SqlNode Accept(SqlRewriter visitor)
    {
        return visitor.VisitCast(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
        visitor.VisitCast(this);
    }
}

internal sealed class SqlNull : SqlNode
{
    internal SqlNull()
      : base(SqlNodeType.Null) { }
    public override object Clone()
    {
        return new SqlNull();
    }
    internal override SqlNode Accept(SqlRewriter visitor)
    {
        return visitor.VisitNull(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
        visitor.VisitNull(this);
    }
}

internal sealed class SqlCoreFunction : SqlNode
{
    internal string Name;
    internal List<SqlNode> Arguments;
    internal SqlCoreFunction(string name)
      : base(SqlNodeType.CoreFunction)
    {
        Name = name;
    }
    internal SqlCoreFunction(string name, List<SqlNode> args)
      : base(SqlNodeType.CoreFunction)
    {
        Name = name;
        Arguments = args;
    }
    public override object Clone()
    {
        var s = new SqlCoreFunction(Name);
        if (Arguments != null)
        {
            s.Arguments = new List<SqlNode>(Arguments.Count);
            foreach (var node in Arguments)
                s.Arguments.Add((SqlNode)node.Clone());
        }
        return s;
    }
    internal override SqlNode Accept(SqlRewriter visitor)
    {
        return visitor.VisitCoreFunction(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
        visitor.VisitCoreFunction(this);
    }
}

internal sealed class SqlTableDeclaration : SqlNode
{
    internal string Name;
    internal bool IsTemp;
    internal List<SqlColumnDeclaration> ColumnDeclarations = new List<SqlColumnDeclaration>();
    internal SqlTableDeclaration(string name)
      : base(SqlNodeType.TableDeclaration)
    {
        Name = name;
    }
    public override object Clone()
    {
        var s = new SqlTableDeclaration(Name);
        s.IsTemp = IsTemp;
        foreach (var columnDeclaration in ColumnDeclarations)
            s.ColumnDeclarations.Add((SqlColumnDeclaration)columnDeclaration.Clone());
        return s;
    }
    internal override SqlNode Accept(SqlRewriter visitor)
    {
        return visitor.VisitTableDeclaration(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
        visitor.VisitTableDeclaration(this);
    }
}

internal sealed class SqlColumnDeclaration : SqlNode
{
    internal string Name;
    internal SqlDataType DataType;
    internal bool NotNull;
    internal bool Key;
    internal bool Unique;
    internal int Precision;
    internal int Scale;
    internal int Length;
    internal SqlColumnDeclaration(string name, SqlDataType dataType, bool key, bool notNull)
      : base(SqlNodeType.ColumnDeclaration)
    {
        Name = name;
        DataType = dataType;
        NotNull = notNull;
        // A key column is always marked unique as well.
        if (key)
        {
            Key = true;
            Unique = true;
        }
    }
    public override object Clone()
    {
        return new SqlColumnDeclaration(Name, DataType, Key, NotNull)
        {
            Precision = Precision,
            Scale = Scale,
            Length = Length
        };
    }
    internal override SqlNode Accept(SqlRewriter visitor)
    {
        return visitor.VisitColumnDeclaration(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
        visitor.VisitColumnDeclaration(this);
    }
}

internal sealed class SqlDropTable : SqlNode
{
    internal string TableName;
    internal bool IfExists;
    internal SqlDropTable(string tableName)
      : base(SqlNodeType.DropTable)
    {
        TableName = tableName;
        // Drops default to IF EXISTS.
        IfExists = true;
    }
    public override object Clone()
    {
        return new SqlDropTable(TableName) { IfExists = IfExists };
    }
    internal override SqlNode Accept(SqlRewriter visitor)
    {
        return visitor.VisitDropTable(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
        visitor.VisitDropTable(this);
    }
}

internal sealed class SqlRefreshTable : SqlNode
{
    internal string TableName;
    internal bool FullRefresh;
    internal bool Force;
    internal SqlRefreshTable(string tableName, bool force = true)
      : base(SqlNodeType.RefreshTable)
    {
        TableName = tableName;
        Force = force;
    }
    public override object Clone()
    {
        return new SqlRefreshTable(TableName) { FullRefresh = FullRefresh, Force = Force };
    }
    internal override SqlNode Accept(SqlRewriter visitor)
    {
        return visitor.VisitRefreshTable(this);
    }
    internal override void Accept(SqlVisitor visitor)
    {
        visitor.VisitRefreshTable(this);
    }
}

}
#endif

namespace Devart.Data
{
#if MARKETO_COPIES // another version of 080's UpdateCommand2 (080_Devart/src/Devart/Data/UpdateCommand2.cs is built; its KeyedSelectBuilder is KeyFilterBase): MarketoUpdateCommand stands on UpdateCommand2
internal abstract class UpdateCommand2<TOwner, TItem> : DmlStatementBuilder<TOwner, Devart.Data.Expressions.SqlUpdate> where TOwner : IDataCommand
{
    private bool isPreview;
    private ag updateCommand;
    private ag selectCommand;
    private ag returningCommand;
    private ColumnInfoCollection returningColumns;
    private IParameterCollection parameters;
    internal UpdateCommandBase(TOwner owner, Devart.Data.Expressions.SqlUpdate update)
      : base(owner, update)
    {
        this.Initialize(update);
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this.selectCommand != null)
            {
                this.selectCommand.Dispose();
                this.selectCommand = null;
            }
            this.returningCommand = null;
            if (this.updateCommand != null)
            {
                this.updateCommand.Dispose();
                this.updateCommand = null;
            }
            this.parameters = null;
        }
        base.Dispose(disposing);
    }
    public override IDataRecordReader ExecuteReader(IParameterCollection parameterValues, FetchMode behavior)
    {
        IDataRecordReader result = null;
        if (this.selectCommand != null)
        {
            if (this.isPreview)
                return new cs(this.selectCommand.Execute(parameterValues, behavior), -1);
            // The key rows are buffered and the bound parameter values are copied into them. The
            // update then runs once per buffered row, and expression results reach the update
            // through the columns aliased to parameter names.
            using (IDataRecordReader keys = this.selectCommand.Execute(parameterValues, behavior))
            {
                BufferedReader buffered = new BufferedReader(keys);
                if (this.parameters != null)
                {
                    // Caller values are bound into the collected set before copying, so generated
                    // parameters and user parameters travel together.
                    if (parameterValues != null)
                        this.parameters.BindValues(parameterValues);
                    SqlTypeMapper.CopyParameters(this.parameters, buffered);
                }
                else if (parameterValues != null)
                    SqlTypeMapper.CopyParameters(parameterValues, buffered);
                result = this.updateCommand.ExecuteAll(buffered);
            }
        }
        else
        {
            if (parameterValues != null && this.parameters != null)
                this.parameters.BindValues(parameterValues);
            // When nothing was collected, the caller's values are passed straight through.
            result = this.updateCommand.Execute(this.parameters ?? parameterValues, behavior);
        }
        // With RETURNING, the update result is buffered and wrapped, so the returned rows are read
        // through the returning command.
        if (this.returningCommand != null)
            return new CompositeReader(this.g(), this.a(), this.returningColumns, this.returningCommand, new BufferedReader(result), result.Behavior());
        return result;
    }
    private void Initialize(Devart.Data.Expressions.SqlUpdate update)
    {
        this.Validate(update);
        this.ConvertConstants(update);
        ColumnMetadata[] keyFields = ij(this.a());
        List<ColumnMetadata> extraFields = ik(this.a(), update);
        // The assignment also stores the preview flag. In preview mode only a SELECT is built and
        // no update command exists, so ExecuteReader must return the select result without running
        // an update.
        if (this.isPreview = update.Preview)
        {
            var select = new Devart.Data.Expressions.SqlSelect();
            select.From = (Devart.Data.Expressions.SqlTable)update.Table.Clone();
            if (update.Where != null)
                select.Where = (Devart.Data.Expressions.SqlNode)update.Where.Clone();
            for (int i = 0; i < keyFields.Length; i++)
            {
                ColumnMetadata field = keyFields[i];
                select.AddColumn(new Devart.Data.Expressions.SqlColumn
                {
                    Name = field.Name,
                    Alias = field.Name
                });
            }
            for (int i = 0; i < update.Values.Count; i++)
            {
                Devart.Data.Expressions.SqlNode value = update.Values[i];
                // Parameter values are left out of the preview. Only constants, NULLs and
                // expressions get a preview column showing the value they would write.
                if (value.Type != Devart.Data.Expressions.SqlNodeType.Parameter)
                {
                    // Alias matching ignores case, so a value expression aimed at a key column
                    // already selected under the same name is not added twice.
                    if (!select.Columns.Any(column => string.Equals(column.Alias, update.Columns[i].Name, StringComparison.OrdinalIgnoreCase)))
                        select.AddColumn(new Devart.Data.Expressions.SqlColumn
                        {
                            Alias = update.Columns[i].Name,
                            Expression = (Devart.Data.Expressions.SqlNode)value.Clone()
                        });
                }
            }
            this.selectCommand = this.g().hc(select, false);
        }
        else
        {
            Devart.Data.Expressions.SqlSelect returningSelect = null;
            Devart.Data.Expressions.SqlSelect keySelect = null;
            Devart.Data.Expressions.SqlUpdate newUpdate = this.BuildUpdate(update, keyFields, extraFields, out keySelect, ref returningSelect);
            if (keySelect != null)
            {
                // Columns is null here when the table gives no key columns to select by, so the
                // per-row update would have nothing to match on.
                if (keySelect.Columns == null)
                    throw new InvalidOperationException(string.Format("Table '{0}' does not have any key columns.", this.a().Name));
                this.selectCommand = this.g().hc(keySelect, false);
            }
            if (returningSelect != null)
                this.returningCommand = this.g().hc(returningSelect, true);
            this.updateCommand = ie(newUpdate);
        }
    }
    private void Validate(Devart.Data.Expressions.SqlUpdate update)
    {
        if ((this.a().Flags & Devart.Data.ObjectFlags.e) != Devart.Data.ObjectFlags.e)
            throw new InvalidOperationException(string.Format("Table '{0}' does not support UPDATE statement.", this.a().Name));
        if (update.HasReturning)
            DmlStatementBuilder<TOwner, Devart.Data.Expressions.SqlUpdate>.a(this.a(), update.Returning);
        for (int count = 0; count < update.Columns.Count; ++count)
        {
            Devart.Data.Expressions.SqlColumn column = update.Columns[count];
            Devart.Data.Expressions.SqlNode sqlNode = update.Values[count];
            ColumnMetadata field = this.a().bpn(column.Name);
            // A column with neither flag is reported as read-only. A column with only h set is
            // reported as not updatable.
            if ((field.Flags & Devart.Data.ColumnFlags.i) != Devart.Data.ColumnFlags.i && (field.Flags & Devart.Data.ColumnFlags.h) != Devart.Data.ColumnFlags.h)
                throw new InvalidOperationException(string.Format("Column '{0}' is read-only and cannot be used in the 'UPDATE' statement.", column.Name));
            else if ((field.Flags & Devart.Data.ColumnFlags.i) != Devart.Data.ColumnFlags.i)
                throw new InvalidOperationException(string.Format("Column '{0}' is not updatable and cannot be used in the 'UPDATE' statement.", column.Name));
            else if(!field.Nullable)
            {
                Devart.Data.Expressions.SqlNodeType type = sqlNode.Type;
                bool flag = type == Devart.Data.Expressions.SqlNodeType.Null;
                if (!flag && type == Devart.Data.Expressions.SqlNodeType.Constant)
                {
                    object obj = ((Devart.Data.Expressions.SqlConstant)sqlNode).Value;
                    // When b() is true, an empty string sent to a non-nullable column counts as
                    // NULL and is rejected.
                    flag = sqlNode == null || this.b() && obj is string && string.IsNullOrEmpty((string)obj);
                }
                if (flag)
                    throw new InvalidOperationException(string.Format("Column '{0}' does not accept NULL values.", column.Name));
            }
        }
    }
    private Devart.Data.Expressions.SqlUpdate BuildUpdate(Devart.Data.Expressions.SqlUpdate update, ColumnMetadata[] keyFields, List<ColumnMetadata> extraFields, out Devart.Data.Expressions.SqlSelect keySelect, ref Devart.Data.Expressions.SqlSelect returningSelect)
    {
        var result = new Devart.Data.Expressions.SqlUpdate();
        result.Table = (Devart.Data.Expressions.SqlTable)update.Table.Clone();
        if (update.Returning != null)
        {
            result.Returning = (Devart.Data.Expressions.SqlSelect)update.Returning.Clone();
            // Fills returningColumns as well, and ExecuteReader later uses them to shape the
            // returned rows.
            returningSelect = this.a((Devart.Data.Expressions.SqlUpdateStatementBase)result, out this.returningColumns);
        }
        foreach (Devart.Data.Expressions.SqlColumn column in update.Columns)
        {
            result.AddColumn((Devart.Data.Expressions.SqlColumn)column.Clone());
            // A field the statement already assigns is removed from the extra list, so it is not
            // assigned twice. This changes the list passed in.
            if (extraFields != null && extraFields.Contains(this.a().bpn(column.Name)))
                extraFields.Remove(this.a().bpn(column.Name));
        }
        if (extraFields != null)
        {
            foreach (ColumnMetadata field in extraFields)
                result.AddColumn(new Devart.Data.Expressions.SqlColumn
                {
                    Name = field.Name,
                    TableName = field.Parent.Name,
                    ColumnType = Devart.Data.Expressions.SqlDataType.Unknown
                });
        }
        var hasExpressions = false;
        string prefix = null;
        for (int index = 0; index < update.Values.Count; index++)
        {
            Devart.Data.Expressions.SqlNode value = update.Values[index];
            if (value.Type == Devart.Data.Expressions.SqlNodeType.Parameter)
            {
                Devart.Data.Expressions.SqlDataType dataType = SqlTypeMapper.ToSqlDataType(this.a().bpn(update.Columns[index].Name).DbType);
                Devart.Data.Expressions.SqlParameter parameter = (Devart.Data.Expressions.SqlParameter)value.Clone();
                parameter.DataType = dataType;
                ((Devart.Data.Expressions.SqlParameter)value).DataType = dataType;
                result.AddValue(parameter);
            }
            else
            {
                if (this.parameters == null)
                {
                    // The prefix is generated once per builder, on the first non-parameter value.
                    // Generated names are prefix plus the value index, for example prefix0 and
                    // prefix2 when values 0 and 2 are not parameters.
                    prefix = "_" + System.Guid.NewGuid().ToString("N");
                    // The statement's own parameters are collected first, so generated parameters
                    // join the same set.
                    this.parameters = ParameterCollector.Collect(update) ?? new ParameterCollection();
                }
                string parameterName = prefix + index.ToString();
                System.Data.DbType dbType = this.a().bpn(update.Columns[index].Name).DbType;
                result.AddValue(new Devart.Data.Expressions.SqlParameter(parameterName, SqlTypeMapper.ToSqlDataType(dbType)));
                // Constants and NULLs are bound now with their final value. Any other expression
                // has no value yet and is filled per row from the key select.
                if (value.Type == Devart.Data.Expressions.SqlNodeType.Constant || value.Type == Devart.Data.Expressions.SqlNodeType.Null)
                    this.parameters.AddParameter(parameterName, dbType, value.Type == Devart.Data.Expressions.SqlNodeType.Constant ? ((Devart.Data.Expressions.SqlConstant)value).Value : null);
                else
                    hasExpressions = true;
            }
        }
        Dictionary<string, ColumnMetadata> extraParameters = null;
        if (extraFields != null)
        {
            // Extra parameters are numbered after the value indexes so names stay distinct. With 3
            // values, the first extra field gets index 3.
            int parameterIndex = update.Values.Count;
            extraParameters = new Dictionary<string, ColumnMetadata>();
            foreach (ColumnMetadata field in extraFields)
            {
                string parameterName = prefix + parameterIndex.ToString();
                System.Data.DbType dbType = field.DbType;
                result.AddValue(new Devart.Data.Expressions.SqlParameter(parameterName, SqlTypeMapper.ToSqlDataType(dbType)));
                extraParameters.Add(parameterName, field);
                ++parameterIndex;
            }
        }
        if (this.parameters == null)
            this.parameters = ParameterCollector.Collect(update) ?? new ParameterCollection();
        // The WHERE is rebuilt from the keys and extra parameters. keySelect comes back from this
        // helper and may be null.
        result.Where = DmlStatementBuilder<TOwner, Devart.Data.Expressions.SqlUpdate>.a(update.Table, update.Where, keyFields, extraParameters, this.parameters, out keySelect);
        if (hasExpressions)
        {
            // Expression values need a row source, so a key select over the original table and
            // filter is made when the helper did not return one.
            if (keySelect == null)
            {
                keySelect = new Devart.Data.Expressions.SqlSelect();
                keySelect.From = (Devart.Data.Expressions.SqlTable)update.Table.Clone();
                if (update.Where != null)
                    keySelect.Where = (Devart.Data.Expressions.SqlNode)update.Where.Clone();
            }
            for (int index = 0; index < update.Values.Count; index++)
            {
                Devart.Data.Expressions.SqlNode value = update.Values[index];
                if (value.Type != Devart.Data.Expressions.SqlNodeType.Constant && value.Type != Devart.Data.Expressions.SqlNodeType.Parameter && value.Type != Devart.Data.Expressions.SqlNodeType.Null)
                {
                    // The cast holds because every value that is not a parameter was given a new
                    // SqlParameter at the same index in result.Values.
                    Devart.Data.Expressions.SqlParameter parameter = (Devart.Data.Expressions.SqlParameter)result.Values[index];
                    keySelect.AddColumn(new Devart.Data.Expressions.SqlColumn
                    {
                        Alias = parameter.Name,
                        Expression = (Devart.Data.Expressions.SqlNode)value.Clone()
                    });
                }
            }
        }
        return result;
    }
    private void ConvertConstants(Devart.Data.Expressions.SqlUpdate update)
    {
        for (int count = 0; count < update.Columns.Count; ++count)
        {
            if (update.Values[count].Type == Devart.Data.Expressions.SqlNodeType.Constant)
                this.ConvertConstant((Devart.Data.Expressions.SqlConstant)update.Values[count], this.a().bpn(update.Columns[count].Name));
        }
    }
    private void ConvertConstant(Devart.Data.Expressions.SqlConstant constant, ColumnMetadata field)
    {
        // Only constants whose type differs from the column's mapped type are touched.
        var dataType = SqlTypeMapper.ToSqlDataType(field.DbType);
        if (constant.ValueType != dataType)
        {
            switch (dataType)
            {
                // Byte and Decimal constants are left exactly as given.
                case Devart.Data.Expressions.SqlDataType.Byte:
                    return;
                case Devart.Data.Expressions.SqlDataType.Decimal:
                    return;
                case Devart.Data.Expressions.SqlDataType.DateTime:
                case Devart.Data.Expressions.SqlDataType.Time:
                case Devart.Data.Expressions.SqlDataType.Date:
                    constant.Value = UpdateCommand2<TOwner, TItem>.ToDateTime(constant.Value);
                    constant.ValueType = dataType;
                    return;
                case Devart.Data.Expressions.SqlDataType.Boolean:
                    constant.Value = UpdateCommand2<TOwner, TItem>.ToBoolean(constant.Value);
                    constant.ValueType = dataType;
                    return;
                // Only the type tag changes here. The stored value itself is not converted.
                case Devart.Data.Expressions.SqlDataType.Double:
                    constant.ValueType = dataType;
                    return;
                default:
                    return;
            }
        }
    }
    private static object ToDateTime(object value)
    {
        if (value != null && value is string)
            return DateTime.Parse((string)value);
        return value;
    }
    private static object ToBoolean(object value)
    {
        if (value != null && value is string)
        {
            bool boolValue;
            // bool.TryParse accepts "true" or "false" in any letter case. Integer text maps 0 to
            // false and any other number to true, so "5" becomes true. Other text is returned as
            // is.
            if (bool.TryParse((string)value, out boolValue))
                return boolValue;
            int intValue;
            if (int.TryParse((string)value, out intValue))
                return Convert.ToBoolean(intValue);
        }
        return value;
    }
    protected abstract class KeyFilterBase : StatementExecutorBase<TOwner, TItem, Devart.Data.Expressions.SqlUpdate>
    {
        private string[] keyNames;
        private bool simpleKey;
        public KeyFilterBase(TOwner owner, Devart.Data.Expressions.SqlUpdate update)
          : base(owner, update)
        {
            // Runs in the constructor, so the update's WHERE must already be in key-filter form
            // when this builder is created.
            this.SetKeyNames(this.ExtractKeyNames(update.Where));
        }

        protected string[] GetKeyNames()
        {
            return this.keyNames;
        }

        private void SetKeyNames(string[] value)
        {
            this.keyNames = value;
        }

        protected bool HasWhereClause()
        {
            return this.Columns() != null;
        }

        protected bool HasSimpleKey()
        {
            return this.simpleKey;
        }

        private void SetSimpleKey(bool value)
        {
            this.simpleKey = value;
        }

        protected virtual IDataRecordReader CreateReader<TKey>(TKey[] keys)
        {
            if (this.HasWhereClause())
            {
                if (this.HasSimpleKey())
                    return new ArrayDataReader<TKey>(this.Columns(), keys.Length, keys);
                // With no keys, an empty reader is returned instead of a query with an empty
                // filter.
                if (keys.Length > 0)
                    return new cs(this.g().hc(this.BuildKeySelect<TKey>(keys), true).Execute(null, FetchMode.a), keys.Length);
                return new KeyedRow(keys.Length, this.Columns());
            }
            return new KeyedRow(keys.Length);
        }

        protected virtual Devart.Data.Expressions.SqlSelect BuildKeySelect<TKey>(TKey[] keys)
        {
            Devart.Data.Expressions.SqlSelect select = (Devart.Data.Expressions.SqlSelect)this.statement.Returning.Clone();
            // First throws when the table has no primary field. Only the first primary field is
            // used to filter.
            ColumnMetadata keyColumn = this.TargetTable().Fields.First(field => field.Primary);
            // One key gives an equality test with the constant on the left. Several keys give an
            // IN list.
            if (keys.Length == 1)
                select.Where = new Devart.Data.Expressions.SqlBinary
                {
                    Operation = Devart.Data.Expressions.BinaryOperation.Equals,
                    Right = new Devart.Data.Expressions.SqlColumn
                    {
                        Name = keyColumn.Name,
                        Alias = keyColumn.Name,
                        ColumnType = SqlTypeMapper.ToSqlDataType(keyColumn.DbType)
                    },
                    Left = new Devart.Data.Expressions.SqlConstant(keys[0], SqlTypeMapper.ToSqlDataType(keyColumn.DbType))
                };
            else
                select.Where = new Devart.Data.Expressions.SqlIn
                {
                    Argument = new Devart.Data.Expressions.SqlColumn
                    {
                        Name = keyColumn.Name,
                        Alias = keyColumn.Name,
                        ColumnType = SqlTypeMapper.ToSqlDataType(keyColumn.DbType)
                    },
                    Expressions = keys.Select(key => new Devart.Data.Expressions.SqlConstant(key, SqlTypeMapper.ToSqlDataType(keyColumn.DbType))).OfType<Devart.Data.Expressions.SqlNode>().ToList()
                };
            return select;
        }

        protected override ISchemaProvider ResolveTable(Devart.Data.Expressions.SqlUpdate update)
        {
            return this.h().bo3(update.Table.Name);
        }

        protected override ColumnInfoCollection ResolveColumns(ISchemaProvider context, Devart.Data.Expressions.SqlUpdate update)
        {
            if (update.HasReturning)
            {
                ColumnInfoCollection columns = SqlTypeMapper.BuildColumnList(context, update.Returning.Columns);
                // All returns true for an empty list, so returning no columns also counts as a
                // simple key.
                this.SetSimpleKey(columns.All(column => column.IsKey));
                return columns;
            }
            return null;
        }

        protected virtual string[] ExtractKeyNames(Devart.Data.Expressions.SqlNode where)
        {
            List<string> names = new List<string>();
            // The filter must be a tree of SqlBinary nodes. Otherwise the casts here throw
            // InvalidCastException.
            CollectKeyNames((Devart.Data.Expressions.SqlBinary)where, names);
            return names.ToArray();
        }

        private static void CollectKeyNames(Devart.Data.Expressions.SqlBinary node, List<string> names)
        {
            // A leaf is a column compared to a parameter, and the parameter name is recorded.
            // Names are gathered depth-first from left to right, so their order follows the
            // filter.
            if (node.Left.Type == Devart.Data.Expressions.SqlNodeType.Column)
            {
                names.Add(((Devart.Data.Expressions.SqlParameter)node.Right).Name);
            }
            else
            {
                CollectKeyNames((Devart.Data.Expressions.SqlBinary)node.Left, names);
                CollectKeyNames((Devart.Data.Expressions.SqlBinary)node.Right, names);
            }
        }
    }
}
#endif

internal sealed class TypedParameter : IParameter
{
    private System.Data.DbType dbType;
    private string name;
    private Devart.Data.Expressions.SqlDataType dataType;
    private object parameterValue;
    internal TypedParameter(string name, System.Data.DbType dbType, object value)
    {
        this.Name = name;
        this.DbType = dbType;
        this.Value = value;
    }

    public string Name
    {
        get { return this.name; }
        internal set { this.name = value; }
    }

    public System.Data.DbType DbType
    {
        get { return this.dbType; }
        set
        {
            // Setting DbType always recomputes DataType, so the two stay in step. The constructor
            // sets the type through this property for that reason.
            this.dbType = value;
            this.SqlDataType = SqlTypeMapper.ToSqlDataType(this.dbType);
        }
    }

    public Devart.Data.Expressions.SqlDataType SqlDataType
    {
        get { return this.dataType; }
        internal set { this.dataType = value; }
    }

    public object Value
    {
        get { return this.parameterValue; }
        set { this.parameterValue = value; }
    }
}
}
