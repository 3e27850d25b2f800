using System.Collections;
using System.Collections.Generic;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.Security.MySql
{
  /// <summary>A host in the security manager's tree grouped by host: the node above the users of that host.</summary>
  public class MySqlUserHost : IContainerObject
  {
    public MySqlUserHost(string name)
    {
      Name = name;
      Users = new List<MySqlUser>();
    }

    public string Name { get; private set; }

    /// <summary>The host's users, read with the hosts by the connection's security object.</summary>
    public List<MySqlUser> Users { get; private set; }

    public void InsertChild(int index, object child)
    {
      Users.Insert(index, (MySqlUser)child);
    }

    public void CreateChildren(IList list, IDbCommandExtension command, bool force, SchemaType schemaType, Devart.Shell.IAsyncOperation asyncOperation)
    {
      foreach (MySqlUser user in Users)
        list.Add(user);
    }

    public override string ToString()
    {
      return Name;
    }
  }
}
