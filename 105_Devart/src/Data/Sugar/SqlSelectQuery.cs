using Devart.Data.Expressions;

namespace Devart.Data.Sugar
{
  internal sealed class SqlSelectQuery : TempTableSelectCommand<ISugarConnection, UpdateJsonBuilder>
  {
    internal SqlSelectQuery(ISugarConnection c, SqlUnion q, bool scalarType)
      : base(c, q, scalarType, (DataContext)null) { }

    internal SqlSelectQuery(ISugarConnection c, SqlSelect select, bool scalarType)
      : base(c, select, scalarType, (DataContext)null) { }

    protected override SqlSelect TryPushDownSelect(SqlSelect select)
    {
      return SelectRewriter.Rewrite(this.DataSource(), select, false);
    }

    protected override SqlSelect RewriteForTempTable(SqlSelect select)
    {
      return SelectRewriter.Rewrite(this.DataSource(), select, true);
    }

    protected override QueryStatement CreateDirectCommand(SqlSelect select)
    {
      return new SqlSelectQuery.SelectExecutor(this.Context(), select);
    }

    private sealed class SelectExecutor : TempTableSelectCommand<ISugarConnection, UpdateJsonBuilder>.SelectColumnMapper
    {
      string query;

      internal SelectExecutor(ISugarConnection c, SqlSelect select)
        : base(c, select)
      { }

      protected override UpdateJsonBuilder CreateOutput(SqlSelect select, IParameterSource parameters)
      {
        UpdateJsonBuilder output = new UpdateJsonBuilder(parameters);
        this.query = RestQueryBuilder.BuildQuery(this.Table(), select, output);
        return output;
      }

      protected override ConnectionContext CreateQuery(IParameterSource parameters)
      {
        string text = this.query;
        if (parameters.GetCount() > 0)
        {
          object[] args = ((ParameterFormatter)this.Output()).GetValues(parameters);
          text = string.Format(text, args);
        }
        return this.Context().CreateCommand(text, this.Table(), this.Statement());
      }
    }
  }
}
