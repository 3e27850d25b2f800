using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// A named value of a connection's settings; a secured one (a password) is kept apart from the connection string.
  /// </summary>
  public interface IDataConnectionModelParameter
  {
    string Name { get; }

    object Value { get; }

    bool IsSecured { get; }
  }
}
