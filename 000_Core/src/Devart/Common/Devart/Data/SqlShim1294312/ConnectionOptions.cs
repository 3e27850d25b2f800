using System.Collections;

namespace Devart.Common.Devart.Data.SqlShim1294312
{
  /// <summary>
  /// The cloud providers' parsed connection string (080 Devart.Data.ConnectionOptions derives from it): the
  /// ConnectionStringOptions of the connection layer under the names the cloud side reads (eik for a string value,
  /// ao for Persist Security Info, ToSafeString for the string form without secrets).
  /// </summary>
  internal abstract class ConnectionOptions : ConnectionStringOptions
  {
    protected ConnectionOptions(string connectionString, Hashtable keywords, bool useOdbcRules)
      : base(connectionString, keywords, useOdbcRules)
    {
    }

    protected ConnectionOptions(ConnectionOptions source)
      : base(source)
    {
    }

    protected string eik(string name, string defaultValue)
    {
      return b(name, defaultValue);
    }

    protected bool ao()
    {
      return a6();
    }

    public virtual string ToSafeString(bool hideSecrets)
    {
      return bkv(hideSecrets);
    }
  }
}
