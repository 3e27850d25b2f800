using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// A document that works on connections without being connected through one of them (IConnectable):
  /// deleting or closing a connection closes the documents that use it.
  /// </summary>
  public interface IDataConnectionUser
  {
    /// <summary>The connections the document uses, or null.</summary>
    ICollection<IDataConnection> UsedConnections { get; }
  }
}
