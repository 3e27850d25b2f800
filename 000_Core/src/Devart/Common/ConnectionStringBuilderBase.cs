using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>A provider's connection string builder (PgSqlConnectionStringBuilder derives from it): its typed properties keep their values in the connection string.</summary>
  internal abstract class ConnectionStringBuilderBase : DbConnectionStringBuilder
  {
    /// <summary>Keeps a keyword's value in the connection string (a property's setter calls it after its checks).</summary>
    protected void SetValue(string keyword, object value)
    {
      if (value == null)
        base.Remove(keyword);
      else
        base[keyword] = value;
    }

    public abstract bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly);
  }
}
