using System;
using Devart.SytaTor.UI.Hierarchy;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// The node of a project that stands for the connection the project is linked to (its
  /// NodeObject); its menu finds the connection in the database explorer.
  /// </summary>
  public class ConnectionItem : Node
  {
    public ConnectionItem(IDataConnection connection)
      : base(connection)
    {
    }

    /// <summary>The node shows the connection's name.</summary>
    public override string Text
    {
      get
      {
        IDataConnection connection = NodeObject as IDataConnection;
        return connection != null ? connection.Name : base.Text;
      }
    }
  }
}
