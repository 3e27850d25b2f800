using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// A document that runs its SQL: the operation that executes it and the database it runs against.
  /// </summary>
  public interface IExecutableDocument
  {
    IAsyncSqlOperation AsyncSqlOperation { get; }

    string DatabaseName { get; set; }
  }
}
