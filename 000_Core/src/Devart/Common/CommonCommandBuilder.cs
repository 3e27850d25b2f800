using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>A provider's command builder (PgSqlCommandBuilder derives from it).</summary>
  internal abstract class CommonCommandBuilder : DbCommandBuilder
  {
    protected abstract void AppendReturningClauseWithoutColumns(IDbCommand insertCommand, bool withRefresh, StatementType statementType);

    protected abstract void AppendDefaultReturningClause(IDbCommand updateCommand, StatementType statementType);

    protected abstract bool IsQuoteCharacter(string sign, bool is_prefix);

    public abstract string GetExcludedColumns();

    public abstract void SetExcludedColumns(string value);

    protected abstract char[] GetQuoteCharacters();

    private string schemaSeparator = ".";
    private bool supportsSchema = true;

    /// <summary>What stands between a schema and a table in the commands the builder writes.</summary>
    public virtual string GetSchemaSeparator()
    {
      return schemaSeparator;
    }

    public virtual void SetSchemaSeparator(string value)
    {
      schemaSeparator = value;
    }

    /// <summary>Whether the builder writes the schema before a table's name.</summary>
    public virtual bool GetSupportsSchema()
    {
      return supportsSchema;
    }

    public virtual void SetSupportsSchema(bool value)
    {
      supportsSchema = value;
    }

    protected abstract void AppendReturningClause(IDbCommand insertCommand, string[] refreshColumns, bool withRefresh, StatementType statementType);
  }
}
