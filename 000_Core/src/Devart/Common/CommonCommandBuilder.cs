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

    public abstract string GetSchemaSeparator();

    public abstract void SetSchemaSeparator(string value);

    public abstract bool GetSupportsSchema();

    public abstract void SetSupportsSchema(bool value);

    protected abstract void AppendReturningClause(IDbCommand insertCommand, string[] refreshColumns, bool withRefresh, StatementType statementType);
  }
}
