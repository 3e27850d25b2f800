namespace Devart.SytaTor.Security.MySql
{
  /// <summary>A host in the security manager's tree grouped by host: the node above the roles of that host.</summary>
  public class MySqlRoleHost
  {
    public MySqlRoleHost(string name)
    {
      Name = name;
    }

    public string Name { get; private set; }

    public override string ToString()
    {
      return Name;
    }
  }
}
