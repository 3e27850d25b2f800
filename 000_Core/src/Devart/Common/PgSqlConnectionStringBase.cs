using System;
using System.Data.Common;
using System.Data;

namespace Devart.Common
{
  /// <summary>A connection string parsed into its options (PgSqlConnectionOptions derives from it).</summary>
  internal abstract class PgSqlConnectionStringBase
  {
    public abstract string ToMaskedString(bool A_0);

    public abstract bool Enlist();

    public abstract bool TransactionScopeLocal();

    public abstract bool ValidateConnection();
  }
}
