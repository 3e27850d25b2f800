using System;
using System.Data.Common;
using System.ComponentModel;
using System.Data;

namespace Devart.Common
{
  /// <summary>A provider's SQL script (PgSqlScript derives from it): it splits its text into statements with its tokenizer and runs them one by one on its connection.</summary>
  internal abstract class ScriptBase : Component
  {
    private readonly Tokenizer tokenizer;

    protected ScriptBase(Tokenizer tokenizer)
    {
      this.tokenizer = tokenizer;
    }
    protected abstract System.Data.IDbCommand CreateCommand();

    protected abstract void SyncFromServer();

    public abstract string ConnectionString();

    public abstract void ConnectionString(string value);

    protected abstract int GetRecordsAffected();

    protected abstract ScriptAction ExecuteReader(ScriptStatement statement, out System.Data.IDataReader reader);
  }
}
