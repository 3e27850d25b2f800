using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>A provider's connection string builder (PgSqlConnectionStringBuilder derives from it).</summary>
  internal abstract class ConnectionStringBuilderBase : DbConnectionStringBuilder
  {
    public abstract bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly);
  }
}
