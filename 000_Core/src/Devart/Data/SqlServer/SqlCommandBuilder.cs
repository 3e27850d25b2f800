// The SQL Server data provider's command builder (Devart.Data.SqlServer.SqlCommandBuilder), which no part of the
// tree holds: the INSERT, UPDATE and DELETE commands of a SqlDataAdapter's table, names in brackets when Quoted.
using System;
using System.Data;
using System.Data.Common;
using Devart.SytaTor.Data;

namespace Devart.Data.SqlServer
{
  public class SqlCommandBuilder : DbCommandBuilder, IDbCommandBuilder
  {
    public SqlCommandBuilder()
    {
      QuotePrefix = "[";
      QuoteSuffix = "]";
    }

    public SqlCommandBuilder(SqlDataAdapter adapter)
      : this()
    {
      DataAdapter = adapter;
    }

    /// <summary>Whether the generated commands put the names in brackets.</summary>
    public bool Quoted { get; set; }

    public override string QuoteIdentifier(string unquotedIdentifier)
    {
      return Quoted ? "[" + unquotedIdentifier.Replace("]", "]]") + "]" : unquotedIdentifier;
    }

    public override string UnquoteIdentifier(string quotedIdentifier)
    {
      if (quotedIdentifier.StartsWith("[", StringComparison.Ordinal) && quotedIdentifier.EndsWith("]", StringComparison.Ordinal))
        return quotedIdentifier.Substring(1, quotedIdentifier.Length - 2).Replace("]]", "]");
      return quotedIdentifier;
    }

    protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
    {
      object type = row[SchemaTableColumn.ProviderType];
      if (type is int)
        ((SqlParameter)parameter).SqlType = (SqlType)(int)type;
    }

    protected override string GetParameterName(int parameterOrdinal) { return "@p" + parameterOrdinal; }

    protected override string GetParameterName(string parameterName) { return "@" + parameterName; }

    protected override string GetParameterPlaceholder(int parameterOrdinal) { return "@p" + parameterOrdinal; }

    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      var sqlAdapter = (SqlDataAdapter)adapter;
      if (sqlAdapter == DataAdapter)
        sqlAdapter.RowUpdating -= OnRowUpdating;
      else
        sqlAdapter.RowUpdating += OnRowUpdating;
    }

    private void OnRowUpdating(object sender, SqlRowUpdatingEventArgs e)
    {
      RowUpdatingHandler(e);
    }
  }
}
