using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The source of a repository's models; InitialServer is the server model it was loaded under.
  /// </summary>
  public interface IDbObjectSourceConnection
  {
    IDbObjectModel InitialServer { get; set; }
  }
}
