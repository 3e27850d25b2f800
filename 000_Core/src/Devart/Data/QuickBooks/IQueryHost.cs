using System;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// The QuickBooks inner connection as its commands see it (099 QuickBooksConnection implements
  /// it; the select builder and the update command are written on it): the command contract plus
  /// the one-entity call a single-row update makes.
  /// </summary>
  internal interface IQueryHost : IDataCommand, IDisposable
  {
    /// <summary>
    /// Posts one entity's request body to the entity's operation (with the minor version where the
    /// table needs it) and answers the key of the entity the service sends back.
    /// </summary>
    string ib(string operation, string body, bool isMinorVersion);
  }
}
