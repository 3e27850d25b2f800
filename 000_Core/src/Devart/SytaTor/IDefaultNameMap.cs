using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The default owners (database, schema) that unqualified names in a script resolve against.
  /// </summary>
  public interface IDefaultNameMap
  {
  }
}
