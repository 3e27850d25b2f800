/*
 * Runs a SQL SELECT or UNION against a REST connection by turning it into a query string for the
 * service. SqlSelectQuery rewrites each select with SelectRewriter, passing true only for the
 * temp-table variant, and hands it to a SelectExecutor. The executor builds the query text and its
 * value formatter in CreateResult. In ReadResult it then fills in any parameter values and asks
 * the connection for a reader over the target table.
 */
using Devart.Data.Expressions;

namespace Devart.Data.Sugar
{
  internal sealed class SqlSelectQuery : TempTableReaderBase<ISugarConnection, UpdateJsonBuilder>
  {
    internal SqlSelectQuery(ISugarConnection c, SqlUnion q, bool scalarType)
      : base(c, q, scalarType, (IColumnCollection)null) { }

    internal SqlSelectQuery(ISugarConnection c, SqlSelect select, bool scalarType)
      : base(c, select, scalarType, (IColumnCollection)null) { }

    protected override SqlSelect RewriteSelect(SqlSelect select)
    {
      return SelectRewriter.Rewrite(this.GetMetadataSource(), select, false);
    }

    protected override SqlSelect RewriteTempSelect(SqlSelect select)
    {
      return SelectRewriter.Rewrite(this.GetMetadataSource(), select, true);
    }

    protected override IDataReaderCore BuildSelectCommand(SqlSelect select)
    {
      return new SqlSelectQuery.SelectExecutor(this.GetConnection(), select);
    }

    private sealed class SelectExecutor : TempTableReaderBase<ISugarConnection, UpdateJsonBuilder>.SelectSourceBase
    {
      /// <summary>
      /// Set by CreateResult and read by ReadResult, so CreateResult has to run first on each
      /// executor.
      /// </summary>
      string query;

      internal SelectExecutor(ISugarConnection c, SqlSelect select)
        : base(c, select)
      { }

      protected override UpdateJsonBuilder CreateResult(SqlSelect select, IParameterCollection parameters)
      {
        UpdateJsonBuilder output = new UpdateJsonBuilder(parameters);
        this.query = RestQueryBuilder.BuildQuery(this.TargetTable, select, output);
        return output;
      }

      protected override IDataRecordReader ReadResult(IParameterCollection parameters)
      {
        string text = this.query;
        // Values are inserted with string.Format, so with two parameters the text's {0} and {1}
        // take the values from BuildValues in order. With no parameters the text is passed on
        // unformatted, braces included.
        if (parameters.Count > 0)
        {
          object[] args = ((SqlLiteralFormatter)this.Result).BuildValues(parameters);
          text = string.Format(text, args);
        }
        return this.GetConnection().CreateReader(text, this.TargetTable, this.ResultMapping);
      }
    }
  }
}
