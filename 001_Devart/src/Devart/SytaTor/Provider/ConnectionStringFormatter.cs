/*
 * Removes a fixed list of keys from a connection string: it parses the text with the generic
 * DbConnectionStringBuilder, removes each key the overridable list yields, and rebuilds the
 * string.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Devart.SytaTor.Interfaces.Connectivity;

namespace Devart.SytaTor.Provider;

public class ConnectionStringFormatter : IConnectionStringFormatter
{
  /// <summary>
  /// Subclasses override this to change which keys are removed; a key that is absent from the
  /// string is simply skipped by Remove.
  /// </summary>
  protected virtual IEnumerable<string> GetInsecureParameters()
  {
    yield return "User Id";
    yield return "Port";
    yield return "Password";
  }

  public string CutInsecureParameters(string connectionString)
  {
    if (connectionString == null)
      throw new ArgumentNullException(nameof (connectionString));
    DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder();
    connectionStringBuilder.ConnectionString = connectionString;
    foreach (string key in GetInsecureParameters())
      connectionStringBuilder.Remove(key);
    return connectionStringBuilder.ToString();
  }
}
