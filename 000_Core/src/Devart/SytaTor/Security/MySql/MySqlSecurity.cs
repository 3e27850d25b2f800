using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.Security.MySql
{
  /// <summary>
  /// The security objects of a MySQL server, as its connection support answers them under
  /// "SecurityObject": the global privileges that the server knows.
  /// </summary>
  public class MySqlSecurity : DbSecurity
  {
    public MySqlSecurity(IEnumerable<string> systemPrivileges)
    {
      SystemPrivileges = new List<string>(systemPrivileges);
    }

    /// <summary>
    /// Reads the privileges that the server of <paramref name="connection"/> shows (SHOW PRIVILEGES), each word
    /// capitalized as the security pages name them ("Create user" is "Create User").
    /// </summary>
    public MySqlSecurity(IDataConnectionSupport connection)
    {
      SystemPrivileges = new List<string>();
      // On the connection's own link: a command made alone has none (the global privileges page threw).
      QueryHelper.ExecuteReader(connection, "SHOW PRIVILEGES", reader =>
      {
        while (reader.Read())
          SystemPrivileges.Add(CultureInfo.InvariantCulture.TextInfo.ToTitleCase(reader.GetString(0).ToLowerInvariant()));
      });
    }

    public List<string> SystemPrivileges { get; private set; }
  }
}
