using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Devart.Data.MySql;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The provider's command builder, which no file holds; written from its callers (the provider factory,
  /// which turns quoting on, and OracleDataTable, which hands it its adapter and its two provider-specific
  /// settings and reads them back) on MySqlCommandBuilderBase, as DB2's builder is. Its parameters are
  /// :p1, :p2... (named p1, p2...), a parameter takes the schema's provider type and nullability, and
  /// names are quoted in double quotes (an inner quote doubled) when QuoteIdentifiers is on.
  /// </summary>
  internal sealed class OracleCommandBuilder : MySqlCommandBuilderBase
  {
    public OracleCommandBuilder()
    {
      QuotePrefix = "\"";
      QuoteSuffix = "\"";
    }

    public OracleCommandBuilder(OracleDataAdapter adapter) : this()
    {
      DataAdapter = adapter;
    }

    public bool ProviderSpecificValues { get; set; }

    public bool ProviderSpecificTypes { get; set; }

    protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, System.Data.StatementType statementType, bool whereClause)
    {
      OracleParameter oracleParameter = (OracleParameter)parameter;
      oracleParameter.IsNullable = row[SchemaTableColumn.AllowDBNull] is bool && (bool)row[SchemaTableColumn.AllowDBNull];
      object providerType = row[SchemaTableColumn.ProviderType];
      if (providerType is OracleDbType)
        oracleParameter.OracleDbType = (OracleDbType)providerType;
    }

    protected override string GetParameterName(int parameterOrdinal)
    {
      return "p" + parameterOrdinal.ToString(CultureInfo.InvariantCulture);
    }

    protected override string GetParameterName(string parameterName)
    {
      return parameterName;
    }

    protected override string GetParameterPlaceholder(int parameterOrdinal)
    {
      return ":p" + parameterOrdinal.ToString(CultureInfo.InvariantCulture);
    }

    public override string QuoteIdentifier(string unquotedIdentifier)
    {
      if (unquotedIdentifier == null)
        throw new ArgumentNullException("unquotedIdentifier");
      return QuoteIdentifiers ? QuotePrefix + unquotedIdentifier.Replace("\"", "\"\"") + QuoteSuffix : unquotedIdentifier;
    }

    public override string UnquoteIdentifier(string quotedIdentifier)
    {
      if (quotedIdentifier == null)
        throw new ArgumentNullException("quotedIdentifier");
      if (quotedIdentifier.Length >= 2 && quotedIdentifier.StartsWith(QuotePrefix) && quotedIdentifier.EndsWith(QuoteSuffix))
        return quotedIdentifier.Substring(QuotePrefix.Length, quotedIdentifier.Length - QuotePrefix.Length - QuoteSuffix.Length).Replace("\"\"", "\"");
      return quotedIdentifier;
    }

    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      OracleDataAdapter oracleAdapter = (OracleDataAdapter)adapter;
      if (adapter == DataAdapter)
        oracleAdapter.BuilderRowUpdating -= OnRowUpdating;
      else
        oracleAdapter.BuilderRowUpdating += OnRowUpdating;
    }

    private void OnRowUpdating(object sender, OracleRowUpdatingEventArgs e)
    {
      RowUpdatingHandler(e);
    }
  }
}
