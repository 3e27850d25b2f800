using System.Collections.Generic;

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

    public List<string> SystemPrivileges { get; private set; }
  }
}
