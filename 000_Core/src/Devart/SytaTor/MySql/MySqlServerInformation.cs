using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Devart.SytaTor.Common.MySql;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// What a MySQL connection tells of its server (the MySQL container's IServerInformation): its version, as
  /// one number major * 10000 + minor * 100 + patch (006's profiler compares it with 40100, 4.1.0), whether it
  /// is MySQL or MariaDB ("ServerType"), and the features that 006's profiler asks for by name, read from the
  /// version (SHOW PROFILES, SHOW SESSION STATUS, the query cache, ANALYZE or EXPLAIN ANALYZE, EXPLAIN FORMAT=JSON).
  /// </summary>
  internal class MySqlServerInformation : IServerInformation, Devart.Shell.IPropertyProvider
  {
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

    public string ServerVersion
    {
      get { object version; return properties.TryGetValue("ServerVersion", out version) ? (string)version : string.Empty; }
    }

    public int ServerVersionNumber
    {
      get { return GetServerVersionNumber(ServerVersion); }
    }

    private bool IsMariaDb
    {
      get { return ServerVersion.IndexOf("MariaDB", StringComparison.OrdinalIgnoreCase) >= 0; }
    }

    public int GetServerVersionNumber(string serverVersion)
    {
      // MariaDB puts "5.5.5-" before its own version, for clients that expect a 5.x server.
      Match match = Regex.Match(serverVersion ?? string.Empty, @"^(?:5\.5\.5-(?=\d))?(\d+)\.(\d+)(?:\.(\d+))?");
      if (!match.Success)
        return 0;
      return int.Parse(match.Groups[1].Value) * 10000 + int.Parse(match.Groups[2].Value) * 100 +
        (match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : 0);
    }

    public void Refresh(IDbConnectionExtension connection)
    {
      properties["ServerVersion"] = ((System.Data.Common.DbConnection)connection).ServerVersion;
      // The server's password lifetime in days (0: never), from which 019's user page dates a default expiry.
      if (IsPropertySupported("DefaultPasswordLifeTime"))
        using (System.Data.IDbCommand command = ((System.Data.Common.DbConnection)connection).CreateCommand())
        {
          command.CommandText = "SELECT @@default_password_lifetime";
          properties["DefaultPasswordLifeTime"] = Convert.ToInt32(command.ExecuteScalar());
        }
    }

    public bool IsPropertySupported(string propertyName)
    {
      int version = ServerVersionNumber;
      switch (propertyName)
      {
        case "ServerVersion":
        case "ServerType":
          return true;
        case "SupportsProfiling":
          return version >= 50037;
        case "SupportsSeparateShowStatus":
          return version >= 50002;
        case "SupportsQueryCacheType":
          return IsMariaDb || version < 80000;
        case "SupportsAnalyze":
          return IsMariaDb && version >= 100100;
        case "SupportsExplainAnalyze":
          return !IsMariaDb && version >= 80018;
        case "DefaultPasswordLifeTime":
          return IsMariaDb ? version >= 100403 : version >= 50704;
        case "SupportsExplainJsonFormatVersion1":
          return !IsMariaDb && version >= 50605;
        default:
          return false;
      }
    }

    public object GetProperty(string propertyName)
    {
      if (propertyName == "ServerType")
        return IsMariaDb ? MySqlServerType.MariaDb : MySqlServerType.MySql;
      object value;
      if (properties.TryGetValue(propertyName, out value))
        return value;
      return IsPropertySupported(propertyName);
    }

    public object GetProperty(string propertyName, params object[] args)
    {
      return GetProperty(propertyName);
    }

    public void SetProperty(string propertyName, object value)
    {
      properties[propertyName] = value;
    }
  }
}
