/*
 * Turns a SqlSelect tree into Salesforce query text held in QueryBuilder objects. BuildQuery
 * writes any table in one SqlTextWriter pass, except ContentDocumentLink, which goes to
 * BuildDocumentLinkQuery. When that query has no WHERE, it is split into two builders joined in a
 * QueryPair. The master builder reads Id from ContentDocument, and the dependent builder reads
 * ContentDocumentLink filtered by ContentDocumentId = @p_Id. SqlTextWriter walks the tree once per
 * builder, appending text and handing string and date constants to the builder as parameters. It
 * turns SqlParameter nodes into placeholders numbered by their position in the shared options
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Devart.Data.Expressions;

namespace Devart.Data.Salesforce
{
  internal static class ContentDocumentLinkQueries
  {
    #region medhods

    /// <summary>
    /// Chooses the build path by the schema's Name, using an exact, case-sensitive comparison, so
    /// only the spelling "ContentDocumentLink" takes the two-query path. Otherwise the whole tree
    /// is written in one pass, and SetItems receives the OwnerAlias of every selected column in
    /// column order, duplicates included.
    /// </summary>
    internal static ExpressionBase BuildQuery(ISchemaProvider metadata, SqlSelect expr, IParameterCollection options)
    {
      if (metadata.Name == "ContentDocumentLink" )
      {
        return BuildDocumentLinkQuery(metadata, expr, options);
      }

      using (var visitor = new SqlTextWriter(metadata, options))
      {
        visitor.Visit(expr);

        QueryBuilder rs = visitor.GetBuilder();
        rs.SetItems(expr.Columns.Select(c => c.OwnerAlias).ToArray());
        return rs;
      }
    }

    internal static ExpressionBase BuildDocumentLinkQuery(ISchemaProvider metadata, SqlSelect expr, IParameterCollection options)
    {
      // A caller-supplied filter keeps the query as a single builder, written the same way as the
      // generic path in BuildQuery.
      if (expr.Where != null )
      {
        using (var visitor = new SqlTextWriter(metadata, options))
        {
          visitor.Visit(expr);

          QueryBuilder rs_filtered = visitor.GetBuilder();
          rs_filtered.SetItems(expr.Columns.Select(c => c.OwnerAlias).ToArray());
          return rs_filtered;
        }
      }

      // The parameter must be in options before the visitor runs, because VisitParameter turns
      // @p_Id into a placeholder through options.IndexOf. It is added here with no value.
      options.Add("@p_Id", DbType.String, null);
     
      // Overwrites Where on the caller's tree, so the link query always filters on
      // ContentDocumentId. Because expr is changed in place, passing the same expr in again takes
      // the filtered branch above.
      expr.Where = new SqlBinary(BinaryOperation.Equals, new SqlColumn() { Name="ContentDocumentId", ColumnType = SqlDataType.Guid, TableName="ContentDocumentLink" }, new SqlParameter("@p_Id", SqlDataType.String));

      QueryBuilder rs_content;
      using (var visitor = new SqlTextWriter(metadata, options))
      {
        visitor.Visit(expr);

        rs_content = visitor.GetBuilder();
        rs_content.SetItems(expr.Columns.Select(c => c.OwnerAlias).ToArray());
      }

      // The master query, SELECT Id FROM ContentDocument, is built from a fresh tree. It is
      // written against the ContentDocument schema obtained through metadata.Metadata.GetColumn,
      // not against the link schema.
      SqlSelect suqExp = new SqlSelect()
      {
        Columns = new List<SqlColumn>() { new SqlColumn() { Name = "Id", ColumnType = SqlDataType.String, TableName= "ContentDocument" } },
        From = new SqlTable("ContentDocument")
      };

      QueryBuilder rs_document;
      using (var visitor = new SqlTextWriter(metadata.Metadata.GetColumn("ContentDocument"), options))
      {
        visitor.Visit(suqExp);


        rs_document = visitor.GetBuilder();
        // Only the master builder is flagged with SetIsRelation(true); the dependent builder is
        // left unflagged.
        rs_document.SetIsRelation(true);
        rs_document.SetItems(suqExp.Columns.Select(c => c.OwnerAlias).ToArray());
      }

      // The pair takes the master builder first and the dependent one second. Master fields are
      // just Id. Dependent fields are the names of all fields in the link schema, not only the
      // selected columns.
      var rs = new QueryPair(rs_document, rs_content);
      rs.SetMasterCommandFields(new string[] { "Id"});
      rs.SetDependantCommandFields(metadata.Fields.Select(f=>f.Name).ToArray());

      return rs;
    }

    #endregion

    /// <summary>
    /// Visits SQL tree and constructs a SQL string for Salesforce.
    /// </summary>
    private sealed class SqlTextWriter : SqlVisitor
    {
      /// <summary>
      /// Accumulates the text and parameters for one visit; GetBuilder returns this same instance,
      /// so each writer yields one query.
      /// </summary>
      private QueryBuilder _result;
      /// <summary>
      /// Shared options collection; a parameter's index in it becomes its placeholder number.
      /// </summary>
      private IParameterCollection _options;
      /// <summary>
      /// Schema of the main table, which VisitLike consults to look up field types.
      /// </summary>
      private ISchemaProvider _metaContent;

      internal SqlTextWriter(ISchemaProvider metazaContent, IParameterCollection options)
      {
        _result = new QueryBuilder();
        _options = options;
        _metaContent = metazaContent;
      }

      internal QueryBuilder GetBuilder()
      {
        return _result;
      }

      /// <summary>
      /// Visits the SqlTable node.
      /// </summary>
      /// <param name="expr">Node to visit.</param>
      internal override void VisitTable(SqlTable expr)
      {
        _result.AppendText(expr.Name);
      }

      /// <summary>
      /// Visits the SqlColumn node.
      /// </summary>
      /// <param name="expr">Node to visit.</param>
      internal override void VisitColumn(SqlColumn expr)
      {
        if (expr.IsExpression)
        {
          Visit(expr.Expression);
          return;
        }

        if (expr.OwnerAlias != null)
        {
          _result.AppendText(expr.OwnerAlias);
          _result.AppendText(".");
        }

        _result.AppendText(expr.Name); 
      }

      /// <summary>
      /// Visits the SqlSelect node.
      /// </summary>
      /// <param name="expr">Node to visit.</param>
      internal override void VisitSelect(SqlSelect expr)
      {
        // A scoped select, such as a subquery, wraps itself in parentheses.
        bool hasScope = expr.Scoped;

        if (hasScope)
          _result.AppendText("(");

        _result.AppendText("SELECT ");
      
        if (expr.IsDistinct)
          _result.AppendText("DISTINCT ");

        // query optimization: no need to query the same column several times
        bool comma = false;
        // Duplicates are found by a text key: an expression column by its Alias, any other by its
        // Name, prefixed with OwnerAlias when set. Example: columns Id, Name, a.Id, Id give keys
        // Id, Name, a.Id, Id, so the output is "SELECT Id, Name, a.Id".
        HashSet<string> addedColumns = new HashSet<string>();

        for (int i = 0; i < expr.Columns.Count; i++)
        {
          SqlColumn column = expr.Columns[i];

          string columnName = column.IsExpression ? column.Alias : column.Name;
          if (!string.IsNullOrEmpty(column.OwnerAlias))
            columnName = column.OwnerAlias + "." + columnName;

          // The comma flag tracks columns already written rather than the loop index, so a skipped
          // duplicate leaves no stray separator.
          if (addedColumns.Add(columnName))
          {
            if (comma)
              _result.AppendText(", ");

            Visit(column);

            comma = true;
          }
        }

        _result.AppendText(" FROM ");

        Visit(expr.From);

        if (expr.Where != null)
        {
          _result.AppendText(" WHERE ");
          Visit(expr.Where);
        }

        if (expr.HasGroupBy)
        {
          _result.AppendText(" GROUP BY ");

          for (int i = 0; i < expr.GroupBy.Count; i++)
          {
            if (i > 0)
              _result.AppendText(", ");

            Visit(expr.GroupBy[i]);
          }
        }

        if (expr.Having != null)
        {
          _result.AppendText(" HAVING ");
          Visit(expr.Having);
        }

        if (expr.HasOrderBy)
        {
          _result.AppendText(" ORDER BY ");
          for (int i = 0; i < expr.OrderBy.Count; i++)
          {
            if (i > 0)
              _result.AppendText(", ");

            Visit(expr.OrderBy[i].Argument);

            // Ascending order is written as plain ASC, while descending also puts nulls at the
            // end.
            if (expr.OrderBy[i].Ascending)
              _result.AppendText(" ASC");
            else
              _result.AppendText(" DESC NULLS LAST");
          }
        }

        // VisitLimit writes its own LIMIT and OFFSET keywords, so only a separating space is
        // needed here.
        if (expr.Limit != null)
        {
          _result.AppendText(" ");
          Visit(expr.Limit);
        }

        if (hasScope)
          _result.AppendText(")");
      }

      /// <summary>
      /// Visits the SqlLike node.
      /// </summary>
      /// <param name="expr">Node to visit.</param>
      internal override void VisitLike(SqlLike expr)
      {
        // The argument must be a SqlColumn, and in the includes case the pattern must be a
        // SqlConstant; any other node kind fails the cast.
        SqlColumn e = (SqlColumn)expr.Argument;
        bool includes = false;
        // The field is looked up in this writer's own schema when the column's table matches its
        // Name, ignoring case, and otherwise through Metadata.GetColumn(e.TableName). A NativeType
        // of 2 switches the output from LIKE to includes().
        if (_metaContent.Name.Equals(e.TableName, StringComparison.OrdinalIgnoreCase))
          includes = _metaContent.GetTable(e.Name).NativeType == 2;
        else
          includes = _metaContent.Metadata.GetColumn(e.TableName).GetTable(e.Name).NativeType == 2;

        if (includes)
        {
          Visit(expr.Argument);
          _result.AppendText(" includes( ");
          // The pattern is written inline, not as a parameter. Surrounding % signs are trimmed,
          // then backslashes are doubled before quotes are escaped, so the escape backslashes
          // added for quotes are not doubled again. Example: %a'b\c% becomes 'a\'b\\c'.
          string s= ((SqlConstant)expr.Pattern).Value.ToString();
          s = s.Trim('%');
          s = s.Replace("\\", "\\\\").Replace("'", "\\'");
          _result.AppendText("'" + s + "'");
        
          _result.AppendText(")");
          return;
        }
        Visit(expr.Argument);
        _result.AppendText(" LIKE ");
        Visit(expr.Pattern);
      }

      /// <summary>
      /// Visits the SqlIn node.
      /// </summary>
      /// <param name="expr">Node to visit.</param>
      internal override void VisitIn(SqlIn expr)
      {
        Visit(expr.Argument);

        _result.AppendText(" IN (");

        // A subquery is written inside the parentheses; otherwise the listed expressions are
        // separated by commas, as in Id IN (1, 2, 3).
        if (expr.IsSubquery)
          Visit(expr.Subquery);
        else
        {
          for (int i = 0; i < expr.Expressions.Count; i++)
          {
            Visit(expr.Expressions[i]);

            if (i < expr.Expressions.Count - 1)
              _result.AppendText(", ");
          }
        }

        _result.AppendText(")");
      }

      /// <summary>
      /// Visits the SqlLimit node.
      /// </summary>
      /// <param name="expr">Node to visit.</param>
      internal override void VisitLimit(SqlLimit expr)
      {
        _result.AppendText("LIMIT ");
        Visit(expr.Count);

        if (expr.Offset != null)
        {
          _result.AppendText(" OFFSET ");
          Visit(expr.Offset);
        }
      }

      /// <summary>
      /// Visits the constant.
      /// </summary>
      /// <param name="expr">The expression to visit.</param>
      internal override void VisitConstant(SqlConstant expr)
      {
        // String and date-time constants become builder parameters, so their formatting happens at
        // render time; other types are written straight into the text.
        if (expr.ValueType == SqlDataType.String)
        {
          _result.AppendParameter(expr.Value, DbType.String, null);
        }
        else if (expr.ValueType == SqlDataType.DateTime || expr.ValueType == SqlDataType.Time)
        {
          _result.AppendParameter(expr.Value, DbType.DateTime, null);
        }
        else if (expr.ValueType == SqlDataType.Date)
        {
          _result.AppendParameter(expr.Value, DbType.Date, null);
        }
        else if (expr.ValueType == SqlDataType.Double)
        {
          // Doubles are normalised through the invariant culture: a comma separator becomes a dot,
          // and the format keeps at least one decimal digit. Example: "3,5" gives 3.5, and 2 gives
          // 2.0.
          string v = expr.Value.ToString().Replace(',', '.');
          v = double.Parse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture).ToString("0.0################", System.Globalization.CultureInfo.InvariantCulture);
          _result.AppendText(v);
        }
        else
          _result.AppendText(expr.Value.ToString());
      }

      /// <summary>
      /// Visits the SqlNull node.
      /// </summary>
      /// <param name="expr">Node to visit.</param>
      internal override void VisitNull(SqlNull expr)
      {
        _result.AppendText("NULL");
      }

      /// <summary>
      /// Visits the SqlUnary node.
      /// </summary>
      /// <param name="expr">Node to visit.</param>
      internal override void VisitUnary(SqlUnary expr)
      {
        // Leaf arguments are written bare, while composite ones get parentheses, as ShouldBracket
        // decides.
        var shouldBracket = ShouldBracket(expr.Argument.Type);

        switch (expr.Operation)
        {
          case UnaryOperation.IsNull:
          case UnaryOperation.IsNotNull:
          {
            if (shouldBracket)
              _result.AppendText("(");
            Visit(expr.Argument);
            if (shouldBracket)
              _result.AppendText(")");
            // Null tests are written as comparisons, for example Name = NULL or Name != NULL,
            // rather than with IS NULL.
            _result.AppendText(expr.Operation == UnaryOperation.IsNull ? " = NULL" : " != NULL");
            break;
          }
          default:
          {
            // Any other operation goes through AsString, which knows only NOT and throws
            // NotSupportedException for the rest.
            _result.AppendText(AsString(expr.Operation));
            _result.AppendText(" ");
            if (shouldBracket)
              _result.AppendText("(");
            Visit(expr.Argument);
            if (shouldBracket)
              _result.AppendText(")");
            break;
          }
        }
      }

      /// <summary>
      /// Visits the SqlBinary node.
      /// </summary>
      /// <param name="expr">Node to visit.</param>
      internal override void VisitBinary(SqlBinary expr)
      {
        // When a string column is compared with a DateTime or Date constant, the constant's
        // ValueType is set to String in the tree itself. VisitConstant then passes it on as a
        // string parameter, and the change stays in expr after the visit.
        if (expr.Left.Type == SqlNodeType.Column && expr.Right.Type == SqlNodeType.Constant )
          if ( ((SqlColumn)expr.Left).ColumnType == SqlDataType.String)
            if ( ((SqlConstant)expr.Right).ValueType == SqlDataType.DateTime || ((SqlConstant)expr.Right).ValueType == SqlDataType.Date)
              ((SqlConstant)expr.Right).ValueType = SqlDataType.String;


        // Each side is bracketed on its own according to its node type, so nested conditions keep
        // their grouping. Example: (A = 1) AND (B = 2 OR C = 3) when both sides are binary.
        var shouldBracket = ShouldBracket(expr.Left.Type);
        if (shouldBracket)
          _result.AppendText("(");
        Visit(expr.Left);
        if (shouldBracket)
          _result.AppendText(")");

        _result.AppendText(" ");
        _result.AppendText(AsString(expr.Operation));
        _result.AppendText(" ");

        shouldBracket = ShouldBracket(expr.Right.Type);
        if (shouldBracket)
          _result.AppendText("(");
        Visit(expr.Right);
        if (shouldBracket)
          _result.AppendText(")");
      }

      /// <summary>
      /// Visits the SqlAggregateFunction node.
      /// </summary>
      /// <param name="expr">Node to visit.</param>
      internal override void VisitAggregateFunction(SqlAggregateFunction expr)
      {
        _result.AppendText(GetFunctionName(expr.AggregationType, expr.IsDistinct));

        _result.AppendText("(");
        Visit(expr.Argument);

        _result.AppendText(")");
      }

      /// <summary>
      /// Visits the parameter expression.
      /// </summary>
      /// <param name="expr">The expression to visit.</param>
      internal override void VisitParameter(SqlParameter expr)
      {
        // The placeholder number is the parameter's position in the shared options collection,
        // which is why a parameter must be added there before the visit.
        _result.AddPlaceholder(_options.IndexOf(expr.Name), null, null);
      }

      /// <summary>
      /// Visits the SqlCoreFunction node.
      /// </summary>
      /// <param name="expr">Node to visit.</param>
      internal override void VisitCoreFunction(SqlCoreFunction expr)
      {
        _result.AppendText(expr.Name);
        _result.AppendText("(");

        // Arguments are written separated by commas.
        bool comma = false;
        foreach (var p in expr.Arguments)
        {
          if (comma)
            _result.AppendText(", ");
          Visit(p);
          comma = true;
        }

        _result.AppendText(")");
      }

      /// <summary>
      /// Nodes that render as a single token or a self-contained call need no parentheses; any
      /// other kind, including binary, unary and select nodes, is wrapped.
      /// </summary>
      private static bool ShouldBracket(SqlNodeType type)
      {
        switch (type)
        {
          case SqlNodeType.Column:
          case SqlNodeType.Constant:
          case SqlNodeType.AggregateFunction:
          case SqlNodeType.Parameter:
          case SqlNodeType.Null:
          case SqlNodeType.CoreFunction:
            return false;
          default:
            return true;
        }
      }

      /// <summary>
      /// isDistinct changes only COUNT and is ignored for the other aggregates. Unlisted
      /// aggregation types throw NotSupportedException.
      /// </summary>
      private static string GetFunctionName(SqlAggregationType type, bool isDistinct = false )
      {
        switch (type)
        {
          case SqlAggregationType.Avg: return "AVG";
          case SqlAggregationType.Count: return isDistinct? "COUNT_DISTINCT" : "COUNT";
          case SqlAggregationType.Max: return "MAX";
          case SqlAggregationType.Min: return "MIN";
          case SqlAggregationType.Sum: return "SUM";
        }

        throw new NotSupportedException(string.Format("Unsupported aggregation type '{0}'.", type));
      }

      private static string AsString(UnaryOperation operation)
      {
        switch (operation)
        {
          case UnaryOperation.Not:
            return "NOT";
        }

        throw new NotSupportedException(string.Format("Unsupported unary operation '{0}'.", operation));
      }

      /// <summary>
      /// Maps each supported comparison or logical operator to its query text; any other operation
      /// throws NotSupportedException.
      /// </summary>
      private static string AsString(BinaryOperation operation)
      {
        switch (operation)
        {
          case BinaryOperation.And:
            return "AND";
          case BinaryOperation.Equals:
            return "=";
          case BinaryOperation.GreaterThan:
            return ">";
          case BinaryOperation.GreaterThanOrEquals:
            return ">=";
          case BinaryOperation.LessThan:
            return "<";
          case BinaryOperation.LessThanOrEquals:
            return "<=";
          case BinaryOperation.NotEquals:
            return "!=";
          case BinaryOperation.Or:
            return "OR";
        }

        throw new NotSupportedException(string.Format("Unsupported binary operation '{0}'.", operation));
      }
    }
  }
}
